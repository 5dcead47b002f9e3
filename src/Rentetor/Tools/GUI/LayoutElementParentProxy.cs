/*
 * Acts as a layout group on its own RectTransform that watches that transform's layout properties
 * and asks for a layout rebuild of a separate receiver when they change. During the layout pass,
 * SetLayoutHorizontal and SetLayoutVertical each read the current properties for their axis and
 * compare them with the cached copy for that axis. Only when they differ is the new value stored
 * and the receiver rebuilt. Enabling the component, or a change in its rect size, requests
 * rebuilds of both its own transform and the receiver.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rentetor.Tools.GUI
{
    /// <summary>
    /// Trick the layout of his parent by returning new layout value from its parent
    /// </summary>
    [ExecuteAlways()]
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElementParentProxy : UIBehaviour, ILayoutGroup
    {
        [SerializeField]
        private RectTransform _receiver;

        private SLayoutElementAxis _width;
        private SLayoutElementAxis _height;

        #region MonoBehaviour
        protected override void OnEnable()
        {
            base.OnEnable();

            SetDirty();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();

            SetDirty();
        }
        #endregion
        #region Interface
        public void SetLayoutHorizontal()
        {
            TryNeedRebuild(LayoutFunctors.width, ref _width);
        }

        public void SetLayoutVertical()
        {
            TryNeedRebuild(LayoutFunctors.height, ref _height);
        }
        #endregion
        #region Private
        private void TryNeedRebuild(SFunctors functor, ref SLayoutElementAxis axis)
        {
            if ((transform is not RectTransform tf))
            {
                return;
            }

            var newAxis = LayoutFunctors.GetLayoutProperties(tf, functor, 0);

            // Comparing with the cached axis stops an unchanged layout from rebuilding the
            // receiver on every layout pass.
            if (newAxis.Equals(axis))
            {
                return;
            }

            axis = newAxis;

            LayoutUtilities.SafeRequestRebuildLayout(_receiver);
        }

        private void SetDirty()
        {
            LayoutUtilities.SafeRequestRebuildLayout(transform);
            LayoutUtilities.SafeRequestRebuildLayout(_receiver);

        }
        #endregion
    }
}
