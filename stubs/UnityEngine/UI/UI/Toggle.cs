// Stand-in for UnityEngine.UI.Toggle and ToggleGroup (Unity's uGUI package): an on/off Selectable,
// optionally one of a group in which at most one is on.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition
        {
            None,
            Fade
        }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private bool m_IsOn;

        protected Toggle()
        {
        }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                SetToggleGroup(value, true);
                PlayEffect(true);
            }
        }

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            Set(value, false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group, false);
            PlayEffect(true);
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null, false);
            base.OnDisable();
        }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
            }

            if (setMemberValue)
            {
                m_Group = newGroup;
            }

            if (newGroup != null && IsActive())
            {
                newGroup.RegisterToggle(this);
                if (m_IsOn)
                {
                    newGroup.NotifyToggleOn(this);
                }
            }
        }

        // A group that does not allow all off keeps its last toggle on.
        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
            {
                return;
            }

            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    bool refused = !m_IsOn;
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                    // Here a refused switch-off returns before the effect and the callback. Unity
                    // still plays the effect and invokes onValueChanged with true in that case.
                    if (refused)
                    {
                        return;
                    }
                }
            }

            PlayEffect(toggleTransition == ToggleTransition.None);
            if (sendCallback)
            {
                onValueChanged.Invoke(m_IsOn);
            }
        }

        private void PlayEffect(bool instant)
        {
            if (graphic == null)
            {
                return;
            }

            graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, instant ? 0f : 0.1f, true);
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }

            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                InternalToggle();
            }
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            InternalToggle();
        }
    }

    [DisallowMultipleComponent]
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;

        private readonly List<Toggle> _toggles = new List<Toggle>();

        protected ToggleGroup()
        {
        }

        public bool allowSwitchOff
        {
            get => m_AllowSwitchOff;
            set => m_AllowSwitchOff = value;
        }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            // This stub accepts a toggle that is not registered. Unity's NotifyToggleOn throws
            // ArgumentException for a toggle outside the group.
            foreach (var other in _toggles.ToArray())
            {
                if (other == toggle)
                {
                    continue;
                }

                if (sendCallback)
                {
                    other.isOn = false;
                }
                else
                {
                    other.SetIsOnWithoutNotify(false);
                }
            }
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!_toggles.Contains(toggle))
            {
                _toggles.Add(toggle);
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            _toggles.Remove(toggle);
        }

        public bool AnyTogglesOn()
        {
            return _toggles.Any(t => t.isOn);
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            return _toggles.Where(t => t.isOn);
        }

        public Toggle GetFirstActiveToggle()
        {
            return ActiveToggles().FirstOrDefault();
        }

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool oldAllow = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            foreach (var toggle in _toggles.ToArray())
            {
                if (sendCallback)
                {
                    toggle.isOn = false;
                }
                else
                {
                    toggle.SetIsOnWithoutNotify(false);
                }
            }

            m_AllowSwitchOff = oldAllow;
        }

        // With switching off not allowed, the first toggle is turned on when none is.
        protected override void Start()
        {
            if (!m_AllowSwitchOff && !AnyTogglesOn() && _toggles.Count > 0)
            {
                _toggles[0].isOn = true;
            }
        }
    }
}
