// Stand-in for Unity.Collections (Unity's collections module): Allocator, NativeArrayOptions and NativeArray<T>,
// a fixed-length buffer held in a managed array (the project reaches it through InputControlList and
// Texture2D.GetRawTextureData/SetPixelData).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
    public enum Allocator
    {
        Invalid = 0,
        None = 1,
        Temp = 2,
        TempJob = 3,
        Persistent = 4,
        AudioKernel = 5,
    }

    public enum NativeArrayOptions
    {
        UninitializedMemory = 0,
        ClearMemory = 1,
    }

    public struct NativeArray<T> : IDisposable, IEnumerable<T>, IEquatable<NativeArray<T>> where T : struct
    {
        private T[] _buffer;
        private Allocator _allocator;

        /// <summary>
        /// The options argument is ignored, so the buffer always starts zero-filled; Unity leaves
        /// the contents unspecified under UninitializedMemory.
        /// </summary>
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(length), "Length must be >= 0");
            }
            if (allocator <= Allocator.None)
            {
                throw new ArgumentException("Allocator must be Temp, TempJob or Persistent", nameof(allocator));
            }
            _buffer = new T[length];
            _allocator = allocator;
        }

        /// <summary>
        /// This constructor and the copy constructor below do not check the allocator, while Unity
        /// rejects Invalid and None here as in the length constructor.
        /// </summary>
        public NativeArray(T[] array, Allocator allocator)
        {
            if (array == null)
            {
                throw new ArgumentNullException(nameof(array));
            }
            _buffer = (T[])array.Clone();
            _allocator = allocator;
        }

        public NativeArray(NativeArray<T> array, Allocator allocator)
        {
            _buffer = array.ToArray();
            _allocator = allocator;
        }

        public int Length => _buffer?.Length ?? 0;

        public bool IsCreated => _buffer != null;

        public T this[int index]
        {
            get
            {
                CheckCreated();
                return _buffer[index];
            }
            set
            {
                CheckCreated();
                _buffer[index] = value;
            }
        }

        private void CheckCreated()
        {
            if (_buffer == null)
            {
                throw new ObjectDisposedException("The NativeArray has been deallocated, it is not allowed to access it");
            }
        }

        public void Dispose()
        {
            _buffer = null;
            _allocator = Allocator.Invalid;
        }

        public T[] ToArray()
        {
            CheckCreated();
            return (T[])_buffer.Clone();
        }

        public void CopyFrom(T[] array)
        {
            CheckCreated();
            if (array.Length != _buffer.Length)
            {
                throw new ArgumentException("source and destination length must be the same");
            }
            Array.Copy(array, _buffer, array.Length);
        }

        public void CopyFrom(NativeArray<T> array) => CopyFrom(array._buffer);

        public void CopyTo(T[] array)
        {
            CheckCreated();
            if (array.Length != _buffer.Length)
            {
                throw new ArgumentException("source and destination length must be the same");
            }
            Array.Copy(_buffer, array, _buffer.Length);
        }

        public void CopyTo(NativeArray<T> array) => CopyTo(array._buffer);

        public IEnumerator<T> GetEnumerator()
        {
            CheckCreated();
            return ((IEnumerable<T>)_buffer).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool Equals(NativeArray<T> other) => ReferenceEquals(_buffer, other._buffer);
        public override bool Equals(object obj) => obj is NativeArray<T> other && Equals(other);
        public override int GetHashCode() => _buffer?.GetHashCode() ?? 0;
        public static bool operator ==(NativeArray<T> left, NativeArray<T> right) => left.Equals(right);
        public static bool operator !=(NativeArray<T> left, NativeArray<T> right) => !left.Equals(right);
    }
}
