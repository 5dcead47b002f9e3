/*
 * Lets navigation moves step a Slider. A move along the slider's axis changes its value by the
 * step held in the inherited float value and consumes the event. Moves across the axis pass
 * through untouched.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using Rentetor.Tools.ValueTarget;
using Rentetor.Tools.Extensions;

namespace Rentetor.Tools.Navigation {
    [DisallowMultipleComponent]
    public class SliderNavigation : FloatTarget, IMoveHandler {
        [SerializeField]
        private Slider _slider;

        /// <summary>
        /// The step is read with GetValue at each move, so value updates need no handling here.
        /// </summary>
        protected override void UpdateTarget(float value) {}

        public void OnMove(AxisEventData eventData) {
            var depl = GetValue();
            if(eventData.used || !_slider) {
                return;
            }

            if(!IsMoving(eventData.moveDir, _slider.direction, out var isNegative)) {
                return;
            }
            // ToSign gives +1 for true, so a move toward the slider's minimum lowers
            // the value; for LeftToRight, Left subtracts the step.
            _slider.value -= depl * isNegative.ToSign();
            // Consuming the event and clearing its direction and vector leaves later handlers with
            // no move to act on.
            eventData.Use();
            eventData.moveDir = MoveDirection.None;
            eventData.moveVector = Vector2.zero;
        }

        /// <summary>
        /// Returns true only for moves along the slider's axis. isNegative marks a move toward the
        /// minimum end, for example Up on TopToBottom or Down on BottomToTop. Left or Right on a
        /// vertical slider returns false.
        /// </summary>
        private bool IsMoving(MoveDirection moveDir, Slider.Direction sliderDir, out bool isNegative) {
            isNegative = false;

            switch(moveDir) {
            case MoveDirection.Left:
                isNegative = sliderDir == Slider.Direction.LeftToRight;
                return !IsVertical(sliderDir);
            case MoveDirection.Right:
                isNegative = sliderDir == Slider.Direction.RightToLeft;
                return !IsVertical(sliderDir);
            case MoveDirection.Up:
                isNegative = sliderDir == Slider.Direction.TopToBottom;
                return IsVertical(sliderDir);
            case MoveDirection.Down:
                isNegative = sliderDir == Slider.Direction.BottomToTop;
                return IsVertical(sliderDir);
            case MoveDirection.None:
            default:
                return false;
            }
        }

        private bool IsVertical(Slider.Direction sliderDir)
            => !(sliderDir == Slider.Direction.LeftToRight ||
                 sliderDir == Slider.Direction.RightToLeft);
    }
}
