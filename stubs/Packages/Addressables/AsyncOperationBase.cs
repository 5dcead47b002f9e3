// Stand-in for UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationBase<TObject> and AsyncOperationStatus
// (Unity's Addressables / ResourceManagement package): an operation with a result, a status, a reference count
// and completion callbacks. Callbacks added after the operation is done run after the frame's LateUpdate, as the
// package documents; callbacks added before run when the operation completes.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None = 0,
        Succeeded = 1,
        Failed = 2,
    }

    // What the untyped AsyncOperationHandle reads from an operation of any result type.
    internal interface IAsyncOperation
    {
        int Version { get; }
        AsyncOperationStatus Status { get; }
        bool IsDone { get; }
        object GetResultAsObject();
        Exception OperationException { get; }
        float PercentComplete { get; }
        string DebugName { get; }
        Type ResultType { get; }
        Task<object> GetTaskAsObject();
        void WaitForCompletion();
        void IncrementReferenceCount();
        void DecrementReferenceCount();
        void AddCompletedTypeless(Action<AsyncOperationHandle> callback);
        void RemoveCompletedTypeless(Action<AsyncOperationHandle> callback);
        void AddDestroyed(Action<AsyncOperationHandle> callback);
        void RemoveDestroyed(Action<AsyncOperationHandle> callback);
    }

    public abstract class AsyncOperationBase<TObject> : IAsyncOperation
    {
        private readonly object _lock = new object();
        private int _version;
        private int _referenceCount = 1;
        private Action<AsyncOperationHandle<TObject>> _completed;
        private Action<AsyncOperationHandle> _completedTypeless;
        private Action<AsyncOperationHandle> _destroyed;
        private TaskCompletionSource<TObject> _taskSource;
        private TaskCompletionSource<object> _objectTaskSource;

        public TObject Result { get; set; }

        public AsyncOperationStatus Status { get; protected set; }

        public Exception OperationException { get; protected set; }

        public bool IsDone => Status != AsyncOperationStatus.None;

        public AsyncOperationHandle<TObject> Handle => new AsyncOperationHandle<TObject>(this, _version);

        internal int Version => _version;

        internal int ReferenceCount => _referenceCount;

        protected virtual string DebugName => GetType().Name;

        protected virtual float Progress => 0f;

        protected abstract void Execute();

        // Called when the last reference is released.
        protected virtual void Destroy()
        {
        }

        // Called by WaitForCompletion on an operation that is not done: finish it now and return IsDone.
        protected virtual bool InvokeWaitForCompletion()
        {
            return IsDone;
        }

        internal void Start()
        {
            try
            {
                Execute();
            }
            catch (Exception e)
            {
                Complete(default, false, e);
            }
        }

        public void Complete(TObject result, bool success, string errorMsg)
        {
            Exception exception = success ? null : new Exception(string.IsNullOrEmpty(errorMsg) ? "Operation failed." : errorMsg);
            Complete(result, success, exception);
        }

        public void Complete(TObject result, bool success, Exception exception)
        {
            Action<AsyncOperationHandle<TObject>> completed;
            Action<AsyncOperationHandle> completedTypeless;
            lock (_lock)
            {
                if (IsDone)
                {
                    return;
                }
                Result = result;
                OperationException = success ? null : (exception ?? new Exception("Operation failed."));
                Status = success ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
                completed = _completed;
                completedTypeless = _completedTypeless;
                _completed = null;
                _completedTypeless = null;
            }
            if (!success)
            {
                Debug.LogException(OperationException);
            }
            _taskSource?.TrySetResult(result);
            _objectTaskSource?.TrySetResult(result);
            AsyncOperationHandle<TObject> handle = Handle;
            completed?.Invoke(handle);
            completedTypeless?.Invoke(handle);
        }

        internal void AddCompleted(Action<AsyncOperationHandle<TObject>> callback)
        {
            if (callback == null)
            {
                return;
            }
            lock (_lock)
            {
                if (!IsDone)
                {
                    _completed += callback;
                    return;
                }
            }
            AsyncOperationHandle<TObject> handle = Handle;
            StandIn.DeferredCallbacks.Enqueue(() => callback(handle));
        }

        internal void RemoveCompleted(Action<AsyncOperationHandle<TObject>> callback)
        {
            lock (_lock)
            {
                _completed -= callback;
            }
        }

        void IAsyncOperation.AddCompletedTypeless(Action<AsyncOperationHandle> callback)
        {
            if (callback == null)
            {
                return;
            }
            lock (_lock)
            {
                if (!IsDone)
                {
                    _completedTypeless += callback;
                    return;
                }
            }
            AsyncOperationHandle handle = Handle;
            StandIn.DeferredCallbacks.Enqueue(() => callback(handle));
        }

        void IAsyncOperation.RemoveCompletedTypeless(Action<AsyncOperationHandle> callback)
        {
            lock (_lock)
            {
                _completedTypeless -= callback;
            }
        }

        void IAsyncOperation.AddDestroyed(Action<AsyncOperationHandle> callback)
        {
            lock (_lock)
            {
                _destroyed += callback;
            }
        }

        void IAsyncOperation.RemoveDestroyed(Action<AsyncOperationHandle> callback)
        {
            lock (_lock)
            {
                _destroyed -= callback;
            }
        }

        internal Task<TObject> Task
        {
            get
            {
                lock (_lock)
                {
                    if (_taskSource == null)
                    {
                        _taskSource = new TaskCompletionSource<TObject>();
                        if (IsDone)
                        {
                            _taskSource.SetResult(Result);
                        }
                    }
                    return _taskSource.Task;
                }
            }
        }

        Task<object> IAsyncOperation.GetTaskAsObject()
        {
            lock (_lock)
            {
                if (_objectTaskSource == null)
                {
                    _objectTaskSource = new TaskCompletionSource<object>();
                    if (IsDone)
                    {
                        _objectTaskSource.SetResult(Result);
                    }
                }
                return _objectTaskSource.Task;
            }
        }

        internal void WaitForCompletion()
        {
            if (!IsDone)
            {
                // WaitForCompletion calls InvokeWaitForCompletion only once, and the base form
                // only reports IsDone. An operation that no override finishes therefore stays
                // pending here, unlike Unity's WaitForCompletion, which blocks until the operation
                // completes.
                InvokeWaitForCompletion();
            }
        }

        internal void IncrementReferenceCount()
        {
            lock (_lock)
            {
                if (_referenceCount == 0)
                {
                    throw new Exception("Cannot increment reference count on operation " + DebugName + " because it has already been destroyed");
                }
                _referenceCount++;
            }
        }

        internal void DecrementReferenceCount()
        {
            Action<AsyncOperationHandle> destroyed;
            AsyncOperationHandle handle;
            lock (_lock)
            {
                if (_referenceCount <= 0)
                {
                    throw new Exception("Cannot decrement reference count for operation " + DebugName + " because it is already 0");
                }
                _referenceCount--;
                if (_referenceCount > 0)
                {
                    return;
                }
                handle = Handle;
                destroyed = _destroyed;
                _destroyed = null;
                _completed = null;
                _completedTypeless = null;
            }
            destroyed?.Invoke(handle);
            Destroy();
            lock (_lock)
            {
                // Handles taken before the release stop being valid.
                _version++;
            }
        }

        int IAsyncOperation.Version => _version;
        AsyncOperationStatus IAsyncOperation.Status => Status;
        bool IAsyncOperation.IsDone => IsDone;
        object IAsyncOperation.GetResultAsObject() => Result;
        Exception IAsyncOperation.OperationException => OperationException;
        float IAsyncOperation.PercentComplete => IsDone ? 1f : Progress;
        string IAsyncOperation.DebugName => DebugName;
        Type IAsyncOperation.ResultType => typeof(TObject);
        void IAsyncOperation.WaitForCompletion() => WaitForCompletion();
        void IAsyncOperation.IncrementReferenceCount() => IncrementReferenceCount();
        void IAsyncOperation.DecrementReferenceCount() => DecrementReferenceCount();
    }

    // An operation whose result is known when it starts.
    internal class CompletedOperation<TObject> : AsyncOperationBase<TObject>
    {
        private readonly TObject _result;
        private readonly bool _success;
        private readonly Exception _exception;
        private readonly Action _onDestroy;

        public CompletedOperation(TObject result, bool success, Exception exception, Action onDestroy = null)
        {
            _result = result;
            _success = success;
            _exception = exception;
            _onDestroy = onDestroy;
        }

        protected override string DebugName => "CompletedOperation<" + typeof(TObject).Name + ">";

        protected override void Execute()
        {
            Complete(_result, _success, _exception);
        }

        protected override void Destroy()
        {
            _onDestroy?.Invoke();
        }
    }
}

namespace StandIn
{
    // Stand-in only: callbacks the resource stand-ins run after the frame's LateUpdate.
    internal static class DeferredCallbacks
    {
        private static readonly Queue<Action> _queue = new Queue<Action>();

        public static void Enqueue(Action callback)
        {
            lock (_queue)
            {
                _queue.Enqueue(callback);
            }
        }

        public static void Flush()
        {
            while (true)
            {
                Action next;
                lock (_queue)
                {
                    if (_queue.Count == 0)
                    {
                        return;
                    }
                    next = _queue.Dequeue();
                }
                try
                {
                    next();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        public static void Clear()
        {
            lock (_queue)
            {
                _queue.Clear();
            }
        }
    }
}
