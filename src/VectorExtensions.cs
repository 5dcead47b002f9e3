/*
 * Extension helpers for Unity vector types: copies with one component replaced, offset, scaled or
 * clamped; conversions between 2D, 3D and integer vectors; range and infinity tests; area
 * ordering; averages; projection; bounds of point sets; a frame-driven interpolation coroutine;
 * and a smoothing wrapper. Unity vectors are structs passed by value, so each helper returns a new
 * value and leaves the caller's variable as it was.
 */
using System.Collections;
using Rentetor.Tools;
using System.Collections.Generic;
using UnityEngine;

public static class VectorExtensions
{
    /// <summary>
    /// Each method builds a new vector with only the named component replaced; for example, (1,
    /// 2).SetY(5) gives (1, 5).
    /// </summary>
    public static Vector2 SetX(this Vector2 vector, float x) => new(x, vector.y);
    public static Vector2 SetY(this Vector2 vector, float y) => new(vector.x, y);
    public static Vector3 SetX(this Vector3 vector, float x) => new(x, vector.y, vector.z);
    public static Vector2Int SetX(this Vector2Int vector, int x) => new(x, vector.y);
    public static Vector2Int SetY(this Vector2Int vector, int y) => new(vector.x, y);
    public static Vector3 SetY(this Vector3 vector, float y) => new(vector.x, y, vector.z);
    public static Vector3 SetZ(this Vector3 vector, float z) => new(vector.x, vector.y, z);
    public static Vector3Int SetY(this Vector3Int vector, int y) => new(vector.x, y, vector.z);
    public static Vector3Int SetZ(this Vector3Int vector, int z) => new(vector.x, vector.y, z);
    public static Vector4 SetX(this Vector4 vector, float x) => new(x, vector.y, vector.z, vector.w);
    public static Vector4 SetY(this Vector4 vector, float y) => new(vector.x, y, vector.z, vector.w);
    public static Vector4 SetZ(this Vector4 vector, float z) => new(vector.x, vector.y, z, vector.w);
    public static Vector4 SetW(this Vector4 vector, float w) => new(vector.x, vector.y, vector.z, w);

    /// <summary>
    /// RectTransform.Axis is Horizontal 0 and Vertical 1, so the cast indexes x or y and never
    /// reaches z. The change is made on the copied parameter, which is then returned.
    /// </summary>
    public static Vector3 Set(this Vector3 vector, RectTransform.Axis axis, float value)
    {
        vector[(int)axis] = value;
        return vector;
    }
    public static Vector2 Set(this Vector2 vector, RectTransform.Axis axis, float value)
    {
        vector[(int)axis] = value;
        return vector;
    }

    public static float Get(this Vector3 vector, RectTransform.Axis axis) => vector[(int)axis];
    public static float Get(this Vector2 vector, RectTransform.Axis axis) => vector[(int)axis];

    /// <summary>
    /// Subtracting the value from 1 swaps 0 and 1, turning Horizontal into Vertical and back.
    /// </summary>
    public static RectTransform.Axis Other(this RectTransform.Axis axis) => (RectTransform.Axis)(1 - (int)axis);

    /// <summary>
    /// Offsets go through the Set methods, so they add to one component only.
    /// </summary>
    public static Vector2 AddX(this Vector2 vector, float xOffset) => SetX(vector, vector.x + xOffset);
    public static Vector2 AddY(this Vector2 vector, float yOffset) => SetY(vector, vector.y + yOffset);
    public static Vector3 AddY(this Vector3 vector, float yOffset) => SetY(vector, vector.y + yOffset);
    public static Vector3Int AddZ(this Vector3Int vector, int zOffset) => SetZ(vector, vector.z + zOffset);

    /// <summary>
    /// Factors default to 1, so naming just one leaves the other components alone:
    /// Multiply(yFactor: 0) flattens y.
    /// </summary>
    public static Vector3 Multiply(this Vector3 vector, float xFactor = 1, float yFactor = 1, float zFactor = 1) => new
    (
        vector.x * xFactor,
        vector.y * yFactor,
        vector.z * zFactor
    );

