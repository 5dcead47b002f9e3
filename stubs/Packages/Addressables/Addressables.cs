// Stand-in for UnityEngine.AddressableAssets.Addressables (Unity's Addressables package): loads and instantiates
// from the catalog. The catalog is the stand-in's keyed registry (StandIn.AddressablesCatalog), filled by the run,
// so every load completes at once: the handle is done when returned.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        private static readonly ResourceManager _resourceManager = new ResourceManager();

        // Loaded results and instances, so Release(obj) and ReleaseInstance(obj) find their operation.
        private static readonly Dictionary<object, List<AsyncOperationHandle>> _byResult = new Dictionary<object, List<AsyncOperationHandle>>();

        public static ResourceManager ResourceManager => _resourceManager;

        private static object EvaluateKey(object key) => key is IKeyEvaluator evaluator ? evaluator.RuntimeKey : key;

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            object runtimeKey = EvaluateKey(key);
            if (StandIn.AddressablesCatalog.TryGet(runtimeKey, typeof(TObject), out object asset))
            {
                TObject result = (TObject)asset;
                AsyncOperationHandle<TObject> handle = default;
                handle = _resourceManager.StartOperation(new CompletedOperation<TObject>(result, true, null, () => Untrack(result, handle)), default);
                Track(result, handle);
                return handle;
            }
            return _resourceManager.CreateCompletedOperationWithException(default(TObject), new InvalidKeyException(runtimeKey, typeof(TObject)));
        }

        /// <summary>
        /// Here trackHandle is ignored and the instance is always tracked, so
        /// ReleaseInstance(instance) finds it. Unity's Addressables does not let
        /// ReleaseInstance(GameObject) find an instance made with trackHandle false.
        /// </summary>
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            return Instantiate(key, prefab => Object.Instantiate(prefab, parent, instantiateInWorldSpace));
        }

        /// <summary>
        /// As in the overload above, trackHandle has no effect in this stub.
        /// </summary>
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true)
        {
            return Instantiate(key, prefab => Object.Instantiate(prefab, position, rotation, parent));
        }

        // Releasing the handle destroys the instance, as releasing an instantiation does.
        private static AsyncOperationHandle<GameObject> Instantiate(object key, Func<GameObject, GameObject> instantiate)
        {
            object runtimeKey = EvaluateKey(key);
            if (!StandIn.AddressablesCatalog.TryGet(runtimeKey, typeof(GameObject), out object asset))
            {
                return _resourceManager.CreateCompletedOperationWithException<GameObject>(null, new InvalidKeyException(runtimeKey, typeof(GameObject)));
            }
            GameObject instance = instantiate((GameObject)asset);
            AsyncOperationHandle<GameObject> handle = default;
            handle = _resourceManager.StartOperation(new CompletedOperation<GameObject>(instance, true, null, () =>
            {
                Untrack(instance, handle);
                if (instance != null)
                {
                    Object.Destroy(instance);
                }
            }), default);
            Track(instance, handle);
            return handle;
        }

        private static void Track(object result, AsyncOperationHandle handle)
        {
            if (result == null)
            {
                return;
            }
            lock (_byResult)
            {
                if (!_byResult.TryGetValue(result, out List<AsyncOperationHandle> handles))
                {
                    _byResult[result] = handles = new List<AsyncOperationHandle>();
                }
                handles.Add(handle);
            }
        }

        private static void Untrack(object result, AsyncOperationHandle handle)
        {
            if (result == null)
            {
                return;
            }
            lock (_byResult)
            {
                if (_byResult.TryGetValue(result, out List<AsyncOperationHandle> handles))
                {
                    handles.Remove(handle);
                    if (handles.Count == 0)
                    {
                        _byResult.Remove(result);
                    }
                }
            }
        }

        private static bool TryFindHandle(object result, out AsyncOperationHandle handle)
        {
            lock (_byResult)
            {
                if (result != null && _byResult.TryGetValue(result, out List<AsyncOperationHandle> handles) && handles.Count > 0)
                {
                    handle = handles[handles.Count - 1];
                    return true;
                }
            }
            handle = default;
            return false;
        }

        public static void Release<TObject>(TObject obj)
        {
            if (TryFindHandle(obj, out AsyncOperationHandle handle))
            {
                handle.Release();
                return;
            }
            Debug.LogError("Addressables.Release was called on an object that Addressables was not previously aware of. Thus nothing is being released");
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            handle.Release();
        }

        public static void Release(AsyncOperationHandle handle)
        {
            handle.Release();
        }

        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance is null)
            {
                return false;
            }
            if (TryFindHandle(instance, out AsyncOperationHandle handle))
            {
                handle.Release();
                return true;
            }
            return false;
        }

        public static bool ReleaseInstance(AsyncOperationHandle handle)
        {
            if (!handle.IsValid())
            {
                return false;
            }
            handle.Release();
            return true;
        }

        public static bool ReleaseInstance(AsyncOperationHandle<GameObject> handle)
        {
            return ReleaseInstance((AsyncOperationHandle)handle);
        }

        internal static void ResetTracking()
        {
            lock (_byResult)
            {
                _byResult.Clear();
            }
        }
    }
}
