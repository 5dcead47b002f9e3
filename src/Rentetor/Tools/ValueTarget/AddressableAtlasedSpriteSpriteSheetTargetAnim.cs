/*
 * Loads each sprite in a serialized list of addressable references, one after another, inside the
 * Start coroutine, then hands the complete list to a sprite sheet target. While loading, the
 * instance sits in a shared static set, so other coroutines can wait on WaitForLoadingComplete
 * until every instance has finished. OnDestroy releases every load handle taken so far and removes
 * the instance from the set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Values;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Rentetor.Tools.ValueTarget
{
	using AsyncAtlasedSpriteHandle = AsyncOperationHandle<UnityEngine.Sprite>;

	public class AddressableAtlasedSpriteSpriteSheetTargetAnim : MonoBehaviour
	{
		[SerializeField] private AssetReferenceAtlasedSpriteListValue _sprites;
		[SerializeField] private SpriteSheetTarget _target;
		
		private List<AsyncAtlasedSpriteHandle> _loadOperations = new(); 
		
		private List<Sprite> _values;
		private List<Sprite> Values => _values ?? (_values = new List<Sprite>(_sprites.Count));

		IEnumerator Start()
		{
			LoadingInstances.Add(this);
			var sprites = _sprites.GetValue;
			for (int i = 0; i < sprites.Count; i++)
			{
				// Each load is awaited before the next begins, so Values keeps the order of the
				// references.
				AsyncAtlasedSpriteHandle loadOperation = Addressables.LoadAssetAsync<Sprite>(sprites[i].RuntimeKey);
				_loadOperations.Add(loadOperation);
				yield return loadOperation;
				Values.Add(loadOperation.Result);
			}
			
			// The target gets the sprites only once every load has finished.
			_target.SafeSetValue(Values);
			LoadingInstances.Remove(this);
		}

		public void OnDestroy()
		{
			Values.Clear();
			// Every handle stored so far is released, including those from a load sequence that
			// was stopped before it ended.
			foreach (AsyncAtlasedSpriteHandle handle in _loadOperations)
				Addressables.Release(handle);
			_loadOperations.Clear();
			
			LoadingInstances.Remove(this);
		}
		
		static HashSet<AddressableAtlasedSpriteSpriteSheetTargetAnim> _loadingInstances { get; set; }
		private static HashSet<AddressableAtlasedSpriteSpriteSheetTargetAnim> LoadingInstances
		{
			get
			{
				return _loadingInstances ??= new HashSet<AddressableAtlasedSpriteSpriteSheetTargetAnim>(10);
			}
		}

		public static IEnumerator WaitForLoadingComplete()
		{
			const float maxWait = 5f;
			// Waits while any instance is still loading, capped at five seconds of summed frame
			// time, which is about 300 frames at 60 frames per second.
			for (float elapsed = 0f; LoadingInstances.Count > 0 && elapsed < maxWait; elapsed += Time.deltaTime)
				yield return null;
		}
	}
}
