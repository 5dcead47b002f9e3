// Stand-in for UnityEngine.RectTransform (Unity's UI geometry): only the members the project calls.
// The anchored values are stored; localPosition and rect are computed from them and the parent's rect.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Edge
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3
        }

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        // Every RectTransform made, so the frame pass can find dimension changes nobody reported.
        private static readonly List<RectTransform> s_all = new List<RectTransform>();

        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);
        private Vector2 _anchoredPosition;
        private float _z;
        private Rect _lastRect;
        private bool _hasLastRect;

        public RectTransform()
        {
            s_all.Add(this);
            // The default anchors meet, so this rect does not depend on the parent to come.
            _lastRect = rect;
            _hasLastRect = true;
        }

        public Vector2 anchorMin
        {
            get => _anchorMin;
            set
            {
                if (_anchorMin == value)
                {
                    return;
                }

                _anchorMin = value;
                GeometryChanged();
            }
        }

        public Vector2 anchorMax
        {
            get => _anchorMax;
            set
            {
                if (_anchorMax == value)
                {
                    return;
                }

                _anchorMax = value;
                GeometryChanged();
            }
        }

        public Vector2 pivot
        {
            get => _pivot;
            set
            {
                if (_pivot == value)
                {
                    return;
                }

                _pivot = value;
                GeometryChanged();
            }
        }

        public Vector2 sizeDelta
        {
            get => _sizeDelta;
            set
            {
                if (_sizeDelta == value)
                {
                    return;
                }

                _sizeDelta = value;
                GeometryChanged();
            }
        }

        public Vector2 anchoredPosition
        {
            get => _anchoredPosition;
            set
            {
                if (_anchoredPosition == value)
                {
                    return;
                }

                _anchoredPosition = value;
                PositionChanged();
            }
        }

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(_anchoredPosition.x, _anchoredPosition.y, _z);
            set
            {
                _anchoredPosition = new Vector2(value.x, value.y);
                _z = value.z;
                PositionChanged();
            }
        }

        // The rect's lower left corner relative to the lower left anchor.
        public Vector2 offsetMin
        {
            get => _anchoredPosition - Vector2.Scale(_sizeDelta, _pivot);
            set
            {
                Vector2 offset = value - offsetMin;
                _sizeDelta -= offset;
                _anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
                GeometryChanged();
            }
        }

        // The rect's upper right corner relative to the upper right anchor.
        public Vector2 offsetMax
        {
            get => _anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot);
            set
            {
                Vector2 offset = value - offsetMax;
                _sizeDelta += offset;
                _anchoredPosition += Vector2.Scale(offset, _pivot);
                GeometryChanged();
            }
        }

        // The rect in local space: its pivot is the origin.
        public Rect rect
        {
            get
            {
                Vector2 size = ComputeSize();
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        // The pivot's position in the parent's space: the anchor reference point plus anchoredPosition.
        public override Vector3 localPosition
        {
            get
            {
                Vector2 p = AnchorReference() + _anchoredPosition;
                return new Vector3(p.x, p.y, _z);
            }
            set
            {
                _anchoredPosition = new Vector2(value.x, value.y) - AnchorReference();
                _z = value.z;
                PositionChanged();
            }
        }

        public Object drivenByObject { get; internal set; }

        public DrivenTransformProperties drivenProperties { get; internal set; }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 parentSize = ParentSize();
            Vector2 delta = _sizeDelta;
            delta[i] = size - parentSize[i] * (_anchorMax[i] - _anchorMin[i]);
            sizeDelta = delta;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int i = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool fromEnd = edge == Edge.Top || edge == Edge.Right;
            float anchor = fromEnd ? 1f : 0f;
            _anchorMin[i] = anchor;
            _anchorMax[i] = anchor;
            _sizeDelta[i] = size;
            _anchoredPosition[i] = fromEnd ? -inset - size * (1f - _pivot[i]) : inset + size * _pivot[i];
            GeometryChanged();
        }

        // Bottom left, top left, top right, bottom right, in local space.
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
                return;
            }

            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        // The local corners through the local-to-world matrix.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }

            GetLocalCorners(fourCornersArray);
            Matrix4x4 matrix = localToWorldMatrix;
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = matrix.MultiplyPoint(fourCornersArray[i]);
            }
        }

        public void ForceUpdateRectTransforms()
        {
            NotifyDimensions(this);
        }

        internal void SetDriven(Object driver, DrivenTransformProperties properties)
        {
            drivenByObject = driver;
            drivenProperties = properties;
        }

        private Vector2 ParentSize()
        {
            return parent is RectTransform parentRect ? parentRect.ComputeSize() : Vector2.zero;
        }

        private Vector2 ComputeSize()
        {
            Vector2 parentSize = ParentSize();
            return _sizeDelta + Vector2.Scale(parentSize, _anchorMax - _anchorMin);
        }

        // The point the anchoredPosition is measured from, in the parent's space: between the
        // anchors, placed by the pivot.
        private Vector2 AnchorReference()
        {
            if (!(parent is RectTransform parentRect))
            {
                return Vector2.zero;
            }

            Rect p = parentRect.rect;
            Vector2 between = _anchorMin + Vector2.Scale(_anchorMax - _anchorMin, _pivot);
            return p.position + Vector2.Scale(p.size, between);
        }

        // This transform and its children moved.
        private void PositionChanged()
        {
            MarkChanged();
        }

        // The rect may have changed, and with it the children's rects and positions.
        private void GeometryChanged()
        {
            MarkChanged();
            NotifyDimensions(this);
        }

        // Sent by the Transform after a new parent: the rect is now measured against its rect.
        private void OnTransformParentChanged()
        {
            NotifyDimensions(this);
        }

        // Sends OnRectTransformDimensionsChange to the components of every RectTransform, from root
        // down, whose rect differs from the one last seen. Children are only visited when their
        // parent's size changed, since their rect depends on nothing else above them.
        internal static void NotifyDimensions(RectTransform root)
        {
            if (root == null)
            {
                return;
            }

            Rect current = root.rect;
            bool sizeChanged = !root._hasLastRect || root._lastRect.size != current.size;
            if (root._hasLastRect && root._lastRect == current)
            {
                return;
            }

            bool firstLook = !root._hasLastRect;
            root._lastRect = current;
            root._hasLastRect = true;
            if (!firstLook)
            {
                root.SendDimensionsChanged();
            }

            if (!sizeChanged)
            {
                return;
            }

            for (int i = 0; i < root.childCount; i++)
            {
                if (root.GetChild(i) is RectTransform child)
                {
                    NotifyDimensions(child);
                }
            }
        }

        private void SendDimensionsChanged()
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            var components = new List<Component>();
            gameObject.GetComponents(components);
            foreach (var component in components)
            {
                if (component != null)
                {
                    StandIn.Host.Send(component, "OnRectTransformDimensionsChange");
                }
            }
        }

        // The frame pass: catches rects changed by a new parent or a parent resized elsewhere.
        internal static void CheckAll()
        {
            s_all.RemoveAll(r => r == null);
            foreach (var r in s_all.ToArray())
            {
                if (r != null)
                {
                    NotifyDimensions(r);
                }
            }
        }

        internal static void ResetAll()
        {
            s_all.Clear();
        }
    }
}
