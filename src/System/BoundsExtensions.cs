/*
 * Extension helpers for axis-aligned boxes: merging two Bounds or BoundsInt into the smallest box
 * that holds both, shifting a BoundsInt, reading its extent on one axis as a min/max pair, and
 * building a box from component positions. GetBounds on a list turns each component into a
 * zero-size box at its transform position and folds them together with Merge. The result therefore
 * spans those positions only, not any mesh or collider size.
 */
using Sirenix.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace System
{
    public static class BoundsExtensions
    {
        /// <summary>
        /// Return new bounds that contains both <paramref name="bounds"/> and <paramref name="toMerge"/>
        /// </summary>
        public static Bounds Merge(this Bounds bounds, Bounds toMerge)
        {
            // Corners are taken axis by axis: min (0,0,0) max (1,1,1) merged with min (2,-1,0) max
            // (3,0,0.5) gives min (0,-1,0) max (3,1,1).
            var xMin = Mathf.Min(bounds.min.x, toMerge.min.x);
            var yMin = Mathf.Min(bounds.min.y, toMerge.min.y);
            var zMin = Mathf.Min(bounds.min.z, toMerge.min.z);

            var xMax = Mathf.Max(bounds.max.x, toMerge.max.x);
            var yMax = Mathf.Max(bounds.max.y, toMerge.max.y);
            var zMax = Mathf.Max(bounds.max.z, toMerge.max.z);

            var result = new Bounds();
            result.SetMinMax(new Vector3(xMin, yMin, zMin), new Vector3(xMax, yMax, zMax));
            return result;
        }

        /// <summary>
        /// Return new BoundsInt that contains both <paramref name="bounds"/> and <paramref name="toMerge"/>
        /// </summary>
        public static BoundsInt Merge(this BoundsInt bounds, BoundsInt toMerge)
        {
            var xMin = Mathf.Min(bounds.xMin, toMerge.xMin);
            var yMin = Mathf.Min(bounds.yMin, toMerge.yMin);
            var zMin = Mathf.Min(bounds.zMin, toMerge.zMin);

            var xMax = Mathf.Max(bounds.xMax, toMerge.xMax);
            var yMax = Mathf.Max(bounds.yMax, toMerge.yMax);
            var zMax = Mathf.Max(bounds.zMax, toMerge.zMax);

            var result = new BoundsInt();
            result.SetMinMax(new Vector3Int(xMin, yMin, zMin), new Vector3Int(xMax, yMax, zMax));
            return result;
        }

        public static BoundsInt Merge(this BoundsInt bounds, BoundsInt toMerge, Vector2Int offset)
        {
            // BoundsInt is a struct, so only the local copy moves; the caller's toMerge is
            // untouched, and z is not shifted.
            toMerge = toMerge.Offset(offset);
            return bounds.Merge(toMerge);
        }

        public static BoundsInt Offset(this BoundsInt bounds, Vector2Int offset)
        {
            return bounds.Offset(new Vector3Int(offset.x, offset.y, 0));
        }

        public static BoundsInt Offset(this BoundsInt bounds, Vector3Int offset)
        {
            // Moving position keeps size, so min and max shift by the same amount.
            bounds.position += offset;
            return bounds;
        }

        public static Vector2Int XRange(this BoundsInt bounds)
        {
            // x holds the minimum and y the maximum of the axis.
            return new Vector2Int(bounds.xMin, bounds.xMax);
        }

        public static Vector2Int YRange(this BoundsInt bounds)
        {
            return new Vector2Int(bounds.yMin, bounds.yMax);
        }

        public static Vector2Int ZRange(this BoundsInt bounds)
        {
            return new Vector2Int(bounds.zMin, bounds.zMax);
        }

        public static Bounds GetBounds(this Component item)
        {
            if (item.SafeIsUnityNull())
                return default;

            // A single point: centre at the transform position, size zero.
            return new Bounds(item.transform.position, Vector3.zero);
        }

        public static Bounds GetBounds<T>(this List<T> items) where T : Component
        {
            if (items.IsNullOrEmpty())
                return default;

            // Seeds the fold with a starting box; the first item is merged again in the loop,
            // which adds nothing new.
            var result = items[0].GetBounds();
            foreach (var item in items)
            {
                if (item.SafeIsUnityNull())
                    continue;

                var bounds = item.GetBounds();
                result = result.Merge(bounds);
            }

            return result;
        }
    }
}