    /// <summary>
    /// Scales each component as a float, then rounds both the same way: (3, 5) times 0.5 gives (2,
    /// 3) with ceiling and (1, 2) without.
    /// </summary>
    public static Vector2Int Multiply(this Vector2Int vector, float factor, bool ceiling)
    {
        int x = ceiling ? Mathf.CeilToInt(vector.x * factor) : Mathf.FloorToInt(vector.x * factor);
        int y = ceiling ? Mathf.CeilToInt(vector.y * factor) : Mathf.FloorToInt(vector.y * factor);
        return new(x, y);
    }

    /// <summary>
    /// Each method clamps one component and keeps the others through the matching Set method.
    /// </summary>
    public static Vector3 ClampX(this Vector3 vector, float min, float max) => SetX(vector, Mathf.Clamp(vector.x, min, max));
    public static Vector3 ClampY(this Vector3 vector, float min, float max) => SetY(vector, Mathf.Clamp(vector.y, min, max));
    public static Vector2 ClampX(this Vector2 vector, float min, float max) => SetX(vector, Mathf.Clamp(vector.x, min, max));
    public static Vector2 ClampY(this Vector2 vector, float min, float max) => SetY(vector, Mathf.Clamp(vector.y, min, max));
    public static Vector3Int ClampY(this Vector3Int vector, int min, int max) => SetY(vector, Mathf.Clamp(vector.y, min, max));

    /// <summary>
    /// Raises each component to at least the matching minimum: (1, 7) with min (3, 3) becomes (3,
    /// 7). ClampMax does the opposite with Min.
    /// </summary>
    public static Vector2Int ClampMin(this Vector2Int vector, Vector2Int min)
    {
        vector.x = Mathf.Max(vector.x, min.x);
        vector.y = Mathf.Max(vector.y, min.y);
        return vector;
    }
    public static Vector2Int ClampMax(this Vector2Int vector, Vector2Int max)
    {
        vector.x = Mathf.Min(vector.x, max.x);
        vector.y = Mathf.Min(vector.y, max.y);
        return vector;
    }

    /// <summary>
    /// True when any component is positive or negative infinity; NaN components do not count.
    /// </summary>
    public static bool IsInfinity(this Vector3 v)
    {
        if (IsInfinityX(v) || IsInfinityY(v) || IsInfinityZ(v))
        {
            return true;
        }
        return false;
    }
    public static bool IsInfinityX(this Vector3 v) => float.IsInfinity(v.x);
    public static bool IsInfinityY(this Vector3 v) => float.IsInfinity(v.y);
    public static bool IsInfinityZ(this Vector3 v) => float.IsInfinity(v.z);

    /// <summary>
    /// Treats x as the lower bound and y as the upper bound, both inclusive: (2, 5) accepts 2 to 5,
    /// and a range with x above y accepts nothing.
    /// </summary>
    public static bool IsInRange(this Vector2Int range, int value) => value >= range.x && value <= range.y;
    public static bool IsInRange(this Vector2 range, float value) => value >= range.x && value <= range.y;



    /// <summary>
    /// Without a z argument, the new z is 0.
    /// </summary>
    public static Vector3 ToVector3(this Vector2 vector2) => new(vector2.x, vector2.y, 0);
    public static Vector3 ToVector3(this Vector2 vector2, float z) => new(vector2.x, vector2.y, z);
    public static Vector3 ToVector3(this Vector3Int vector3int) => new(vector3int.x, vector3int.y, vector3int.z);
    public static Vector4 ToVector4(this Vector3Int vector3int, float w = 0f) => new(vector3int.x, vector3int.y, vector3int.z, w);

