/*
 * Draws an L-shaped connector between an anchor point on a start rect and one on an end rect by
 * driving several RectTransforms: a bounding rect, start and end markers, two straight legs, a
 * corner and an arrow tip. ComputeLink picks the axis of the first leg from the start anchor, lays
 * out the legs, can rotate and mirror them toward the link, and sets the arrow from the first
 * matching direction rule. Every written property is recorded in a DrivenRectTransformTracker,
 * which is cleared at the start of each pass and on disable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.GUI
{
    [ExecuteAlways]
    public class RectLinkView : UIBehaviour
    {
        /// <summary>
        /// Direction each leg's art points in at zero rotation; rotation and flip are measured from
        /// these.
        /// </summary>
        [SerializeField] private  Vector2   _firstBaseDir  = Vector2.up;
        [SerializeField] private  Vector2   _lastBaseDir   = Vector2.right;
        [Header("Targets")]
        [SerializeField] private SRectLink _link;
        /// <summary>
        /// When true, positions and rects are written as local values instead of world ones.
        /// </summary>
        [SerializeField] private bool     _local;
        [Header("View")]
        [SerializeField] private RectTransform _startRect;
        [SerializeField] private RectTransform _endRect;
        [SerializeField] private RectTransform _fullRect;
        [SerializeField] private RectTransform _firstRect;
        [SerializeField] private RectTransform _lastRect;
        [SerializeField] private RectTransform _angleRect;
        [SerializeField] private RectTransform _arrowPoint;
        [SerializeField] private bool         _applyRotation;
        [SerializeField] private bool         _applyFlip;
        [Header("Arrow rules")]
        [SerializeField] private SRule                 _defaultRule;
        /// <summary>
        /// Checked in order; the first match wins, otherwise _defaultRule applies.
        /// </summary>
        [SerializeField] private List<SRule>           _rules;
        /// <summary>
        /// Marks the properties this component writes as driven, so the editor does not let them be
        /// edited by hand.
        /// </summary>
        private                  DrivenRectTransformTracker _driver;
        public void SetLink(SRectLink link, bool local)
        {
            // A disabled view with an unchanged local flag goes through SetLink(link), which skips
            // equal links; otherwise the link and flag are stored and laid out at once.
            if (!isActiveAndEnabled && _local == local)
            {
                SetLink(link);
                return;
            }
            _link = link;
            _local = local;
            ComputeLink();
        }

        public void SetLink(SRectLink link)
        {
            // Equal links are skipped only while disabled; an enabled view always recomputes.
            if (!isActiveAndEnabled && _link == link)
            {
                return;
            }
            _link = link;
            ComputeLink();
        }

        #region Monobehaviour methods
        protected override void OnEnable()
        {
            ComputeLink();
        }
        protected override void OnDisable()
        {
            _driver.Clear();
        }
        
        private void UpdateLink()
        {
            ComputeLink();
        }
        #endregion

        private void ComputeLink()
        {
            // Clears earlier drivers so that only what this pass writes stays driven.
            _driver.Clear();

            var start = _link.StartPosition;
            var end = _link.EndPosition;
            var link = end - start;

            // Smallest rect holding both points, used as the span of the full rect and of the
            // legs.
            var fullLink = new Rect(start, Vector2.zero).ExpandTo(end);

            ApplyRect(_fullRect, fullLink);
            ApplyPosition(_startRect, start);
            ApplyPosition(_endRect, end);

            // The start anchor's distance from the rect center on each axis picks the first leg.
            // Anchor (1, 0.5) gives 0.5 horizontally against 0 vertically, so the leg leaves
            // sideways and the corner sits at (end.x, start.y); ties go vertical.
            var xOffset = Mathf.Abs(_link.StartAnchor.x - 0.5f);
            var yOffset = Mathf.Abs(_link.StartAnchor.y - 0.5f);

            // Horizontal and vertical parts of the link, as returned by Project.
            var x = link.Project(Vector2.right);
            var y = link.Project(Vector2.up);

            var xFirst = xOffset > yOffset;
            var firstAxis = xFirst ? RectTransform.Axis.Horizontal : RectTransform.Axis.Vertical;
            var lastAxis = firstAxis.Other();
            var firstBase = xFirst ? x : y;
            var lastBase = xFirst ? y : x;
            var lastLink = xFirst ? new Vector2(end.x, start.y) : new Vector2(start.x, end.y);

            // Each target is reset to identity rotation and unit scale before layout, so rotations
            // from earlier passes do not build up.
            ResetDirection(_angleRect);
            ApplyPosition(_angleRect, lastLink);
            ApplyDirection(_angleRect, _firstBaseDir, firstBase, link);

            ResetDirection(_firstRect);
            // With the horizontal axis first, this leg spans the full width at y = start.y, and
            // the last leg below spans the full height at x = end.x.
            ApplyRect(_firstRect, fullLink, firstAxis, lastLink.Get(lastAxis));
            ApplyDirection(_firstRect, _firstBaseDir, firstBase, link);

            ResetDirection(_lastRect);
            ApplyRect(_lastRect, fullLink, lastAxis, lastLink.Get(firstAxis));
            ApplyDirection(_lastRect, _lastBaseDir, lastBase, link);

            SetAxises(firstBase, firstAxis, lastBase, lastAxis);
        }

        /// <summary>
        /// Collapses linkRect to zero size on the other axis and moves it to coordinate x on that
        /// axis, which leaves a line along axis.
        /// </summary>
        private void ApplyRect(RectTransform transform, Rect linkRect, RectTransform.Axis axis, float x)
        {
            if (transform.IsNull())
            {
                return;
            }

            var lastAxis = axis.Other();
            var rect = linkRect;
            rect.size = rect.size.Set(lastAxis, 0);
            rect.position = rect.position.Set(lastAxis, x);

            ApplyRect(transform, rect);
        }
        /// <summary>
        /// The link is rotated together with the leg before the flip test, so NeedFlip sees it in
        /// the leg's own frame.
        /// </summary>
        private void ApplyDirection(RectTransform transform, Vector2 baseDirection, Vector2 targetDirection, Vector2 link)
        {
            if (transform.IsNull())
            {
                return;
            }
            if (_applyRotation)
            {
                var rotation = Quaternion.FromToRotation(baseDirection, targetDirection);
                link = rotation * link;
                ApplyRotation(transform, rotation);
            }
            if (_applyFlip)
            {
                ApplyFlip(transform, baseDirection, targetDirection, link);
            }
        }
        private void ApplyPosition(RectTransform transform, Vector2 position)
        {
            if (transform.IsNull())
            {
                return;
            }
            _driver.Add(this, transform, DrivenTransformProperties.AnchoredPosition3D);
            if (_local)
            {
                transform.localPosition = position;
            }
            else
            {
                transform.position = position;
            }
        }
        /// <summary>
        /// For odd multiples of 90 degrees, width and height are swapped first, so the rotated rect
        /// still covers the same extent.
        /// </summary>
        private void ApplyRotation(RectTransform transform, Quaternion rotation)
        {
            _driver.Add(this, transform, DrivenTransformProperties.Rotation | DrivenTransformProperties.SizeDelta | DrivenTransformProperties.AnchoredPosition);
            if (NeedFlipWidthHeight(rotation))
            {
                FlipWidthHeight(transform);
            }
            transform.localRotation = rotation;
        }
        private void ApplyScale(RectTransform transform, Vector3 scale)
        {
            _driver.Add(this, transform, DrivenTransformProperties.Scale);
            transform.localScale = scale;
        }

        private void ApplyRect(RectTransform transform, Rect rect)
        {
            if (transform.IsNull())
            {
                return;
            }
            _driver.Add(this, transform, DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.SizeDelta);
            if (_local)
            {
                transform.ApplyLocalRect(rect);
            }
            else
            {
                transform.ApplyWorldRect(rect);
            }
        }

        private void ResetDirection(RectTransform transform)
        {
            if (transform.IsNull())
            {
                return;
            }
            ApplyRotation(transform, Quaternion.identity);
            ApplyScale(transform, Vector3.one);
        }

        private void ApplyFlip(RectTransform transform, Vector2 baseDirection, Vector2 targetDirection, Vector2 link)
        {
            if (!NeedFlip(link))
            {
                ApplyScale(transform, Vector3.one);
                return;
            }
            // A mostly vertical base direction is mirrored by negating x scale, and a mostly
            // horizontal one by negating y scale.
            var axis = Mathf.Abs(baseDirection.y) > Mathf.Abs(baseDirection.x) ? RectTransform.Axis.Horizontal : RectTransform.Axis.Vertical;
            var scale = Vector3.one.Set(axis, -1);
            ApplyScale(transform, scale);
        }
        /// <summary>
        /// True when the direction agrees with one base direction and opposes the other: (1, -1)
        /// against up and right gives -1 * 1, which is negative.
        /// </summary>
        private bool NeedFlip(Vector2 direction)
        {
            var firstDot = Vector2.Dot(direction, _firstBaseDir);
            var secondDot = Vector2.Dot(direction, _lastBaseDir);
            return firstDot * secondDot < 0;
        }

        /// <summary>
        /// Rounds z rotation to the nearest quarter turn: 90 degrees gives 1, which is odd, so the
        /// sides swap; 180 gives 2, even; 270 gives 3, odd.
        /// </summary>
        private bool NeedFlipWidthHeight(Quaternion rotation)
        {
            var eulerAngle = rotation.eulerAngles.z;
            var angle90 = Mathf.RoundToInt(eulerAngle.PositiveModulo(360) / 90);
            return angle90.PositiveModulo(2) > 0;
        }

        /// <summary>
        /// Swaps width and height while the pivot point stays in place, so the rect turns about its
        /// pivot.
        /// </summary>
        private void FlipWidthHeight(RectTransform transform)
        {
            var rect = transform.GetLocalRect();
            var pivot = transform.pivot;
            var position = rect.GetPositionByPivot(pivot);
            (rect.width, rect.height) = (rect.height, rect.width);
            rect = rect.SetPositionByPivot(pivot, position);
            transform.ApplyLocalRect(rect);
        }
        /// <summary>
        /// The corner is shown only when both legs are at least one unit long; the arrow then takes
        /// the z rotation and scale of the rule that matches the two leg directions.
        /// </summary>
        private void SetAxises(Vector2 first, RectTransform.Axis firstAxis, Vector2 last, RectTransform.Axis lastAxis)
        {
            
            var hasLink = first != default && last != default;
            if (ZeroMagnitude(first) || ZeroMagnitude(last))
            {
                hasLink = false;
            }
            _angleRect.SafeSetGameobjectActive(hasLink);
            var firstDir = Direction(first, firstAxis);
            var lastDir = Direction(last, lastAxis);
            var rule = GetRule(firstDir, lastDir);
            _arrowPoint.localEulerAngles = new Vector3(0, 0, rule.zRotation);
            _arrowPoint.localScale = rule.scale.ToVector3(1);
        }

        /// <summary>
        /// The threshold is one unit, not zero, so legs shorter than that count as absent.
        /// </summary>
        private bool ZeroMagnitude(Vector2 v)
        {
            return v.magnitude < 1;
        }
        /// <summary>
        /// Horizontal legs become Right or Left by the sign of x, other legs Up or Down by the sign
        /// of y; a zero coordinate counts as Left or Down.
        /// </summary>
        private EDirection Direction(Vector2 v, RectTransform.Axis a)
        {
            if (ZeroMagnitude(v))
            {
                return EDirection.None;
            }
            return a switch
            {
                RectTransform.Axis.Horizontal => v.x > 0 ? EDirection.Right : EDirection.Left,
                _                             => v.y > 0 ? EDirection.Up : EDirection.Down,
            };
        }
        private SRule GetRule(EDirection f, EDirection l)
        {
            foreach (var rule in _rules)
            {
                if (rule.Match(f, l))
                {
                    return rule;
                }
            }
            return _defaultRule;
        }

        [Serializable]
        public struct SRectLink : IEquatable<SRectLink>
        {
            /// <summary>
            /// The anchors pick a point inside each rect through GetPositionByPivot; StartPosition
            /// and EndPosition are those points.
            /// </summary>
            [SerializeField] public Rect    Start;
            [SerializeField] public Rect    End;
            [SerializeField] public Vector2 StartAnchor;
            [SerializeField] public Vector2 EndAnchor;

            public Vector2 StartPosition => Start.GetPositionByPivot(StartAnchor);
            public Vector2 EndPosition => End.GetPositionByPivot(EndAnchor);

            /// <summary>
            /// Field-by-field equality; == and != use it, and SetLink uses it to skip unchanged
            /// links while disabled.
            /// </summary>
            public bool Equals(SRectLink other)
            {
                return Start.Equals(other.Start) && End.Equals(other.End) && StartAnchor.Equals(other.StartAnchor) && EndAnchor.Equals(other.EndAnchor);
            }
            public override bool Equals(object obj)
            {
                return base.Equals(obj);
            }

            /// <summary>
            /// Combines the four field hashes with a fixed multiplier; unchecked lets the products
            /// wrap instead of throwing on overflow.
            /// </summary>
            public override int GetHashCode()
            {
                unchecked
                {
                    var hashCode = Start.GetHashCode();
                    hashCode = (hashCode * -1521134295) + End.GetHashCode();
                    hashCode = (hashCode * -1521134295) + StartAnchor.GetHashCode();
                    hashCode = (hashCode * -1521134295) + EndAnchor.GetHashCode();
                    return hashCode;
                }
            }

            public static bool operator ==(SRectLink v1, SRectLink v2)
            {
                return v1.Equals(v2);
            }
            public static bool operator !=(SRectLink v1, SRectLink v2)
            {
                return !v1.Equals(v2);
            }
        }

        /// <summary>
        /// Maps a pair of leg directions to the arrow's z rotation and 2D scale.
        /// </summary>
        [Serializable]
        private struct SRule
        {
            public EDirection first;
            public EDirection last;
            public float      zRotation;
            public Vector2    scale;
            /// <summary>
            /// An exact first/last pair always matches, and a rule whose last is a direction
            /// matches nothing else; a rule whose last is None is matched on first alone, compared
            /// with l when f is None or equal to l.
            /// </summary>
            public bool Match(EDirection f, EDirection l)
            {
                if (first == f && last == l)
                {
                    return true;
                }
                if (last != EDirection.None)
                {
                    return false;
                }
                if (f == EDirection.None || f == l)
                {
                    return first == l;
                }
                return l == EDirection.None && first == l;
            }
        }

        private enum EDirection
        {
            /// <summary>
            /// Marks a leg shorter than one unit.
            /// </summary>
            None,
            Left,
            Up,
            Right,
            Down,
        }
    }
}
