/*
 * Makes a two-dimensional array serializable by Unity. OnBeforeSerialize flattens the cells into
 * _entries with x varying fastest and records the dimensions in _size, and OnAfterDeserialize
 * rebuilds the array at _size and refills it from that list in the same order. The Size setter
 * resizes in place and keeps overlapping cells, and the extensions give null-safe size, area and
 * emptiness checks.
 */
using System.Collections.Generic;
using System.Linq;
using Rentetor.Tools.Extensions;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rentetor.Tools.Serialization
{
    [System.Serializable]
    public class SerializedMatrix<T> : ISerializationCallbackReceiver
    {
        public SerializedMatrix(T[,] matrix)
        {
            // A null source gives size 0x0 through GetSize, so the matrix is left empty before the
            // null check returns.
            Vector2Int size = matrix.GetSize();

            _matrix = new T[size.x, size.y];

            if (matrix == null) return;

            for (int y = 0; y < size.y; y++)
                for (int x = 0; x < size.x; x++)
                    _matrix[x, y] = matrix[x, y];
        }

        public T this[int x, int y]
        {
            get => _matrix[x, y];
            set => _matrix[x, y] = value;
        }
        /// <summary>
        /// The getter reads the live array, while the setter resizes it and stores the clamped
        /// dimensions; for example -2x3 becomes 0x3 and an empty array.
        /// </summary>
        public Vector2Int Size { get => _matrix.GetSize(); set => _size = EnsureMatrixSize(value); }

        [SerializeField, HideInInspector] private List<T> _entries;
        private T[,] _matrix;
        public T[,] Matrix { get => _matrix; set => _matrix = value; }
        [SerializeField, HideInInspector] private Vector2Int _size = new Vector2Int(1, 1);

        /// <summary>
        /// Negative sizes clamp to zero, and a zero dimension empties the array. Growing
        /// from 3x2 to 2x4 keeps cells with x&lt;2 and y&lt;2, and new cells hold default(T).
        /// </summary>
        private Vector2Int EnsureMatrixSize(Vector2Int size)
        {
            int width = Mathf.Max(0, size.x);
            int height = Mathf.Max(0, size.y);

            if (width == 0 || height == 0 || _matrix == null)
            {
                _matrix = new T[width, height];
                return new(width, height);
            }

            int oldWidth = _matrix.GetLength(0);
            int oldHeight = _matrix.GetLength(1);

            if (oldWidth != width || oldHeight != height)
            {
                T[,] oldMatrix = _matrix;
                _matrix = new T[width, height];

                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                        if (x < oldWidth && y < oldHeight) _matrix[x, y] = oldMatrix[x, y];
            }

            return new(width, height);
        }
        public void OnAfterDeserialize()
        {
            _size = EnsureMatrixSize(_size);
            // Each flat index maps back to a cell; with width 3, index 4 gives x = 4 mod 3 = 1 and
            // y = 4 / 3 = 1.
            int totalItems = _size.x * _size.y; for (int index = 0; index < totalItems; index++)
            {
                T element = _entries.SafeGetWithDefault(index);
                int x = index.PositiveModulo(_size.x);
                int y = index / _size.x;

                _matrix[x, y] = element;
            }
        }

        public void OnBeforeSerialize()
        {
            // A null array is saved as size 0x0 with the list emptied, which OnAfterDeserialize
            // turns back into an empty array.
            if (_matrix == null)
            {
                _entries?.Clear();
                _size = new(0, 0);
                return;
            }

            int width = _matrix.GetLength(0);
            int height = _matrix.GetLength(1);
            _size = new(width, height);

            if (width == 0 || height == 0)
            {
                _entries?.Clear();
                return;
            }

            int totalItems = width * height;

            if (_entries == null) _entries = new(totalItems);
            else
            {
                _entries.Clear();
                // Capacity only grows, so repeated saves keep the list's existing storage.
                _entries.Capacity = Mathf.Max(_entries.Capacity, totalItems);
            }

            // Rows go outer and x inner, so cell (x, y) lands at index y * width + x, the order
            // OnAfterDeserialize reads back.
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    _entries.Add(_matrix[x, y]);
        }
    }

    public static class SerializedMatrixExtensions
    {
        public static Vector2Int GetSize<T>(this SerializedMatrix<T> matrix) => matrix?.Size ?? Vector2Int.zero;
        public static Vector2Int GetSize<T>(this T[,] matrix) => matrix == null ? Vector2Int.zero : new Vector2Int(matrix.GetLength(0), matrix.GetLength(1));
        public static int GetArea<T>(this SerializedMatrix<T> matrix)
        {
            Vector2Int size = matrix.GetSize();
            return size.x * size.y;
        }
        public static bool IsNullOrEmpty<T>(this SerializedMatrix<T> matrix)
        {
            Vector2Int size = matrix.GetSize();
            // A matrix counts as empty when either side is zero, so 0x5 and a null matrix both
            // return true.
            return size.x <= 0 || size.y <= 0;
        }
    }
}
