// Stand-in for UnityEngine.UI.Dropdown (Unity's uGUI package): only the members the project calls. A
// list of options with the chosen one's text and image shown in the caption; no popup list is built.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public OptionData(Sprite image)
            {
                m_Image = image;
            }

            public OptionData(string text, Sprite image)
            {
                m_Text = text;
                m_Image = image;
            }

            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] private List<OptionData> m_Options = new List<OptionData>();

            public List<OptionData> options { get => m_Options; set => m_Options = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private RectTransform m_Template;
        [SerializeField] private Text m_CaptionText;
        [SerializeField] private Image m_CaptionImage;
        [SerializeField] private Text m_ItemText;
        [SerializeField] private Image m_ItemImage;
        [SerializeField] private int m_Value;
        [SerializeField] private OptionDataList m_Options = new OptionDataList();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        [SerializeField] private float m_AlphaFadeSpeed = 0.15f;

        private bool _expanded;

        protected Dropdown()
        {
        }

        public RectTransform template { get => m_Template; set => m_Template = value; }
        public Text itemText { get => m_ItemText; set => m_ItemText = value; }
        public Image itemImage { get => m_ItemImage; set => m_ItemImage = value; }
        public float alphaFadeSpeed { get => m_AlphaFadeSpeed; set => m_AlphaFadeSpeed = value; }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public Text captionText
        {
            get => m_CaptionText;
            set
            {
                m_CaptionText = value;
                RefreshShownValue();
            }
        }

        public Image captionImage
        {
            get => m_CaptionImage;
            set
            {
                m_CaptionImage = value;
                RefreshShownValue();
            }
        }

        public List<OptionData> options
        {
            get => m_Options.options;
            set
            {
                m_Options.options = value;
                RefreshShownValue();
            }
        }

        public int value
        {
            get => m_Value;
            set => Set(value);
        }

        public bool IsExpanded => _expanded;

        public void SetValueWithoutNotify(int input)
        {
            Set(input, false);
        }

        // Clamped to the options; shown, then reported.
        private void Set(int input, bool sendCallback = true)
        {
            // Unity's Dropdown compares the raw input with the current value and, in play mode,
            // ignores any change while there are no options. This stub compares the clamped value
            // instead. With 3 options, value 2 and input 7, Unity clamps to 2 and still invokes
            // onValueChanged, while here nothing happens.
            int newValue = Mathf.Clamp(input, 0, options.Count - 1);
            if (options.Count == 0)
            {
                newValue = 0;
            }

            if (newValue == m_Value)
            {
                return;
            }

            m_Value = newValue;
            RefreshShownValue();
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            // A value outside the options shows an empty caption here, whereas Unity's Dropdown
            // clamps it to the nearest option.
            OptionData data = m_Value >= 0 && m_Value < options.Count ? options[m_Value] : null;
            if (m_CaptionText != null)
            {
                m_CaptionText.text = data != null && data.text != null ? data.text : string.Empty;
            }

            if (m_CaptionImage != null)
            {
                m_CaptionImage.sprite = data?.image;
                m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            this.options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (var text in options)
            {
                this.options.Add(new OptionData(text));
            }

            RefreshShownValue();
        }

        public void AddOptions(List<Sprite> options)
        {
            foreach (var image in options)
            {
                this.options.Add(new OptionData(image));
            }

            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void Show()
        {
            // Only the flag is set here, whereas Unity's Dropdown builds the item list from the
            // template, adds a blocker and fades the list in.
            if (IsActive() && IsInteractable())
            {
                _expanded = true;
            }
        }

        public void Hide()
        {
            _expanded = false;
        }

        /// <summary>
        /// Unity's Dropdown also deactivates the template in Awake; this stub leaves the template
        /// as it is.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        protected override void OnDisable()
        {
            Hide();
            base.OnDisable();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Show();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Show();
        }

        public virtual void OnCancel(BaseEventData eventData)
        {
            Hide();
        }
    }
}
