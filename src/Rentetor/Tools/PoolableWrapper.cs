/*
 * Boxes a single value in a pooled object so it can be passed around and returned to the shared
 * pool with using. Reset puts the value back to default, and the implicit conversion reads the
 * value out.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools
{
    public class PoolableWrapper<T> : IPoolable, System.IDisposable
    {
        public T value;

        public override string ToString()
        {
            return $"{value} (wrapped)";
        }

        public void Prepare()
        {
            
        }

        public void ResetElement()
        {
            value = default;
        }

        public void Dispose()
        {
            StaticPooler.Free(this);
        }

        public static PoolableWrapper<T> Pool()
        {
            return StaticPooler<PoolableWrapper<T>>.Get();
        }

        /// <summary>
        /// The out value is the wrapper's current value, which is default for a new or reset
        /// wrapper.
        /// </summary>
        public static PoolableWrapper<T> Pool(out T value)
        {
            var poolable = StaticPooler<PoolableWrapper<T>>.Get();
            value = poolable.value;
            return poolable;
        }

        public static implicit operator T(PoolableWrapper<T> wrapper) => wrapper.value; 
    }
}
