/*
 * Switches a CanvasGroup between two presets depending on whether its ScrollRect moved within the
 * last _scrollDelay seconds. The scroll listener only records the time of the last change. Update
 * turns that time into a Scrolling flag, and the flag's setter applies a preset only on a
 * transition.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.GUI
{
    public class CanvasGroupSwapOnScroll : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup _canvasGroup = default;

        [SerializeField]
        private ScrollRect _scrollRect = default;

        [SerializeField]
        private CanvasGroupState _onScrollOffState = default;

        [SerializeField]
        private CanvasGroupState _onScrollOnState = default;

        /// <summary>
        /// For example, with 0.2, a move at t=5.0 keeps the scrolling preset at t=5.1 and switches
        /// back at t=5.25, using scaled Time.time.
        /// </summary>
        [SerializeField]
        private float _scrollDelay;

        private UnityEngine.Events.UnityAction<Vector2> _onScrollValueChangedCallback;
        private UnityEngine.Events.UnityAction<Vector2> OnScrollValueChangedCallback
        {
            get
            {
                // Created once and reused, so enable and disable cycles add and remove the same
                // delegate instead of allocating a new one.
                return _onScrollValueChangedCallback != null ? _onScrollValueChangedCallback : (_onScrollValueChangedCallback = new UnityEngine.Events.UnityAction<Vector2>(OnScrollValueChanged));
            }
        }

        private float _valueChangedTime;
        private bool _scrolling;

        private bool Scrolling
        {
            get
            {
                return _scrolling;
            }
            set
            {
                // An unchanged value skips the preset, so a preset is applied only when scrolling
                // starts or stops.
                if (_scrolling == value) return;
                _scrolling = value;

                if (value)
                    OnScrollOn();
                else
                    OnScrollOff();
            }
        }

        private void OnEnable()
        {
            _scrollRect.onValueChanged.AddListener(OnScrollValueChangedCallback);
            // Time.time minus MinValue is huge, so after enabling the view reads as not scrolling
            // until the next scroll event.
            _valueChangedTime = float.MinValue;
        }

        private void OnDisable()
        {
            _scrollRect.onValueChanged.RemoveListener(OnScrollValueChangedCallback);
        }

        private void Update()
        {
            // A disable during scrolling leaves _scrolling true. The first Update after
            // re-enabling then applies the off preset.
            Scrolling = Time.time - _valueChangedTime < _scrollDelay;
        }

        private void OnScrollValueChanged(Vector2 value)
        {
            _valueChangedTime = Time.time;
        }

        private void OnScrollOn()
        {
            _onScrollOnState.Apply(_canvasGroup);
        }

        private void OnScrollOff()
        {
            _onScrollOffState.Apply(_canvasGroup);
        }

        [System.Serializable]
        private class CanvasGroupState
        {
            [Range(0, 1)] public float Alpha = 1;
            public bool Interactable = true;
            [Tooltip("If false : BlocksRaycast = Interactable, else BlocksRaycast = true")]
            public bool KeepBlocking = false;

            public void Apply(CanvasGroup group)
            {
                group.SafeSetAlpha(Alpha);
                group.interactable = Interactable;
                group.blocksRaycasts = KeepBlocking || Interactable;
            }
        }
    }
}
