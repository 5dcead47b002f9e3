/*
 * Turns submit presses into select and deselect events on _target. Pressing submit selects the
 * target and starts a long-press timer. A submit handled before that timer ends starts a timer
 * that deselects after _selectTime seconds. Releasing after a long press, or while no select timer
 * is pending, deselects at once. Disabling stops both timers and deselects.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.EventSystems;
using NaughtyAttributes;

namespace Rentetor.Tools.Navigation {
    public class SelectOnSubmit : MonoBehaviour, ISubmitDownHandler, ISubmitHandler, ISubmitUpHandler {
        [SerializeField]
        private GameObject _target;

        [SerializeField]
        private float _longPressTime = 1f;

        [SerializeField]
        private float _selectTime = 3f;

        /// <summary>
        /// One instance is reused and reset before each dispatch, so a used flag never carries over
        /// to the next one.
        /// </summary>
        private BaseEventData _baseEventData;

        private Coroutine _pressCoroutine;
        private Coroutine _selectCoroutine;

        private bool _isSelected;
        private bool _isLongPress;

        private BaseEventData BaseEventData
            => _baseEventData ??= new BaseEventData(EventSystem.current);

        private void OnDisable() {
            InteruptRoutines();
        }

        #region Events
        public void OnSubmitDown(BaseEventData eventData) {
            if(eventData.used) {
                return;
            }

            // Interrupting first deselects any earlier selection and stops its timers, so each
            // press starts clean and the setter below sends exactly one select.
            InteruptRoutines();
            IsSelected = true;

            _pressCoroutine = StartCoroutine(PressRoutine());
        }

        public void OnSubmit(BaseEventData eventData) {
            // After a long press, submit starts no select timer, leaving the release to deselect.
            if(eventData.used || _isLongPress) {
                return;
            }

            _selectCoroutine = StartCoroutine(SelectRoutine());
        }

        public void OnSubmitUp(BaseEventData eventData) {
            if(eventData.used) {
                return;
            }
            if(_pressCoroutine != null) {
                StopCoroutine(_pressCoroutine);
                _pressCoroutine = null;
            }

            // If OnSubmit has already started the select routine and no long press happened, the
            // release leaves deselection to that routine's timer.
            if(_isLongPress || _selectCoroutine == null) {
                IsSelected = false;
            }

            _isLongPress = false;
        }

        private bool IsSelected {
            get => _isSelected;
            set {
                // Select and deselect are sent only when the state actually changes, so repeated
                // assignments send nothing.
                if(IsSelected == value) {
                    return;
                }
                _isSelected = value;
                UpdateSelect(value);
            }
        }
        #endregion

        #region Routine
        private IEnumerator PressRoutine() {
            _isLongPress = false;
            // Counts down by frame time. A _longPressTime of zero or less sets the flag at once
            // inside StartCoroutine, before OnSubmitDown returns.
            for(var time = _longPressTime; time > 0f; time -= Time.deltaTime) {
                yield return null;
            }
            _isLongPress = true;
            _pressCoroutine = null;
        }

        private IEnumerator SelectRoutine() {
            IsSelected = true;
            for(var time = _selectTime; time > 0f; time -= Time.deltaTime) {
                yield return null;
            }
            IsSelected = false;
            _selectCoroutine = null;
        }


        private void InteruptRoutines() {
            if(_selectCoroutine != null) {
                StopCoroutine(_selectCoroutine);
            }
            _selectCoroutine = null;
            if(_pressCoroutine != null) {
                StopCoroutine(_pressCoroutine);
            }
            _pressCoroutine = null;

            IsSelected = false;
            _isLongPress = false;
        }
        #endregion

        private bool UpdateSelect(bool isSelected) {
            if(isSelected) {
                return ExecuteEvent<ISelectHandler>(ExecuteEvents.selectHandler);
            }
            return ExecuteEvent<IDeselectHandler>(ExecuteEvents.deselectHandler);
        }

        private bool ExecuteEvent<T>(ExecuteEvents.EventFunction<T> functor) where T : IEventSystemHandler {
            var data = BaseEventData;
            data.Reset();

            return ExecuteEvents.Execute(_target, data, functor);
        }
    }
}
