/*
 * Serializable value types for UI layout: anchor rectangles with min and max corners that can be
 * eased, interpolated or copied; an integer padding offset that converts to and from Unity's
 * RectOffset; and a snapshot of a RectTransform's transform and layout fields with a default
 * preset. The anchor classes share one abstract base whose properties the subclasses back with
 * serialized fields.
 */
using UnityEngine;

[System.Serializable]
public class AbstractRectAnchors
{
    /// <summary>
    /// Virtual auto-properties that the subclasses override with field-backed ones, since Unity
    /// serializes fields and not properties.
    /// </summary>
    public virtual float XMin { get; set; }
    public virtual float YMin { get; set; }
    public virtual float XMax { get; set; }
    public virtual float YMax { get; set; }

    public override string ToString()
    {
        return $"Min ({XMin}, {YMin}) Max ({XMax}, {YMax})";
    }
}

[System.Serializable]
public class RectAnchors : AbstractRectAnchors
{
    [SerializeField] float _xMin;
    [SerializeField] float _yMin;
    [SerializeField] float _xMax;
    [SerializeField] float _yMax;
    public override float XMin { get => _xMin; set => _xMin = value; }
    public override float YMin { get => _yMin; set => _yMin = value; }
    public override float XMax { get => _xMax; set => _xMax = value; }
    public override float YMax { get => _yMax; set => _yMax = value; }
}

[System.Serializable]
public class ConstrainedRectAnchors : AbstractRectAnchors
{
    /// <summary>
    /// Range only limits the inspector slider to 0..1; values set from code are not clamped.
    /// </summary>
    [SerializeField][Range(0, 1)] float _xMin;
    [SerializeField][Range(0, 1)] float _yMin;
    [SerializeField][Range(0, 1)] float _xMax;
    [SerializeField][Range(0, 1)] float _yMax;
    public override float XMin { get => _xMin; set => _xMin = value; }
    public override float YMin { get => _yMin; set => _yMin = value; }
    public override float XMax { get => _xMax; set => _xMax = value; }
    public override float YMax { get => _yMax; set => _yMax = value; }

    /// <summary>
    /// True when the anchors span no width or no height, by exact float equality.
    /// </summary>
    public bool IsZero => _xMax == _xMin || _yMax == _yMin;

}

public static class AnchorsExtensions
{
    /// <summary>
    /// Each edge keeps its own velocity, which the caller must store and pass back every frame for
    /// the easing to stay continuous; smoothTime is roughly the time needed to reach the target.
    /// </summary>
    public static void SmoothDamp(this RectAnchors current, RectAnchors target, ref float xMinVelocity, ref float xMaxVelocity, ref float yMinVelocity, ref float yMaxVelocity, float smoothTime)
    {
        if (current == null || target == null)
        {
            return;
        }

        current.XMin = Mathf.SmoothDamp(current.XMin, target.XMin, ref xMinVelocity, smoothTime);
        current.XMax = Mathf.SmoothDamp(current.XMax, target.XMax, ref xMaxVelocity, smoothTime);
        current.YMin = Mathf.SmoothDamp(current.YMin, target.YMin, ref yMinVelocity, smoothTime);
        current.YMax = Mathf.SmoothDamp(current.YMax, target.YMax, ref yMaxVelocity, smoothTime);
    }

    /// <summary>
    /// Writes into lerped, which may be current itself or another instance; the factor is
    /// unclamped, so XMin going from 0 to 1 with a factor of 1.5 gives 1.5.
    /// </summary>
    public static void Lerp(this RectAnchors lerped, RectAnchors current, RectAnchors target, float lerp)
    {
        if (current == null || target == null)
        {
            return;
        }

        lerped.XMin = Mathf.LerpUnclamped(current.XMin, target.XMin, lerp);
        lerped.XMax = Mathf.LerpUnclamped(current.XMax, target.XMax, lerp);
        lerped.YMin = Mathf.LerpUnclamped(current.YMin, target.YMin, lerp);
        lerped.YMax = Mathf.LerpUnclamped(current.YMax, target.YMax, lerp);
    }

    public static void Copy(this RectAnchors anchors, RectAnchors toCopy)
    {
        anchors.XMin = toCopy.XMin;
        anchors.XMax = toCopy.XMax;
        anchors.YMin = toCopy.YMin;
        anchors.YMax = toCopy.YMax;
    }
}

