/*
 * Loads a GameObject through Addressables with the id as its key and keeps its T component as the
 * loaded instance. Load is a coroutine the caller must iterate, and it releases any earlier load
 * before starting.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Rentetor.Tools.ResourceHandling
{
    public class PrefabHandle<T> : Handle<T>
                                where T : UnityEngine.Object
    {
        private AsyncOperationHandle<GameObject> _loadOperationHandle;
        public IEnumerator Load()
        {
            // A loaded instance whose name equals the id counts as already loaded.
            if (_prefab != null && _prefab.name == Id) yield break;
            Clear();
            _loadOperationHandle = Addressables.LoadAssetAsync<GameObject>(Id);
            yield return _loadOperationHandle;
            _prefab = _loadOperationHandle.Result.GetComponent<T>();
        }
        public override void Clear()
        {
            if (_loadOperationHandle.IsValid())
            {
                Addressables.Release(_loadOperationHandle);
                // Resetting to default makes IsValid false, so a second Clear releases nothing.
                _loadOperationHandle = default;
            }
            base.Clear();
        }
    }

}
