/*
 * Shows a sequence of addressable sprites as splash screens, fading a canvas in and out around
 * each one. Sprites are loaded one after another into a handle list. Each is displayed for its
 * matching duration-list entry or a default, and all handles are released at the end. A static
 * flag then makes every later run, from any instance, finish immediately.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.GUI;
using Rentetor.Tools.References;
using Values;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Rentetor.Tools.ValueTarget;

namespace Rentetor.Tools.FSM
{
    [SafeInitializeOnLoad]
    public class SplashscreenTransition : TransitionView
    {
        [SerializeField] private FloatListValue _splashDurationList;
        [SerializeField] private FloatValueRef _defaultDuration;
        [SerializeField] private AssetReferenceAtlasedSpriteListValue _sprites;
        [SerializeField] private CanvasFade _canvasFade;
        [SerializeField] private SpriteTarget _spriteTarget;

        private List<AsyncOperationHandle<Sprite>> _loadOperations = new List<AsyncOperationHandle<Sprite>>();
        /// <summary>
        /// Static, so it is shared by all instances. It is set only after every splash has shown
        /// and the handles were released.
        /// </summary>
        private static bool _alreadyDisplayed;
        protected override IEnumerator GetRun()
        {
            if (_alreadyDisplayed)
            {
                yield break;
            }

            yield return LoadSprites();

            for (int i = 0; i < _loadOperations.Count; i++)
            {
                AsyncOperationHandle<Sprite> operation = _loadOperations[i];
                float duration = _defaultDuration;
                // Example: with three sprites and durations [2, -1], the first shows 2 seconds,
                // the second falls back to the default because its entry is negative, and the
                // third uses the default because the list is too short.
                if (_splashDurationList.IsNotNull() && _splashDurationList.Count > i)
                {
                    duration = _splashDurationList[i];
                    if (duration < 0f) duration = _defaultDuration;
                }
                yield return Show(operation.Result, duration);
            }

            ReleaseSprites();

            _alreadyDisplayed = true;
        }

        public IEnumerator LoadSprites()
        {
            // Existing handles are reused instead of loading again, so a second call keeps the
            // earlier sprites until ReleaseSprites empties the list.
            if (_loadOperations.Count > 0)
            {
                yield break;
            }

            List<AssetReferenceAtlasedSprite> sprites = _sprites.GetValue;

            for (int i = 0; i < sprites.Count; i++)
            {
                AsyncOperationHandle<Sprite> operation = Addressables.LoadAssetAsync<Sprite>(sprites[i].RuntimeKey);
                _loadOperations.Add(operation);
                yield return operation;
            }
        }

        public void ReleaseSprites()
        {
            foreach (AsyncOperationHandle<Sprite> operation in _loadOperations)
            {
                Addressables.Release(operation);
            }

            _loadOperations.Clear();
        }

        private IEnumerator Show(Sprite sprite, float duration)
        {
            _spriteTarget.SafeSetValueIfChange(sprite);

            RectTransform spriteTargetTransform = _spriteTarget.GetComponent<RectTransform>();
            // Zero offsets make the image fill the area between its anchors.
            spriteTargetTransform.offsetMin = Vector2.zero;
            spriteTargetTransform.offsetMax = Vector2.zero;

            yield return _canvasFade.FadeRoutine(true);
            yield return new RentetorWaitForSeconds(duration);
            yield return _canvasFade.FadeRoutine(false);

            Transform parent = spriteTargetTransform.parent;
            spriteTargetTransform.SetParent(null);
            _spriteTarget.SafeSetValueIfChange(null);
            spriteTargetTransform.SetParent(parent);
        }

    }
}