    /// <summary>
    /// Mathf.RoundToInt sends halves to the even integer, so 2.5 becomes 2 and 3.5 becomes 4.
    /// </summary>
    public static Vector2Int RountToInt(this Vector2 vector2) => new(Mathf.RoundToInt(vector2.x), Mathf.RoundToInt(vector2.y));
    public static Vector3Int RountToInt(this Vector3 vector3) => new(Mathf.RoundToInt(vector3.x), Mathf.RoundToInt(vector3.y), Mathf.RoundToInt(vector3.z));


    /// <summary>
    /// Convert3D sets z to 0 and Convert2D drops z. The Matches2D overloads below likewise compare
    /// only x and y, so (1, 2, 7) matches (1, 2).
    /// </summary>
    public static Vector3Int Convert3D(this Vector2Int vector2) => new(vector2.x, vector2.y, 0);
    public static Vector2Int Convert2D(this Vector3Int vector3) => new(vector3.x, vector3.y);
    public static bool Matches2D(this Vector3Int vector3D, int x, int y) => vector3D.x == x && vector3D.y == y;
    public static bool Matches2D(this Vector3Int vector3D, Vector2Int vector2D) => vector3D.x == vector2D.x && vector3D.y == vector2D.y;
    public static bool Matches2D(this Vector2Int vector2D, Vector3Int vector3D) => vector3D.Matches2D(vector2D);
    public static bool Matches2D(this Vector3Int vector1, Vector3Int vector2) => vector1.x == vector2.x && vector1.y == vector2.y;

    /// <summary>
    /// Returns 1 when the first area is smaller and -1 when it is larger, so sorting with it puts
    /// the largest areas first: (2, 3) against (4, 1) gives -1.
    /// </summary>
    public static int CompareArea(this Vector2Int vector1, Vector2Int vector2)
    {
        float vector1Area = vector1.x * vector1.y;
        float vector2Area = vector2.x * vector2.y;
        if (vector1Area < vector2Area) { return 1; }
        if (vector1Area > vector2Area) { return -1; }
        return 0;
    }

    /// <summary>
    /// Returns the mean of the points, counted while summing; an empty array returns the zero
    /// vector instead of dividing by zero.
    /// </summary>
    public static Vector3 Barycentre(this Vector3[] points)
    {
        Vector3 barycentre = new();
        int numberOfPoints = 0;
        foreach (Vector3 point in points)
        {
            barycentre += point;
            numberOfPoints++;
        }
        if (numberOfPoints == 0)
        {
            return new();
        }
        barycentre /= numberOfPoints;
        return barycentre;
    }

    /// <summary>
    /// Multiplies the unit direction by the dot product, so (3, 4, 0) projected onto (2, 0, 0)
    /// gives (3, 0, 0). A direction too short to normalize gives a zero result.
    /// </summary>
    public static Vector3 Project(this Vector3 vector, Vector3 direction)
    {
        Vector3 normalizedDirection = direction.normalized;
        float dot = Vector3.Dot(vector, normalizedDirection);
        return dot * normalizedDirection;
    }
    public static Vector2 Project(this Vector2 vector, Vector2 direction)
    {
        Vector2 normalizedDirection = direction.normalized;
        float dot = Vector2.Dot(vector, normalizedDirection);
        return dot * normalizedDirection;
    }

    /// <summary>
    /// Converts the offset into an absolute destination and hands off to LerpDestination.
    /// </summary>
    public static IEnumerator LerpOffset(this Vector3 origin, Vector3 offset, float duration, PoolableWrapper<Vector3> lerpedValue) => LerpDestination(origin, origin + offset, duration, lerpedValue);
    /// <summary>
    /// Coroutine that writes the interpolated position into lerpedValue.value once per step. The
    /// first step writes origin because the timer grows only after each yield, and after the loop
    /// the value snaps to destination. A duration of 0 or less skips the loop entirely. Nothing
    /// runs until something iterates it, for example StartCoroutine.
    /// </summary>
    public static IEnumerator LerpDestination(this Vector3 origin, Vector3 destination, float duration, PoolableWrapper<Vector3> lerpedValue)
    {
        float timer = 0;
        while (timer < duration)
        {
            float progress = timer / duration;
            lerpedValue.value = Vector3.Lerp(origin, destination, progress);
            yield return null;
            timer += Time.deltaTime;
        }
        lerpedValue.value = destination;
    }

