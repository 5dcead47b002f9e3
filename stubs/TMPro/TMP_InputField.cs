// Stand-in for TMPro.TMP_InputField (TextMeshPro): an editable text field. Selecting it activates
// editing; keys come in through ProcessEvent (Unity pops them from the IMGUI event queue, which
// the stand-ins don't have). Only the members the project calls, plus what editing needs.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, ISubmitHandler
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SelectionEvent : UnityEvent<string>
        {
        }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        public enum LineType
        {
            SingleLine,
            MultiLineSubmit,
            MultiLineNewline,
        }

        private enum EditState
        {
            Continue,
            Finish,
        }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] protected int m_CharacterLimit;
        [SerializeField] protected LineType m_LineType = LineType.SingleLine;
        [SerializeField] protected bool m_ReadOnly;
        [SerializeField] protected bool m_RestoreOriginalTextOnEscape = true;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] private SelectionEvent m_OnDeselect = new SelectionEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        private bool _allowInput;
        private bool _shouldActivateNextUpdate;
        private bool _wasCanceled;
        private string _originalText = string.Empty;
        private int _caretPosition;

        public SubmitEvent onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }

        public SubmitEvent onSubmit
        {
            get => m_OnSubmit;
            set => m_OnSubmit = value;
        }

        public SelectionEvent onSelect
        {
            get => m_OnSelect;
            set => m_OnSelect = value;
        }

        public SelectionEvent onDeselect
        {
            get => m_OnDeselect;
            set => m_OnDeselect = value;
        }

        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public OnValidateInput onValidateInput { get; set; }

        /// <summary>
        /// Setting it updates the label and raises onValueChanged when the text changes.
        /// </summary>
        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public TMP_Text textComponent
        {
            get => m_TextComponent;
            set
            {
                m_TextComponent = value;
                UpdateLabel();
            }
        }

        public Graphic placeholder
        {
            get => m_Placeholder;
            set
            {
                m_Placeholder = value;
                UpdateLabel();
            }
        }

        /// <summary>
        /// Most characters the field holds; 0 for no limit. Lowering it cuts the text.
        /// </summary>
        public int characterLimit
        {
            get => m_CharacterLimit;
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit)
                {
                    SetText(m_Text, true);
                }
            }
        }

        public LineType lineType
        {
            get => m_LineType;
            set => m_LineType = value;
        }

        public bool multiLine => m_LineType != LineType.SingleLine;

        public bool readOnly
        {
            get => m_ReadOnly;
            set => m_ReadOnly = value;
        }

        public bool restoreOriginalTextOnEscape
        {
            get => m_RestoreOriginalTextOnEscape;
            set => m_RestoreOriginalTextOnEscape = value;
        }

        public bool isFocused => _allowInput;

        public int caretPosition
        {
            get => _caretPosition;
            set => _caretPosition = Mathf.Clamp(value, 0, m_Text.Length);
        }

        public void SetTextWithoutNotify(string input)
        {
            SetText(input, false);
        }

        /// <summary>
        /// Starts editing at the next LateUpdate (selecting the field in the current event system).
        /// </summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable() || _allowInput)
            {
                return;
            }
            _shouldActivateNextUpdate = true;
        }

        /// <summary>
        /// Ends editing: restores the original text after a cancel (when set to), then raises
        /// onEndEdit. Does nothing when not editing.
        /// </summary>
        public void DeactivateInputField(bool clearSelection = false)
        {
            _shouldActivateNextUpdate = false;
            if (!_allowInput)
            {
                return;
            }
            _allowInput = false;
            if (_wasCanceled && m_RestoreOriginalTextOnEscape)
            {
                SetText(_originalText, true);
            }
            _wasCanceled = false;
            m_OnEndEdit.Invoke(m_Text);

            if (clearSelection && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        /// <summary>
        /// Handles one key event while editing: characters are inserted at the caret (within the
        /// limit and the validator), Backspace/Delete/arrows/Home/End edit and move, Return
        /// submits (or adds a line in MultiLineNewline), Escape cancels.
        /// </summary>
        public void ProcessEvent(Event e)
        {
            if (e == null || !_allowInput || (e.type != EventType.KeyDown && e.rawType != EventType.KeyDown))
            {
                return;
            }
            // Unlike TextMeshPro, whose ProcessEvent only runs the key handler and leaves
            // submitting and ending the edit to its update loop, this stub acts on Return or
            // Escape itself. It raises onSubmit unless Escape cancelled, deactivates the field and
            // marks the event used.
            if (KeyPressed(e) == EditState.Finish)
            {
                if (!_wasCanceled)
                {
                    m_OnSubmit.Invoke(m_Text);
                }
                DeactivateInputField();
            }
            e.Use();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            m_OnSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            m_OnDeselect.Invoke(m_Text);
        }

        /// <summary>
        /// Submit (from navigation) starts editing when the field isn't being edited.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            if (!isFocused)
            {
                _shouldActivateNextUpdate = true;
            }
        }

        protected virtual void LateUpdate()
        {
            if (!_shouldActivateNextUpdate)
            {
                return;
            }
            _shouldActivateNextUpdate = false;
            ActivateInputFieldInternal();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_Text ??= string.Empty;
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            _shouldActivateNextUpdate = false;
            _allowInput = false;
            base.OnDisable();
        }

        private void ActivateInputFieldInternal()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            // No touch-screen keyboard is opened and the caret always goes to the end.
            // TextMeshPro's field by default selects all the text on focus.
            _allowInput = true;
            _wasCanceled = false;
            _originalText = m_Text;
            _caretPosition = m_Text.Length;
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        private EditState KeyPressed(Event e)
        {
            // Modifier keys are ignored. Shift does not extend a selection, Ctrl+Backspace removes
            // one character rather than a word, and there are no clipboard shortcuts, no Up/Down
            // moves between lines and no selection at all. TextMeshPro's field handles all of
            // these.
            switch (e.keyCode)
            {
                case KeyCode.Backspace:
                    if (!m_ReadOnly && _caretPosition > 0)
                    {
                        int caret = _caretPosition - 1;
                        SetText(m_Text.Remove(caret, 1), true);
                        _caretPosition = caret;
                    }
                    return EditState.Continue;
                case KeyCode.Delete:
                    if (!m_ReadOnly && _caretPosition < m_Text.Length)
                    {
                        int caret = _caretPosition;
                        SetText(m_Text.Remove(caret, 1), true);
                        _caretPosition = caret;
                    }
                    return EditState.Continue;
                case KeyCode.LeftArrow:
                    caretPosition = _caretPosition - 1;
                    return EditState.Continue;
                case KeyCode.RightArrow:
                    caretPosition = _caretPosition + 1;
                    return EditState.Continue;
                case KeyCode.Home:
                    caretPosition = 0;
                    return EditState.Continue;
                case KeyCode.End:
                    caretPosition = m_Text.Length;
                    return EditState.Continue;
                case KeyCode.Return:
                case KeyCode.KeypadEnter:
                    if (m_LineType != LineType.MultiLineNewline)
                    {
                        return EditState.Finish;
                    }
                    Insert('\n');
                    return EditState.Continue;
                case KeyCode.Escape:
                    _wasCanceled = true;
                    return EditState.Finish;
            }

            char c = e.character;
            if (c == '\n' || c == '\r')
            {
                if (m_LineType != LineType.MultiLineNewline)
                {
                    return EditState.Finish;
                }
                Insert('\n');
                return EditState.Continue;
            }
            if (c != '\0' && (!char.IsControl(c) || (c == '\t' && multiLine)))
            {
                Insert(c);
            }
            return EditState.Continue;
        }

        private void Insert(char c)
        {
            // Only onValidateInput filters characters here. This stub has no content type or
            // built-in character validation, which TextMeshPro applies when no delegate is set.
            if (m_ReadOnly || (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit))
            {
                return;
            }
            int caret = Mathf.Clamp(_caretPosition, 0, m_Text.Length);
            if (onValidateInput != null)
            {
                c = onValidateInput(m_Text, caret, c);
                if (c == '\0')
                {
                    return;
                }
            }
            SetText(m_Text.Insert(caret, c.ToString()), true);
            _caretPosition = caret + 1;
        }

        private void SetText(string value, bool sendCallback)
        {
            value ??= string.Empty;
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
            {
                value = value.Substring(0, m_CharacterLimit);
            }
            if (m_Text == value)
            {
                return;
            }
            m_Text = value;
            _caretPosition = Mathf.Min(_caretPosition, m_Text.Length);
            UpdateLabel();
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>
        /// Shows the text in the text component, and the placeholder only while the text is empty.
        /// </summary>
        private void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                m_TextComponent.text = m_Text;
            }
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            }
        }
    }
}
