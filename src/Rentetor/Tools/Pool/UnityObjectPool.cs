using System.Collections.Generic;
using UnityEngine.Events;

namespace Rentetor.Tools.Pool {
    /// <summary>
    /// A stack of reusable objects: Get takes one (or makes a new one) and calls the get callback,
    /// Release calls the release callback and keeps the object for the next Get.
    /// </summary>
    public class UnityObjectPool<T> where T : new() {
        private readonly Stack<T> _stack = new Stack<T>();
        private readonly UnityAction<T> _actionOnGet;
        private readonly UnityAction<T> _actionOnRelease;

        public UnityObjectPool(UnityAction<T> actionOnGet, UnityAction<T> actionOnRelease) {
            _actionOnGet = actionOnGet;
            _actionOnRelease = actionOnRelease;
        }

        public T Get() {
            T element = _stack.Count == 0 ? new T() : _stack.Pop();
            _actionOnGet?.Invoke(element);
            return element;
        }

        public void Release(T element) {
            _actionOnRelease?.Invoke(element);
            _stack.Push(element);
        }
    }
}
