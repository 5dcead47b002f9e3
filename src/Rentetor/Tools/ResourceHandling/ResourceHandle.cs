/*
 * Loads a component of type T from an Addressables GameObject keyed by Id, keeping the load handle
 * so it can be released later. Load is a coroutine and calls Release before each new load.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Rentetor.Tools.ResourceHandling
{
    public class ResourceHandle<T> : Handle<T> where T : Object
    {
        AsyncOperationHandle<GameObject> _loadOperationHandle;

        public IEnumerator Load()
        {
            // Skips the load when the held prefab's name already equals Id.
            if (_prefab != null && _prefab.name == Id)
            {
                yield break;
            }

            Release();
            _loadOperationHandle = Addressables.LoadAssetAsync<GameObject>(Id);
            yield return _loadOperationHandle;
            // The component is read only after the yield, once the operation has finished.
            _prefab = _loadOperationHandle.Result.GetComponent<T>();
        }

        public void Release()
        {
            // The load is freed even after a changed id has dropped the prefab.
            if (_loadOperationHandle.IsValid())
            {
                Addressables.Release(_loadOperationHandle);
                _loadOperationHandle = default;
            }
            _prefab = default;
        }
    }
}
