// Stand-in for UnityEngine.InputSystem.Utilities.ReadOnlyArray<T> and InternedString (Unity's Input System
// package): only the members the project calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    // A read-only view over a slice of an array; copying the struct shares the array.
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        internal TValue[] m_Array;
        internal int m_StartIndex;
        internal int m_Length;

        public ReadOnlyArray(TValue[] array)
        {
            m_Array = array;
            m_StartIndex = 0;
            m_Length = array?.Length ?? 0;
        }

        public ReadOnlyArray(TValue[] array, int index, int length)
        {
            m_Array = array;
            m_StartIndex = index;
            m_Length = length;
        }

        public int Count => m_Length;

        public TValue this[int index]
        {
            get
            {
                if (index < 0 || index >= m_Length)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }
                return m_Array[m_StartIndex + index];
            }
        }

        public TValue[] ToArray()
        {
            var result = new TValue[m_Length];
            if (m_Length > 0)
            {
                Array.Copy(m_Array, m_StartIndex, result, 0, m_Length);
            }
            return result;
        }

        public int IndexOf(Predicate<TValue> predicate)
        {
            if (predicate == null)
            {
                throw new ArgumentNullException(nameof(predicate));
            }
            for (var i = 0; i < m_Length; i++)
            {
                if (predicate(m_Array[m_StartIndex + i]))
                {
                    return i;
                }
            }
            return -1;
        }

        public Enumerator GetEnumerator() => new Enumerator(this);

        IEnumerator<TValue> IEnumerable<TValue>.GetEnumerator() => GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public static implicit operator ReadOnlyArray<TValue>(TValue[] array) => new ReadOnlyArray<TValue>(array);

        public override string ToString() => $"{typeof(TValue).Name}[{m_Length}]";

        public struct Enumerator : IEnumerator<TValue>
        {
            private readonly ReadOnlyArray<TValue> _array;
            private int _index;

            internal Enumerator(ReadOnlyArray<TValue> array)
            {
                _array = array;
                _index = -1;
            }

            public TValue Current => _array.m_Array[_array.m_StartIndex + _index];

            object IEnumerator.Current => Current;

            public bool MoveNext() => ++_index < _array.m_Length;

            public void Reset() => _index = -1;

            public void Dispose()
            {
            }
        }
    }

    // A string compared without regard to case, as the Input System uses for names, usages and layouts.
    public struct InternedString : IEquatable<InternedString>, IComparable<InternedString>
    {
        private readonly string _originalCase;
        private readonly string _lowerCase;

        /// <summary>
        /// Text is not interned in this stub, unlike Unity, which interns the lower-case form.
        /// Equality here compares the lowered strings by value instead, which gives the same
        /// results.
        /// </summary>
        public InternedString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                _originalCase = null;
                _lowerCase = null;
            }
            else
            {
                _originalCase = text;
                _lowerCase = text.ToLowerInvariant();
            }
        }

        public int length => _lowerCase?.Length ?? 0;

        public bool IsEmpty() => string.IsNullOrEmpty(_lowerCase);

        public string ToLower() => _lowerCase;

        public override string ToString() => _originalCase ?? string.Empty;

        public bool Equals(InternedString other) => string.Equals(_lowerCase, other._lowerCase);

        public override bool Equals(object obj)
        {
            if (obj is InternedString interned)
            {
                return Equals(interned);
            }
            if (obj is string text)
            {
                return string.Equals(_lowerCase, string.IsNullOrEmpty(text) ? null : text.ToLowerInvariant());
            }
            return false;
        }

        public override int GetHashCode() => _lowerCase?.GetHashCode() ?? 0;

        public int CompareTo(InternedString other) => string.CompareOrdinal(_lowerCase, other._lowerCase);

        public static bool operator ==(InternedString a, InternedString b) => a.Equals(b);

        public static bool operator !=(InternedString a, InternedString b) => !a.Equals(b);

        public static bool operator ==(InternedString a, string b) => a.Equals((object)b);

        public static bool operator !=(InternedString a, string b) => !a.Equals((object)b);

        public static bool operator ==(string a, InternedString b) => b.Equals((object)a);

        public static bool operator !=(string a, InternedString b) => !b.Equals((object)a);

        public static explicit operator InternedString(string text) => new InternedString(text);

        public static implicit operator string(InternedString text) => text.ToString();
    }
}
