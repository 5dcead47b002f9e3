/*
 * Moves a selector rectangle onto the navigation context's current selection and sets
 * _hasSelection and _hideFrame to match. Context events pass through ProcessSelection into
 * ProcessSelect. A live selection cancels any pending delay and places the selector at once.
 * Losing the selection starts a timed fallback to the _noSelection rect, so a brief gap between
 * two selections does not make the selector jump. OnUpdate re-places the selector while
 * _followTarget's transform keeps changing, unless a RectMaster is driving it.
 */
using System.Collections;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.GUI;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.UI;
using Values;

namespace Rentetor.Tools.Navigation
{
    /// <summary>
    /// A <see cref="MonoBehaviour"/> component that visually represents the navigation's current selection.
    /// </summary>
    public class NavigationSelectionView : ANavigationStateControllerView, INavigableSelect, INavigableUpdate, INavigableSuspend, INavigableResume
    {
        // Serialized Fields

        [SerializeField, Tooltip("The value used for its RectTransform when there is no selection." +
                                 "It will only be applied if the delay is completed without interruption."),
         SpaceArea(order = 1)]
        private RectTransformValueRef _noSelection;

        /// <summary>
        /// ProcessSelect compares this value to Mathf.Epsilon: a delay at or below it runs
        /// ProcessNoSelection immediately, and any larger value starts NoSelectionDelayRoutine.
        /// </summary>
        [SerializeField, Tooltip("A 0 delay will still take a frame to be applied.")]
        private FloatValueRef _noSelectionDelay = 1f;

        [SerializeField, Tooltip("The RectSlave used for the SelectorView. Defines the SelectorView position and size."),
         SpaceArea(order = 1)]
        private ARectSlave _selectorSlave;

        [SerializeField, Tooltip("A BoolTarget representing if a selection is being made."), SpaceArea(order = 1)]
        private BoolTarget _hasSelection;

        [SerializeField, Tooltip("If the NavigableSelectionView's frame should be hidden at all time."),
         SpaceArea(order = 1)]
        private BoolTarget _hideFrame;

        // Fields

        private INavigable _selected;
        /// <summary>
        /// Set by SetSelectorRect(GameObject) and cleared by TrySetMaster. While it is null,
        /// OnUpdate does nothing, so a master-driven selector is not also re-placed every frame.
        /// </summary>
        private Transform _followTarget;

        /// <summary>
        /// The pending no-selection wait. It is stopped whenever a selection arrives or the
        /// selection is lost again, so only the most recent loss can apply the fallback rect.
        /// </summary>
        private WaitForRentetorCoroutine _delayRoutine;

        // Methods

        protected override void OnDestroy()
        {
            // Stops the pending wait so that ProcessNoSelection cannot run after this component is
            // destroyed.
            CoroutineHelper.SafeStopIfRunning(_delayRoutine, true);
            _delayRoutine = null;
        }

        protected override void OnContextChange(NavigationContext context)
        {
            base.OnContextChange(context);
            // Re-evaluates at once so that the selector reflects the selection of the new context.
            ProcessSelection(context);
        }

        public void OnSelect(NavigationContext context) => ProcessSelection(context);

        /// <summary>
        /// Suspension is handled as a loss of selection, so the usual no-selection delay follows.
        /// </summary>
        public void OnSuspend(NavigationContext context) => ProcessSelect(null);

        public void OnResume(NavigationContext context) => ProcessSelection(context);

        public void OnUpdate(NavigationContext context)
        {
            // Transform.hasChanged is reset after it is read, so the next movement of the target
            // triggers another update. An unchanged transform costs nothing per frame.
            if (_followTarget.IsNull() || !_followTarget.hasChanged) { return; }
            _followTarget.hasChanged = false;
            ProcessSelection(context);
        }

        private void ProcessSelection(NavigationContext context)
        {
            // The property pattern also matches a null context, so both null and inactive contexts
            // count as having no selection.
            if (context is not { IsActive: true }) { ProcessSelect(null); return; }
            ProcessSelect(context?.Selected);
        }

