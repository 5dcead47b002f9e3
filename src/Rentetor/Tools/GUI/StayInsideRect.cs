/*
 * Keeps a stretched rect shifted so that its parent's world bounds land inside a constraint rect.
 * The rect is stretched over its parent, and its anchored position is offset by however far the
 * parent sticks out of the constraint. The constraint comes either from a direct field or from a
 * reference object, depending on a flag. While enabled with a constraint, a driven-property
 * tracker locks anchors, anchored position and size; without a constraint, the rect simply fills
 * its parent. Recalculation happens on enable, on rect dimension changes, and on transform-change
 * messages from the required component.
 */
using Rentetor.Tools.References;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.GUI
{
    [RequireComponent(typeof(OnTransformChangedMessage))]
    [ExecuteAlways]
    public class StayInsideRect : UIBehaviour, ITransformChangedHandler
    {
        [SerializeField]
        private bool _useReference;

        [SerializeField]
        private RectTransform _constraintRect;

        [SerializeField]
        private RectTransformReference _constraintRectReference;
        
        
        private RectTransform _rectTransform;
        private RectTransform RectTransform => _rectTransform ??= transform as RectTransform;
        /// <summary>
        /// Cached on first access. After a reparent, the earlier parent is still the one measured.
        /// </summary>
        private RectTransform ParentRectTransform => _parentRectTransform ??= transform.parent as RectTransform;
        
        private RectTransform _parentRectTransform;
        private DrivenRectTransformTracker _rectTracker;

        /// <summary>
        /// These properties are registered as driven, so the editor shows them as controlled by
        /// this component while it is active.
        /// </summary>
        private DrivenTransformProperties _lockTransformConfiguration => DrivenTransformProperties.Anchors
                                                                         | DrivenTransformProperties.AnchoredPosition3D
                                                                         | DrivenTransformProperties.SizeDelta;

        private RectTransform ConstraintRectTransform
        {
            get
            {
                if (!_useReference)
                {
                    return _constraintRect;
                }

                return _constraintRectReference.Object;
            }
        }


        protected override void OnEnable()
        {
            if (ConstraintRectTransform != null)
            {
                // The tracker is cleared first so entries from an earlier enable don't pile up.
                _rectTracker.Clear();
                _rectTracker.Add(this, (RectTransform)transform, _lockTransformConfiguration);
                UpdateRectTransform();
            }
            else
            {
                // No constraint: the rect fills its parent with zero offset, and nothing is
                // tracked.
                RectTransform.sizeDelta          = Vector2.zero;
                RectTransform.anchorMin          = Vector2.zero;
                RectTransform.anchorMax          = Vector2.one;
                RectTransform.anchoredPosition3D = Vector3.zero;
            }
        }

        protected override void OnDisable()
        {
            // The tracker is released only if a constraint still exists at disable time.
            if (ConstraintRectTransform != null)
            {
                _rectTracker.Clear();
            }
        }
        
        protected override void OnRectTransformDimensionsChange()
        {
            UpdateRectTransform();
        }
        
        public void OnTransformChanged()
        {
            UpdateRectTransform();
        }
        
        /// <summary>
        /// Reused corner buffers. Unity's GetWorldCorners order puts bottom-left at index 0 and
        /// top-right at index 2.
        /// </summary>
        private Vector3[] _parentWorldCorners = new Vector3[4];
        private Vector3[] _constraintWorldCorners = new Vector3[4];

        private void UpdateRectTransform()
        {
            if (ConstraintRectTransform == null)
            {
                return;
            }

            UpdataTransformData();


            Vector3 parentMin = _parentWorldCorners[0];
            Vector3 parentMax = _parentWorldCorners[2];
            Vector3 constraintMin = _constraintWorldCorners[0];
            Vector3 constraintMax = _constraintWorldCorners[2];

            Vector2 adjustment = Vector2.zero;

            // Only one side is corrected per axis, and the min side is checked first. For example,
            // parent x 0..100 inside constraint 10..200 gives +10, while parent x 50..250 gives
            // -50. A parent wider than the constraint is aligned on its min side only.
            if (parentMin.x < constraintMin.x)
            {
                adjustment += (constraintMin.x - parentMin.x) * Vector2.right;
            }
            else if (parentMax.x > constraintMax.x)
            {
                adjustment -= (parentMax.x - constraintMax.x) * Vector2.right;
            }

            // The vertical axis follows the same rule, with bottom checked before top.
            if (parentMin.y < constraintMin.y)
            {
                adjustment += (constraintMin.y - parentMin.y) * Vector2.up;
            }
            else if (parentMax.y > constraintMax.y)
            {
                adjustment -= (parentMax.y - constraintMax.y) * Vector2.up;
            }

            // The rect is put back into a stretch-over-parent state before the offset is applied,
            // so the offset is the only displacement.
            RectTransform.sizeDelta          = Vector2.zero;
            RectTransform.anchorMin          = Vector2.zero;
            RectTransform.anchorMax          = Vector2.one;
            // The adjustment is in world units and is converted to the parent's local space before
            // being written as the anchored position.
            RectTransform.anchoredPosition3D = (Vector2)ParentRectTransform.InverseTransformVector(adjustment);
            
            // Requests a layout rebuild so layouts depending on this rect pick up the shift.
            LayoutUtilities.SafeRequestRebuildLayout(RectTransform);
        }

        private void UpdataTransformData()
        {
            ParentRectTransform.GetWorldCorners(_parentWorldCorners);
            ConstraintRectTransform.GetWorldCorners(_constraintWorldCorners);
        }
    }
}
