// Stand-in for UnityEngine.UI.Selectable, Navigation and ColorBlock (Unity's uGUI package): a control
// that can be selected and navigated to, interactable unless it or a CanvasGroup above says otherwise,
// with a colour tint per state on its target graphic.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation : IEquatable<Navigation>
    {
        [Flags]
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        [SerializeField] private Mode m_Mode;
        [SerializeField] private bool m_WrapAround;
        [SerializeField] private Selectable m_SelectOnUp;
        [SerializeField] private Selectable m_SelectOnDown;
        [SerializeField] private Selectable m_SelectOnLeft;
        [SerializeField] private Selectable m_SelectOnRight;

        public Mode mode { get => m_Mode; set => m_Mode = value; }
        public bool wrapAround { get => m_WrapAround; set => m_WrapAround = value; }
        public Selectable selectOnUp { get => m_SelectOnUp; set => m_SelectOnUp = value; }
        public Selectable selectOnDown { get => m_SelectOnDown; set => m_SelectOnDown = value; }
        public Selectable selectOnLeft { get => m_SelectOnLeft; set => m_SelectOnLeft = value; }
        public Selectable selectOnRight { get => m_SelectOnRight; set => m_SelectOnRight = value; }

        public static Navigation defaultNavigation => new Navigation { m_Mode = Mode.Automatic };

        public bool Equals(Navigation other)
        {
            return m_Mode == other.m_Mode && m_WrapAround == other.m_WrapAround
                && m_SelectOnUp == other.m_SelectOnUp && m_SelectOnDown == other.m_SelectOnDown
                && m_SelectOnLeft == other.m_SelectOnLeft && m_SelectOnRight == other.m_SelectOnRight;
        }
    }

    [Serializable]
    public struct ColorBlock : IEquatable<ColorBlock>
    {
        [SerializeField] private Color m_NormalColor;
        [SerializeField] private Color m_HighlightedColor;
        [SerializeField] private Color m_PressedColor;
        [SerializeField] private Color m_SelectedColor;
        [SerializeField] private Color m_DisabledColor;
        [SerializeField] private float m_ColorMultiplier;
        [SerializeField] private float m_FadeDuration;

        public Color normalColor { get => m_NormalColor; set => m_NormalColor = value; }
        public Color highlightedColor { get => m_HighlightedColor; set => m_HighlightedColor = value; }
        public Color pressedColor { get => m_PressedColor; set => m_PressedColor = value; }
        public Color selectedColor { get => m_SelectedColor; set => m_SelectedColor = value; }
        public Color disabledColor { get => m_DisabledColor; set => m_DisabledColor = value; }
        public float colorMultiplier { get => m_ColorMultiplier; set => m_ColorMultiplier = value; }
        public float fadeDuration { get => m_FadeDuration; set => m_FadeDuration = value; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            m_NormalColor = new Color32(255, 255, 255, 255),
            m_HighlightedColor = new Color32(245, 245, 245, 255),
            m_PressedColor = new Color32(200, 200, 200, 255),
            m_SelectedColor = new Color32(245, 245, 245, 255),
            m_DisabledColor = new Color32(200, 200, 200, 128),
            m_ColorMultiplier = 1f,
            m_FadeDuration = 0.1f
        };

        public bool Equals(ColorBlock other)
        {
            return m_NormalColor == other.m_NormalColor && m_HighlightedColor == other.m_HighlightedColor
                && m_PressedColor == other.m_PressedColor && m_SelectedColor == other.m_SelectedColor
                && m_DisabledColor == other.m_DisabledColor && m_ColorMultiplier == other.m_ColorMultiplier
                && m_FadeDuration == other.m_FadeDuration;
        }
    }

    [ExecuteAlways]
    [DisallowMultipleComponent]
    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Selected,
            Disabled
        }

        private static readonly List<Selectable> s_selectables = new List<Selectable>();

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private Transition m_Transition = Transition.ColorTint;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        private bool _groupsAllowInteraction = true;
        private bool _pointerInside;
        private bool _pointerDown;
        private bool _hasSelection;

        protected Selectable()
        {
        }

        public static Selectable[] allSelectablesArray => s_selectables.ToArray();

        public static int allSelectableCount => s_selectables.Count;

        public Navigation navigation
        {
            get => m_Navigation;
            set
            {
                m_Navigation = value;
                OnSetProperty();
            }
        }

        public Transition transition
        {
            get => m_Transition;
            set
            {
                m_Transition = value;
                OnSetProperty();
            }
        }

        public ColorBlock colors
        {
            get => m_Colors;
            set
            {
                m_Colors = value;
                OnSetProperty();
            }
        }

        public Graphic targetGraphic
        {
            get => m_TargetGraphic;
            set
            {
                m_TargetGraphic = value;
                OnSetProperty();
            }
        }

        public Image image
        {
            get => m_TargetGraphic as Image;
            set => targetGraphic = value;
        }

        // Turning it off drops it from the EventSystem's selection.
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value)
                {
                    return;
                }

                m_Interactable = value;
                EventSystem system = EventSystem.current;
                if (!m_Interactable && system != null && system.currentSelectedGameObject == gameObject)
                {
                    system.SetSelectedGameObject(null);
                }

                OnSetProperty();
            }
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable())
                {
                    return SelectionState.Disabled;
                }

                if (_pointerDown)
                {
                    return SelectionState.Pressed;
                }

                if (_hasSelection)
                {
                    return SelectionState.Selected;
                }

                return _pointerInside ? SelectionState.Highlighted : SelectionState.Normal;
            }
        }

        public virtual bool IsInteractable()
        {
            return _groupsAllowInteraction && m_Interactable;
        }

        // A CanvasGroup above that is not interactable makes this not interactable, up to a group
        // that ignores its parents.
        protected override void OnCanvasGroupChanged()
        {
            bool allow = true;
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled)
                {
                    continue;
                }

                if (!group.interactable)
                {
                    allow = false;
                    break;
                }

                if (group.ignoreParentGroups)
                {
                    break;
                }
            }

            if (allow != _groupsAllowInteraction)
            {
                _groupsAllowInteraction = allow;
                OnSetProperty();
            }
        }

        protected override void OnTransformParentChanged()
        {
            base.OnTransformParentChanged();
            OnCanvasGroupChanged();
        }

        protected override void Awake()
        {
            if (m_TargetGraphic == null)
            {
                m_TargetGraphic = GetComponent<Graphic>();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_selectables.Contains(this))
            {
                s_selectables.Add(this);
            }

            EventSystem system = EventSystem.current;
            if (system != null && system.currentSelectedGameObject == gameObject)
            {
                _hasSelection = true;
            }

            OnCanvasGroupChanged();
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            s_selectables.Remove(this);
            InstantClearState();
            base.OnDisable();
        }

        /// <summary>
        /// Only the ColorTint target is reset in this stub. Unity also clears the swapped sprite
        /// for SpriteSwap and fires the normal trigger for Animation.
        /// </summary>
        protected virtual void InstantClearState()
        {
            _pointerInside = false;
            _pointerDown = false;
            _hasSelection = false;
            if (m_Transition == Transition.ColorTint && m_TargetGraphic != null)
            {
                m_TargetGraphic.CrossFadeColor(Color.white, 0f, true, true);
            }
        }

        // ColorTint fades the target graphic to the state's colour; the other transitions need an
        // animator or sprites and do nothing here.
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            if (!gameObject.activeInHierarchy || m_Transition != Transition.ColorTint || m_TargetGraphic == null)
            {
                return;
            }

            Color tint;
            switch (state)
            {
                case SelectionState.Highlighted:
                    tint = m_Colors.highlightedColor;
                    break;
                case SelectionState.Pressed:
                    tint = m_Colors.pressedColor;
                    break;
                case SelectionState.Selected:
                    tint = m_Colors.selectedColor;
                    break;
                case SelectionState.Disabled:
                    tint = m_Colors.disabledColor;
                    break;
                default:
                    tint = m_Colors.normalColor;
                    break;
            }

            m_TargetGraphic.CrossFadeColor(tint * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
        }

        /// <summary>
        /// This stub always fades over fadeDuration. Unity applies the change instantly while the
        /// editor is not in play mode.
        /// </summary>
        private void OnSetProperty()
        {
            DoStateTransition(currentSelectionState, false);
        }

        private void EvaluateAndTransitionToSelectionState()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }

            DoStateTransition(currentSelectionState, false);
        }

        protected bool IsHighlighted()
        {
            return IsActive() && IsInteractable() && _pointerInside && !_pointerDown && !_hasSelection;
        }

        protected bool IsPressed()
        {
            return IsActive() && IsInteractable() && _pointerDown;
        }

        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            if (system == null || system.alreadySelecting)
            {
                return;
            }

            system.SetSelectedGameObject(gameObject);
        }

        // The nearest active, interactable, navigable Selectable in direction dir (world space),
        // preferring ones both close and in line.
        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            Vector3 localDir = Quaternion.Inverse(transform.rotation) * dir;
            Vector3 from = transform.TransformPoint(EdgePoint(transform as RectTransform, localDir));
            float bestScore = float.NegativeInfinity;
            Selectable best = null;
            foreach (var candidate in s_selectables)
            {
                if (candidate == null || candidate == this || !candidate.IsInteractable()
                    || candidate.navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }

                var candidateRect = candidate.transform as RectTransform;
                Vector3 center = candidateRect != null ? (Vector3)candidateRect.rect.center : Vector3.zero;
                Vector3 offset = candidate.transform.TransformPoint(center) - from;
                float along = Vector3.Dot(dir, offset);
                if (along <= 0f)
                {
                    continue;
                }

                float score = along / offset.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = candidate;
                }
            }

            return best;
        }

        private static Vector3 EdgePoint(RectTransform rect, Vector3 dir)
        {
            if (rect == null)
            {
                return Vector3.zero;
            }

            if (dir != Vector3.zero)
            {
                dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
            }

            Rect r = rect.rect;
            return new Vector3(r.center.x + dir.x * r.width * 0.5f, r.center.y + dir.y * r.height * 0.5f, 0f);
        }

        public virtual Selectable FindSelectableOnLeft()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnLeft;
            }

            return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.left) : null;
        }

        public virtual Selectable FindSelectableOnRight()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnRight;
            }

            return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.right) : null;
        }

        public virtual Selectable FindSelectableOnUp()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnUp;
            }

            return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.up) : null;
        }

        public virtual Selectable FindSelectableOnDown()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnDown;
            }

            return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.down) : null;
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            switch (eventData.moveDir)
            {
                case MoveDirection.Right:
                    Navigate(eventData, FindSelectableOnRight());
                    break;
                case MoveDirection.Up:
                    Navigate(eventData, FindSelectableOnUp());
                    break;
                case MoveDirection.Left:
                    Navigate(eventData, FindSelectableOnLeft());
                    break;
                case MoveDirection.Down:
                    Navigate(eventData, FindSelectableOnDown());
                    break;
            }
        }

        private static void Navigate(AxisEventData eventData, Selectable target)
        {
            if (target != null && target.IsActive())
            {
                eventData.selectedObject = target.gameObject;
            }
        }

        // A left press selects this (when navigable) and shows the pressed state.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            EventSystem system = EventSystem.current;
            if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && system != null)
            {
                system.SetSelectedGameObject(gameObject, eventData);
            }

            _pointerDown = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            _pointerDown = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            _pointerInside = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            _pointerInside = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            _hasSelection = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            _hasSelection = false;
            EvaluateAndTransitionToSelectionState();
        }

        /// <summary>
        /// Empties the static registry of enabled Selectables; Unity's Selectable has no such
        /// member.
        /// </summary>
        internal static void ResetAll()
        {
            s_selectables.Clear();
        }
    }
}
