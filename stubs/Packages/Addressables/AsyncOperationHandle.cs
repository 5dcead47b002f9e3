// Stand-in for UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle and AsyncOperationHandle<TObject>
// (Unity's Addressables / ResourceManagement package): a versioned view of an operation. A handle stops being valid
// once its operation is released; it can be yielded in a coroutine (it is an IEnumerator that runs until done).
using System;
using System.Collections;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject> : IEnumerator, IEquatable<AsyncOperationHandle<TObject>>
    {
        private readonly AsyncOperationBase<TObject> _operation;
        private readonly int _version;

        internal AsyncOperationHandle(AsyncOperationBase<TObject> operation, int version)
        {
            _operation = operation;
            _version = version;
        }

        internal AsyncOperationBase<TObject> InternalOp
        {
            get
            {
                if (!IsValid())
                {
                    throw new Exception("Attempting to use an invalid operation handle");
                }
                return _operation;
            }
        }

        public bool IsValid() => _operation != null && _operation.Version == _version;

        /// <summary>
        /// A default handle, or one whose operation has been released, reads as not done here. A
        /// coroutine that yields it keeps running, unlike Unity's handle, which reports an invalid
        /// handle as done.
        /// </summary>
        public bool IsDone => IsValid() && _operation.IsDone;

        public TObject Result => InternalOp.Result;

        public AsyncOperationStatus Status => InternalOp.Status;

        public Exception OperationException => InternalOp.OperationException;

        public float PercentComplete => ((IAsyncOperation)InternalOp).PercentComplete;

        public string DebugName => IsValid() ? ((IAsyncOperation)_operation).DebugName : "InvalidHandle";

        public Task<TObject> Task => InternalOp.Task;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add => InternalOp.AddCompleted(value);
            remove => InternalOp.RemoveCompleted(value);
        }

        public event Action<AsyncOperationHandle> CompletedTypeless
        {
            add => ((IAsyncOperation)InternalOp).AddCompletedTypeless(value);
            remove => ((IAsyncOperation)InternalOp).RemoveCompletedTypeless(value);
        }

        public event Action<AsyncOperationHandle> Destroyed
        {
            add => ((IAsyncOperation)InternalOp).AddDestroyed(value);
            remove => ((IAsyncOperation)InternalOp).RemoveDestroyed(value);
        }

        public TObject WaitForCompletion()
        {
            if (!IsValid())
            {
                return default;
            }
            _operation.WaitForCompletion();
            return IsValid() && _operation.IsDone ? _operation.Result : default;
        }

        public AsyncOperationHandle<TObject> Acquire()
        {
            InternalOp.IncrementReferenceCount();
            return this;
        }

        public void Release()
        {
            InternalOp.DecrementReferenceCount();
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle)
        {
            return new AsyncOperationHandle(handle._operation, handle._version);
        }

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => !IsDone;

        void IEnumerator.Reset()
        {
        }

        public bool Equals(AsyncOperationHandle<TObject> other) => _operation == other._operation && _version == other._version;
        public override bool Equals(object obj) => obj is AsyncOperationHandle<TObject> other && Equals(other);
        public override int GetHashCode() => _operation == null ? 0 : _operation.GetHashCode() * 17 + _version;
    }

    public struct AsyncOperationHandle : IEnumerator, IEquatable<AsyncOperationHandle>
    {
        private readonly IAsyncOperation _operation;
        private readonly int _version;

        internal AsyncOperationHandle(IAsyncOperation operation, int version)
        {
            _operation = operation;
            _version = version;
        }

        internal IAsyncOperation InternalOp
        {
            get
            {
                if (!IsValid())
                {
                    throw new Exception("Attempting to use an invalid operation handle");
                }
                return _operation;
            }
        }

        public bool IsValid() => _operation != null && _operation.Version == _version;

        /// <summary>
        /// As in the typed handle, an invalid handle reads as not done here, whereas Unity's handle
        /// reports it as done.
        /// </summary>
        public bool IsDone => IsValid() && _operation.IsDone;

        public object Result => InternalOp.GetResultAsObject();

        public AsyncOperationStatus Status => InternalOp.Status;

        public Exception OperationException => InternalOp.OperationException;

        public float PercentComplete => InternalOp.PercentComplete;

        public string DebugName => IsValid() ? _operation.DebugName : "InvalidHandle";

        public Task<object> Task => InternalOp.GetTaskAsObject();

        public event Action<AsyncOperationHandle> Completed
        {
            add => InternalOp.AddCompletedTypeless(value);
            remove => InternalOp.RemoveCompletedTypeless(value);
        }

        public event Action<AsyncOperationHandle> Destroyed
        {
            add => InternalOp.AddDestroyed(value);
            remove => InternalOp.RemoveDestroyed(value);
        }

        public object WaitForCompletion()
        {
            if (!IsValid())
            {
                return null;
            }
            _operation.WaitForCompletion();
            return IsValid() && _operation.IsDone ? _operation.GetResultAsObject() : null;
        }

        public AsyncOperationHandle<T> Convert<T>()
        {
            if (!IsValid())
            {
                return default;
            }
            if (_operation is AsyncOperationBase<T> typed)
            {
                return new AsyncOperationHandle<T>(typed, _version);
            }
            throw new Exception("AsyncOperationHandle.Convert: cannot convert a handle of " + _operation.ResultType.Name + " to " + typeof(T).Name + ".");
        }

        public AsyncOperationHandle Acquire()
        {
            InternalOp.IncrementReferenceCount();
            return this;
        }

        public void Release()
        {
            InternalOp.DecrementReferenceCount();
        }

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => !IsDone;

        void IEnumerator.Reset()
        {
        }

        public bool Equals(AsyncOperationHandle other) => _operation == other._operation && _version == other._version;
        public override bool Equals(object obj) => obj is AsyncOperationHandle other && Equals(other);
        public override int GetHashCode() => _operation == null ? 0 : _operation.GetHashCode() * 17 + _version;
    }
}
