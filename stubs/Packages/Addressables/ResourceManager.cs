// Stand-in for UnityEngine.ResourceManagement.ResourceManager (Unity's Addressables / ResourceManagement package):
// starts operations and makes already-completed ones.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement
{
    public class ResourceManager
    {
        public AsyncOperationHandle<TObject> StartOperation<TObject>(AsyncOperationBase<TObject> operation, AsyncOperationHandle dependency)
        {
            if (operation == null)
            {
                throw new ArgumentNullException(nameof(operation));
            }
            // The dependency argument is ignored and the operation runs at once, unlike Unity's
            // ResourceManager, which waits for an unfinished dependency first.
            operation.Start();
            return operation.Handle;
        }

        public AsyncOperationHandle<TObject> CreateCompletedOperation<TObject>(TObject result, string errorMsg)
        {
            bool success = string.IsNullOrEmpty(errorMsg);
            return CreateCompletedOperationWithException(result, success ? null : new Exception(errorMsg));
        }

        public AsyncOperationHandle<TObject> CreateCompletedOperationWithException<TObject>(TObject result, Exception exception)
        {
            return StartOperation(new CompletedOperation<TObject>(result, exception == null, exception), default);
        }

        public void Acquire(AsyncOperationHandle handle)
        {
            handle.Acquire();
        }

        public void Release(AsyncOperationHandle handle)
        {
            handle.Release();
        }
    }
}