        private void ProcessSelect(INavigable selected)
        {
            // SafeIsActive is false for null, destroyed or inactive navigables, so any of these
            // take the no-selection branch.
            bool hasSelection = selected.SafeIsActive();
            _hasSelection.SafeSetValue(hasSelection);

            if (hasSelection)
            {
                _selected = selected;
                CoroutineHelper.SafeStopIfRunning(_delayRoutine, true);
                _delayRoutine = null;
                SetSelectorRect(selected);
            }
            else
            {
                // If nothing was selected before, it returns here, so repeated empty events do not
                // restart the delay. For example, OnSuspend followed by OnContextChange with an
                // inactive context only starts the timer once.
                if (_selected == null) { return; }
                _selected = null;
                CoroutineHelper.SafeStopIfRunning(_delayRoutine, true);
                // Any earlier wait is stopped before a new one may begin, so two fallback routines
                // never run together.
                if (_noSelectionDelay <= Mathf.Epsilon) { ProcessNoSelection(); }
                else { _delayRoutine = CoroutineHelper.StartAndWait(NoSelectionDelayRoutine()); }
            }
        }

        private void SetSelectorRect(INavigable selected)
        {
            // The GameObject path runs first. An IRectProvider implemented by the navigable itself
            // then overrides the rect with its own world rect.
            SetSelectorRect(selected.SafeGO());
            if (selected is IRectProvider provider && provider.TryGetWorldRect(out Rect rect))
            {
                _selectorSlave.RectTransform.ApplyWorldRect(rect);
            }
        }

        private void SetSelectorRect(GameObject selected)
        {
            // Placement is tried in this order: the target's NavigableSelectionView master, then
            // that view's world rect, then a RectMaster on the target, then an IRectProvider on
            // it, and finally the transform's own world rect.
            _followTarget = selected.Safe()?.transform;
            if (selected.TryGetComponent(out NavigableSelectionView view))
            {
                _hideFrame.SafeSetValueIfChange(view.HideFrame);
                if (TrySetMaster(view.TargetMaster)) { return; }
                if (view.TryGetWorldRect(out Rect rect)) { _selectorSlave.RectTransform.ApplyWorldRect(rect); return; }
            }
            else { _hideFrame.SafeSetValueIfChange(false); }

            if (_followTarget.TryGetComponent(out RectMaster master) && TrySetMaster(master)) { return; }

            // With no master, the slave is disabled and the rect is written straight to its
            // RectTransform.
            _selectorSlave.SafeSetEnabled(false);
            if (_followTarget.TryGetComponent(out IRectProvider provider) && provider.TryGetWorldRect(out Rect providedRect))
            {
                _selectorSlave.RectTransform.ApplyWorldRect(providedRect);
            }
            else
            {
                Rect otherRect = selected.transform.GetWorldRect();
                _selectorSlave.RectTransform.ApplyWorldRect(otherRect);
            }
        }

        /// <summary>
        /// The slave is enabled only for a non-null master. For a null master it is left disabled
        /// and false is returned, so callers fall through to fixed-rect placement.
        /// </summary>
        private bool TrySetMaster(RectMaster master)
        {
            bool valid = master.IsNotNull();
            _selectorSlave.SafeSetEnabled(valid);
            if (!valid) { return false; }

            _selectorSlave.Safe()?.SetMaster(master);
            // The master now sets the rect, so OnUpdate stops following the transform.
            _followTarget = null;
            return true;
        }

        private void ProcessNoSelection()
        {
            // Uses the same placement path as a real selection. If no RectTransform is configured,
            // the selector stays where it was.
            RectTransform rectTransform = _noSelection.SafeGetOrDefault();
            if (rectTransform.IsNull()) { return; }
            SetSelectorRect(rectTransform.gameObject);
        }

        private IEnumerator NoSelectionDelayRoutine()
        {
            // The wait is measured on the ETime.Time clock. It runs to completion only if
            // ProcessSelect or OnDestroy does not stop it first.
            yield return new RentetorWaitForSeconds(ETime.Time, _noSelectionDelay);
            ProcessNoSelection();
        }
    }
}