[System.Serializable]
public struct SRectOffset
{
    [SerializeField] int m_Top;
    [SerializeField] int m_Left;
    [SerializeField] int m_Right;
    [SerializeField] int m_Bottom;

    /// <summary>
    /// The parameter order left, right, top, bottom matches RectOffset's constructor.
    /// </summary>
    public SRectOffset(int left, int right, int top, int bottom)
    {
        m_Left = left;
        m_Right = right;
        m_Top = top;
        m_Bottom = bottom;
    }

    public SRectOffset(RectOffset rectOffset) : this(rectOffset.left, rectOffset.right, rectOffset.top, rectOffset.bottom)
    { }

    /// <summary>
    /// Right and top come from rightTop, left and bottom from leftBottom: rightTop (4, 2) and
    /// leftBottom (1, 3) give left 1, right 4, top 2, bottom 3.
    /// </summary>
    public SRectOffset(Vector2Int rightTop, Vector2Int leftBottom) : this(leftBottom.x, rightTop.x, rightTop.y, leftBottom.y)
    { }

    public SRectOffset(Vector2Int offset) : this(offset.x, offset.x, offset.y, offset.y)
    { }

    public readonly int Top => m_Top;
    public readonly int Left => m_Left;
    public readonly int Right => m_Right;
    public readonly int Bottom => m_Bottom;

    /// <summary>
    /// Horizontal sides scale by x and vertical sides by y, and the int cast truncates toward zero:
    /// left 5 with scale.x 1.5 gives 7, and -5 gives -7.
    /// </summary>
    public readonly SRectOffset Scale(Vector2 scale)
    {
        return new SRectOffset(
              (int)(m_Left * scale.x),
              (int)(m_Right * scale.x),
              (int)(m_Top * scale.y),
              (int)(m_Bottom * scale.y)
        );
    }

    /// <summary>
    /// A null RectOffset becomes the default value, with all four sides zero.
    /// </summary>
    public static implicit operator SRectOffset(RectOffset offset)
    {
        if (offset == null)
        {
            return default;
        }
        return new SRectOffset(
            offset
        );
    }

    public static explicit operator RectOffset(SRectOffset offset)
    {
        return new RectOffset(offset.m_Left, offset.m_Right, offset.m_Top, offset.m_Bottom);
    }
}

[System.Serializable]
public struct RectTransformData
{
    public Vector3 LocalPosition;
    public Quaternion LocalRotation;
    public Vector3 LocalScale;

    public Vector2 AnchorMin;
    public Vector2 AnchorMax;
    public Vector2 AnchoredPosition;
    public Vector2 SizeDelta;
    public Vector2 Pivot;

    /// <summary>
    /// Compares only local position, rotation (through Euler angles) and scale, each by a distance
    /// under 0.001; anchors, anchored position, size delta and pivot play no part.
    /// </summary>
    public override bool Equals(object obj)
    {
        RectTransformData o = (RectTransformData)obj;
        bool localPosEq = Vector3.Distance(LocalPosition, o.LocalPosition) < 0.001f;
        bool localRotEq = Vector3.Distance(LocalRotation.eulerAngles, o.LocalRotation.eulerAngles) < 0.001f;
        bool localScaleEq = Vector3.Distance(LocalScale, o.LocalScale) < 0.001f;

        return localPosEq & localRotEq & localScaleEq;
    }

    /// <summary>
    /// Assigns to this struct, so it only affects the caller when invoked on a variable or field
    /// rather than on a returned copy.
    /// </summary>
    public void Copy(RectTransformData copy)
    {
        this.LocalPosition = copy.LocalPosition;
        this.LocalRotation = copy.LocalRotation;
        this.LocalScale = copy.LocalScale;
        this.AnchorMin = copy.AnchorMin;
        this.AnchorMax = copy.AnchorMax;
        this.AnchoredPosition = copy.AnchoredPosition;
        this.SizeDelta = copy.SizeDelta;
        this.Pivot = copy.Pivot;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Identity transform, anchors stretched over the whole parent, zero size delta and a
    /// bottom-left pivot.
    /// </summary>
    public static RectTransformData Default = new RectTransformData()
    {
        LocalPosition = Vector3.zero,
        LocalRotation = Quaternion.identity,
        LocalScale = Vector3.one,
        AnchorMin = Vector2.zero,
        AnchorMax = Vector2.one,
        AnchoredPosition = Vector2.zero,
        SizeDelta = Vector2.zero,
        Pivot = Vector2.zero,
    };
}
