/*
 * A cell of a shared-size group. It finds its LayoutCellGroupComponent through a
 * LayoutCellGroupValueRef and reports the group's answers as its own sizes, so the cells of one
 * group line up. The group measures the cell's _rect, which may be a different transform from the
 * one holding the cell. With no group registered every size is -1, which parent layouts treat as
 * no value.
 */
using UnityEngine;
using UnityEngine.UI;
using Values;

namespace Rentetor.Tools.GUI
{
    [ExecuteAlways, RequireComponent(typeof(RectTransform))]
    public class LayoutElementGridCell : ARegisterBehaviour, ILayoutElement, ILayoutIgnorer
    {
        /////////////////////////////////////// PROPERTIES //////////////////////////////////
        System.Action OnReferenceChangeCallback => _onReferenceChangeCallback ??= OnReferenceChange;
        /////////////////////////////////////// FIELDS /////////////////////////////////////
        [SerializeField]
        RectTransform _rect;
        [SerializeField]
        LayoutCellGroupValueRef _groupValueRef;
        [SerializeField]
        int _layoutPriority;
        /// <summary>
        /// Reference and group currently listened to, kept up to date by ListenValueRef through
        /// ref.
        /// </summary>
        LayoutCellGroupReference _registerReference;
        LayoutCellGroupComponent _registerGroup;
        System.Action _onReferenceChangeCallback;

        /////////////////////////////////////// METHODS ////////////////////////////////////
        public RectTransform Rect => _rect;
        /// <summary>
        /// Rebuilds the measured rect, not this object's own transform.
        /// </summary>
        public int LayoutPriority { get => _layoutPriority; set { _layoutPriority = value; SetDirty(); } }
        /// <summary>
        /// Starts or stops listening to the group value; OnReferenceChange runs it again with the
        /// current enabled state.
        /// </summary>
        protected override void Register(bool toggle) => _groupValueRef.ListenValueRef(this, OnReferenceChangeCallback, ref _registerGroup, ref _registerReference, toggle, this);
        /// <summary>
        /// Always laid out, even with no group, in which case its sizes are -1.
        /// </summary>
        public bool ignoreLayout => false;
        public float minWidth => Request(LayoutFunctors.width.min, LayoutCellGroupComponent.ELayoutOrientation.Horizontal);
        public float preferredWidth => Request(LayoutFunctors.width.prefered, LayoutCellGroupComponent.ELayoutOrientation.Horizontal);
        public float flexibleWidth => Request(LayoutFunctors.width.flexible, LayoutCellGroupComponent.ELayoutOrientation.Horizontal);
        public float minHeight => Request(LayoutFunctors.height.min, LayoutCellGroupComponent.ELayoutOrientation.Vertical);
        public float preferredHeight => Request(LayoutFunctors.height.prefered, LayoutCellGroupComponent.ELayoutOrientation.Vertical);
        public float flexibleHeight => Request(LayoutFunctors.height.flexible, LayoutCellGroupComponent.ELayoutOrientation.Vertical);
        public int layoutPriority { get => LayoutPriority; set => LayoutPriority = value; }
        public void CalculateLayoutInputHorizontal() { }
        public void CalculateLayoutInputVertical() { }
        public void SetLayoutHorizontal() { }
        public void SetLayoutVertical() { }
        private void SetDirty()
        {
            Rect.SafeRequestRebuildLayout();
        }
        private void OnReferenceChange()
        {
            Register(isActiveAndEnabled);
        }
        /// <summary>
        /// Delegates to the registered group and falls back to -1 when none is registered.
        /// </summary>
        private float Request(System.Func<ILayoutElement, float> property, LayoutCellGroupComponent.ELayoutOrientation orientation) => _registerGroup.Safe()?.Request(this, property, orientation) ?? -1f;
        bool ValidateTarget(RectTransform target) => target.IsNotNull();
        bool IsTargetDirectChild(RectTransform target) => target.IsNull() || transform == target.parent;
    }
}