    public static BoundsInt GetBounds(this System.Collections.Generic.ICollection<Vector3Int> coordinates)
    {
        // When IsNullOrEmpty reports true, a default BoundsInt is returned.
        if (coordinates.IsNullOrEmpty()) { return new BoundsInt(); }

        // Starting at the opposite extremes lets the first coordinate set every minimum and
        // maximum.
        int minX = int.MaxValue;
        int minY = int.MaxValue;
        int minZ = int.MaxValue;
        int maxX = int.MinValue;
        int maxY = int.MinValue;
        int maxZ = int.MinValue;

        foreach (var coordinate in coordinates)
        {
            minX = Mathf.Min(minX, coordinate.x);
            minY = Mathf.Min(minY, coordinate.y);
            minZ = Mathf.Min(minZ, coordinate.z);
            maxX = Mathf.Max(maxX, coordinate.x);
            maxY = Mathf.Max(maxY, coordinate.y);
            maxZ = Mathf.Max(maxZ, coordinate.z);
        }

        // Size is max minus min, so a single cell gives size 0; (0, 0, 0) and (2, 1, 0) give
        // position (0, 0, 0) and size (2, 1, 0).
        int x = maxX - minX;
        int y = maxY - minY;
        int z = maxZ - minZ;

        return new BoundsInt(minX, minY, minZ, x, y, z);
    }

    public static Bounds GetBounds(this System.Collections.Generic.ICollection<Vector3> coordinates)
    {
        if (coordinates.IsNullOrEmpty()) { return new Bounds(); }

        float minX = int.MaxValue;
        float minY = int.MaxValue;
        float minZ = int.MaxValue;
        float maxX = int.MinValue;
        float maxY = int.MinValue;
        float maxZ = int.MinValue;

        foreach (var coordinate in coordinates)
        {
            minX = Mathf.Min(minX, coordinate.x);
            minY = Mathf.Min(minY, coordinate.y);
            minZ = Mathf.Min(minZ, coordinate.z);
            maxX = Mathf.Max(maxX, coordinate.x);
            maxY = Mathf.Max(maxY, coordinate.y);
            maxZ = Mathf.Max(maxZ, coordinate.z);
        }

        // The box spans the extremes: (0, 0, 0) and (4, 2, 0) give centre (2, 1, 0) and size (4,
        // 2, 0).
        float x = maxX - minX;
        float y = maxY - minY;
        float z = maxZ - minZ;

        // Centre is set before size, because setting size keeps the centre.
        return new Bounds()
        {
            center = new((minX + maxX) / 2, (minY + maxY) / 2, (minZ + maxZ) / 2),
            size = new(x, y, z)
        };
    }
    /// <summary>
    /// Passes smooth.Time, smooth.MaxSpeed and smooth.DeltaTime to Unity's SmoothDamp. Velocity is
    /// read and updated by ref, so the caller must pass the same variable every frame.
    /// </summary>
    public static Vector2 SmoothDamp(this Vector2 vector, Vector2 target, ref Vector2 velocity, SSmoothDamp smooth) => Vector2.SmoothDamp(vector, target, ref velocity, smooth.Time, smooth.MaxSpeed, smooth.DeltaTime);
    public static Vector3 SmoothDamp(this Vector3 vector, Vector3 target, ref Vector3 velocity, SSmoothDamp smooth) => Vector3.SmoothDamp(vector, target, ref velocity, smooth.Time, smooth.MaxSpeed, smooth.DeltaTime);
}
