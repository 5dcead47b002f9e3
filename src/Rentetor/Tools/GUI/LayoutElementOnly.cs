/*
 * Sets fixed layout sizes the way Unity's LayoutElement does, but stores each value as an
 * SOverrideFloat. Each setter marks the layout for rebuild only when TrySetValue reports a change.
 * Enabling, disabling, reparenting and animation also mark the layout. It implements only
 * ILayoutElement, so layout groups never ignore it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rentetor.Tools.GUI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElementOnly : UIBehaviour, ILayoutElement
    {
        [SerializeField]
        SOverrideFloat _minWidth = new SOverrideFloat(-1f);
        [SerializeField]
        SOverrideFloat _minHeight = new SOverrideFloat(-1f);
        [SerializeField]
        SOverrideFloat _preferredWidth = new SOverrideFloat(-1f);
        [SerializeField]
        SOverrideFloat _preferredHeight = new SOverrideFloat(-1f);
        [SerializeField]
        SOverrideFloat _flexibleWidth = new SOverrideFloat(-1f);
        [SerializeField]
        SOverrideFloat _flexibleHeight = new SOverrideFloat(-1f);
        /// <summary>
        /// The default priority is 1.
        /// </summary>
        [SerializeField]
        int _layoutPriority = 1;

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }

        public virtual float minWidth
        {
            get { return _minWidth; }
            // An unchanged value skips the rebuild; the other setters work the same way.
            set { if (_minWidth.TrySetValue(value)) SetDirty(); }
        }
        public virtual float minHeight
        {
            get { return _minHeight; }
            set { if (_minHeight.TrySetValue(value)) SetDirty(); }
        }

        public virtual float preferredWidth
        {
            get { return _preferredWidth; }
            set { if (_preferredWidth.TrySetValue(value)) SetDirty(); }
        }
        public virtual float preferredHeight
        {
            get { return _preferredHeight; }
            set { if (_preferredHeight.TrySetValue(value)) SetDirty(); }
        }

        public virtual float flexibleWidth
        {
            get { return _flexibleWidth; }
            set { if (_flexibleWidth.TrySetValue(value)) SetDirty(); }
        }
        public virtual float flexibleHeight
        {
            get { return _flexibleHeight; }
            set { if (_flexibleHeight.TrySetValue(value)) SetDirty(); }
        }
        public virtual int layoutPriority
        {
            get { return _layoutPriority; }
            set { if (_layoutPriority != value) { _layoutPriority = value; SetDirty(); } }
        }

        protected LayoutElementOnly() { }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnTransformParentChanged()
        {
            SetDirty();
        }

        protected override void OnDisable()
        {
            SetDirty();
            base.OnDisable();
        }

        /// <summary>
        /// Animated values bypass the setters, so the layout is marked here.
        /// </summary>
        protected override void OnDidApplyAnimationProperties()
        {
            SetDirty();
        }

        /// <summary>
        /// Runs before the parent changes, so the old parent's layout is marked;
        /// OnTransformParentChanged marks the new one.
        /// </summary>
        protected override void OnBeforeTransformParentChanged()
        {
            SetDirty();
        }

        protected void SetDirty()
        {
            // Inactive components are skipped.
            if (!IsActive())
                return;

            // LayoutRebuilder walks up to the layout root of this transform and queues it for
            // rebuild.
            LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        }
    }
}
