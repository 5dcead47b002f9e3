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
            // Skips the load when the cached prefab's name already equals the key, so repeated
            // calls cost no new load.
            if (_prefab != null && _prefab.name == Id)
            {
                yield break;
            }

            _loadOperationHandle = Addressables.LoadAssetAsync<GameObject>(Id);
            yield return _loadOperationHandle;
            _prefab = _loadOperationHandle.Result.GetComponent<T>();
        }

        public void Release()
        {
            if (_prefab != null)
            {
                // Frees the stored load handle; a prefab that came from the name check without
                // loading still releases the last handle.
                Addressables.Release(_loadOperationHandle);
                _prefab = default;
            }
        }
    }
}
