/*
 * Places popups through a ChainLayoutContext and lists of strategy assets. AddPopup registers the
 * prev/popup pair immediately, then a coroutine waits for the popup's rect to settle, runs the
 * first strategy that accepts (falling back to _fallback) and fades the popup in. RemovePopup
 * unregisters the popup, which also drops every chain entry pushed after it, and fades it out. One
 * routine is kept per popup, and starting a new one stops the old one.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using Values;
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups.Layout
{
    internal class PopupsLayoutChain : PopupsLayoutBase
    {
        [SerializeField]
        private RectTransformValueRef _constraint;

        [SerializeField]
        private List<LayoutStrategyBase> _strategies;
        [SerializeField]
        private List<LayoutStrategyBase> _fallback;
        /// <summary>
        /// Frames always waited before the popup's rect is first read.
        /// </summary>
        [SerializeField]
        private int _minLayoutWait = 2;
        /// <summary>
        /// Upper bound on the extra frames spent waiting for the rect to stop changing.
        /// </summary>
        [SerializeField]
        private int _maxLayoutIteration = 5;

        private ChainLayoutContext _layoutContext;
        private Dictionary<IPopupLayoutElement, WaitForRentetorCoroutine> _popupRoutines;

        private ChainLayoutContext LayoutContext
            => _layoutContext ??= new ChainLayoutContext(_constraint);

        private Dictionary<IPopupLayoutElement, WaitForRentetorCoroutine> PopupRoutines
            => _popupRoutines ??= new Dictionary<IPopupLayoutElement, WaitForRentetorCoroutine>();

        public override IEnumerator AddPopup(RectTransform prev, IPopupLayoutElement popup)
        {
            StopRoutine(popup);

            LayoutContext.Push(prev, popup);

            // The returned value is the handle of a coroutine already started here, not an
            // iterator for the caller to run.
            return PopupRoutines[popup] = CoroutineHelper.StartCoroutine(AddPopupRoutine(prev, popup));
        }

        public override IEnumerator RemovePopup(IPopupLayoutElement popup)
        {
            StopRoutine(popup);

            LayoutContext.Pop(popup);

            return PopupRoutines[popup] = CoroutineHelper.StartCoroutine(popup.Fade(false));
        }

        private IEnumerator AddPopupRoutine(RectTransform prev, IPopupLayoutElement popup)
        {
            for (int i = 0; i < _minLayoutWait; i++)
            {
                yield return null;
            }

            Rect popupRect = popup.GetRect();

            // Reads the rect once per frame until two reads in a row match; with the defaults,
            // layout runs 3 to 7 frames after AddPopup, and it still runs if the rect never
            // settles.
            for (int i = 0; i < _maxLayoutIteration; i++)
            {
                yield return null;

                Rect newRect = popup.GetRect();

                if (popupRect == newRect)
                {
                    Debug.Log(
                        $"[ComputeLayout] Layout compute in {i + 1} iteration",
                        this
                    );
                    break;
                }

                popupRect = newRect;
            }

            ComputeLayout(prev, popup);
            
            yield return popup.Fade(true);
        }

        private void StopRoutine(IPopupLayoutElement popup)
        {
            Dictionary<IPopupLayoutElement, WaitForRentetorCoroutine> popupRoutines = PopupRoutines;

            if (!popupRoutines.TryGetValue(popup, out WaitForRentetorCoroutine coroutine))
                return;
            
            coroutine.SafeStopIfRunning();
            popupRoutines.Remove(popup);
        }

        /// <summary>
        /// Queries each list in order and applies the first strategy that accepts, which also
        /// records it on the newest chain entry; if neither list accepts, nothing moves and the
        /// popup still fades in where it is.
        /// </summary>
        private void ComputeLayout(RectTransform prev, IPopupLayoutElement popup)
        {
            var context = LayoutContext;
            
            foreach (LayoutStrategyBase strategy in _strategies)
            {
                if (strategy.TryGetValidStrategy(context))
                {
                    context.ApplyStrategy();
                    return;
                }
            }
            
            Debug.LogWarning(
                $"[ComputeLayout] Cannot compute layout for {popup} in connection with {prev}, Try to use the Fallback.",
                prev
            );

            foreach (LayoutStrategyBase strategy in _fallback)
            {
                if (strategy.TryGetValidStrategy(context))
                {
                    context.ApplyStrategy();
                    return;
                }
            }

            Debug.LogError(
                $"[ComputeLayout] Cannot compute layout for {popup} in connection with {prev}",
                prev
            );
        }
    }
}
