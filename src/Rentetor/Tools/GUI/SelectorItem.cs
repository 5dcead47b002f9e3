/*
 * A pooled widget bound to one item and one selector. Setup moves the item's update callback from
 * the old item to the new one, fills the sprite and text, recomputes interactability and runs the
 * OnUpdated hook. Clicks and submits go to the selector's Select, while the selected and navigated
 * markers are set on the widget from outside. When the item or the can-be-selected condition
 * changes, interactability is recomputed, and a selected widget that is no longer interactable
 * clears the selection. Navigation lookups search the navigable rect, then this object, then the
 * LButton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Rentetor.Tools.Inputs;
using Rentetor.Tools.Navigation;
using Rentetor.Tools.ValueTarget;
using TMPro;
using Values;

namespace Rentetor.Tools.GUI
{
    public abstract class SelectorItem<T> : ARegisterBehaviour, IPoolable, ISelectorItem<T>, INavigable, INavigableProxy<INavigable>, INavigableSubmit, INavigableProxy<INavigableSubmit>, INavigableProxy, INavigableGroup, INavigableProxy<INavigableGroup>
    where T : ISelectable
    {
        [SerializeField] private Image _image;
        [SerializeField] private TMPro.TextMeshProUGUI _text;
        [Obsolete("Prefer the _lbutton")]
        [SerializeField] private Button _button;
        [SerializeField] private LButton _lButton;
        [SerializeField] private Image _selectedSign;
        /// <summary>
        /// Re-selecting goes through the selector, so its selection callbacks run again.
        /// </summary>
        [SerializeField] private bool _forceReselectOnItemUpdate = true; // If the element bound to this SelectorItem is updated & the element is selected, do we reselect it ?
        [SerializeField] private BoolTarget _selectedState;
        [SerializeField] private BoolTarget _navigatedState;

        /// <summary>
        /// When it is unassigned, CheckCanBeSelected reports true; when its value changes,
        /// SetCanBeSelected runs through the registered callback.
        /// </summary>
        [SerializeField] private BoolTargetGetter _canBeSelectedCondition;
        [SerializeField] private InputActionTarget _actionTrigger;

        /// <summary>
        /// When set, this object replaces the widget's own gameObject as the navigable object and
        /// as the first search root.
        /// </summary>
        [SerializeField] private GameObjectValueRef _navigableRect;
        /// <summary>
        /// When true, OnSubmit pops the navigation context until it reaches a used entry before
        /// selecting.
        /// </summary>
        [SerializeField] private BoolValueRef _popOnSubmit;

        /// <summary>
        /// Set by Setup and cleared by ResetElement; it is only used, never owned.
        /// </summary>
        protected ISelector<T> _selector;
        protected T _item;

        private bool _selected;
        private bool _navigated;

        private UnityEngine.Events.UnityAction _onClickedAction;
        private Action _onLClickedAction;
        private Action _onItemUpdatedAction; // Action triggered when the Reference<T> that we represent here is updated
        /// <summary>
        /// All four delegates are cached, so unregistering removes the same instances that were
        /// registered.
        /// </summary>
        private Action<bool> _onCanBeSelectedConditionCallback;
        private RectTransform _rectTransform;

        private UnityEngine.Events.UnityAction OnClickedAction => _onClickedAction ?? (_onClickedAction = OnClicked);
        private Action OnLClickedAction => _onLClickedAction ?? (_onLClickedAction = OnClicked);

        private Action OnItemUpdatedAction => _onItemUpdatedAction ?? (_onItemUpdatedAction = OnItemUpdated);
        private Action<bool> OnCanBeSelectedConditionCallback => _onCanBeSelectedConditionCallback ?? (_onCanBeSelectedConditionCallback = b => OnCanBeSelectedCondition(b));

        public T Item => _item;

        public RectTransform RectTransform => _rectTransform ?? (_rectTransform = GetComponent<RectTransform>());


        public bool IsSelected => _selected;
        public bool IsNavigated => _navigated;

        /// <summary>
        /// Both button types route to OnClicked, so either one selects the bound item.
        /// </summary>
        protected override void Register(bool toggle)
        {
            _button.Listen(OnClickedAction, toggle);
            _lButton.Listen(OnLClickedAction, toggle);
            _canBeSelectedCondition.SafeRegister(this, OnCanBeSelectedConditionCallback, toggle);
        }

        /// <summary>
        /// A null item is allowed: ResetElement uses it to unbind, and the display is then filled
        /// with nulls.
        /// </summary>
        public void Setup(ISelector<T> selector, T item)
        {
            // We check if it is null to avoid unity throwing at us when the object behind destroyed
            if (this.IsNull() || this.gameObject.IsNull()) // Unity throws a null ex if the object is destroyed
            {
                Debug.LogError($"Null SelectorItem!!");
                return;
            }

            // Disable callback from old item
            if (_item != null)
            {
                // The old item's callback is removed first, so an item never calls a widget it is
                // no longer bound to.
                _item.RegisterUpdateCallback(OnItemUpdatedAction, false);

                // The static Equals copes with null on either side; the navigated marker is
                // cleared only when the item actually changes.
                if (!Equals(_item, item))
                    SetIsNavigated(false);
            }

            // Setup new ref & callback for update
            _selector = selector;
            _item = item;
            SetUp();
            OnUpdated();
        }

        /// <summary>
        /// There is no equality guard, so every true call runs the OnSelected hook again.
        /// </summary>
        public void SetIsSelected(bool isSelected)
        {
            _selected = isSelected;
            _selectedSign.SafeSetEnabled(isSelected);

            _selectedState.SafeSetValue(isSelected);

            if (isSelected)
                OnSelected();
        }

        public void SetIsNavigated(bool isNavigated)
        {
            if (_navigated == isNavigated)
                return;

            _navigated = isNavigated;
            _navigatedState.SafeSetValue(isNavigated);

            // Isolated navigation is applied to the first of LButton, Button or this widget that
            // exists.
            if (_lButton != null)
                InputSystemUtilities.SetNavigateIsolate(_lButton, isNavigated);
            else if (_button != null)
                InputSystemUtilities.SetNavigateIsolate(_button, isNavigated);
            else
                InputSystemUtilities.SetNavigateIsolate(this, isNavigated);
        }

        public void SetAction(InputActionReference action)
        {
            if (_actionTrigger == null)
                return;

            _actionTrigger.enabled = true;
            _actionTrigger.SetReference(action);
        }

        public bool CanBeSelected() => CheckCanBeSelected();


        // --------------------------------------------------------
        // INAVIGABLE
        public bool IsInteractable { get; private set; } // can be interact with when it has the focus
        GameObject INavigable.gameObject => _navigableRect.SafeGetNotNullOrDefault(gameObject);
        /// <summary>
        /// Yields nothing while the widget is not interactable or is already selected, so
        /// submitting the selected item has no effect.
        /// </summary>
        public bool TryGet(out INavigableSubmit navigable)
        {
            if (!IsInteractable || IsSelected)
            {
                navigable = null;
                return false;
            }

            return this.TryGet<INavigableSubmit>(out navigable);
        }

        /// <summary>
        /// context.Use() must succeed before anything happens.
        /// </summary>
        public void OnSubmit(NavigationContext context)
        {
            if (!IsInteractable || IsSelected)
                return;

            // ReSharper disable once ConvertIfStatementToReturnStatement
            if (!context.Use())
                return;

            if (_popOnSubmit)
                context.PopUntilUsed(out _);

            _selector?.Select(_item);
        }

        /// <summary>
        /// Searches this object's components two ways, then the LButton's components.
        /// </summary>
        public bool TryGet(out INavigable navigable) =>
            this.TryGetComponent(false, false, out navigable)
        ||  this.TryGetComponent(false, true, out navigable) // this is here because it happen that the INavigable is directly the gameObject component
        ||  _lButton.TryGetComponent(false, false, out navigable);


        // --------------------------------------------------------
        // INAVIGABLE GROUP
        public bool TryGet(out INavigableGroup group)
        {
            group = null;
            if (!TryGet(out INavigable navigable)
            || navigable is not INavigableGroup selector)
                return false;
            group = selector;
            return true;
        }

        /// <summary>
        /// Returns false for a navigable whose gameObject is null; otherwise it matches the
        /// navigable rect (or this object) or the button's object.
        /// </summary>
        public bool Contains(INavigable navigable)
        {
            var go = navigable.gameObject;
            if (go.IsNull())
                return false;
            return go == _navigableRect.SafeGetNotNullOrDefault(gameObject)
                   || go == _lButton.SafeGO();
        }

        /// <summary>
        /// Collects the INavigable components under the button, and under the navigable rect when
        /// it is distinct. This widget is removed so that the group never contains itself.
        /// </summary>
        public void Fill<TNavigable>(ICollection<TNavigable> navigables) where TNavigable : INavigable
        {
            using (_lButton.PoolComponents<INavigable>(true, out var sNavigables))
            {
                var self = gameObject;
                var selfOrNavigable = _navigableRect.SafeGetNotNullOrDefault(self);

                if (self != selfOrNavigable) // if not null
                    selfOrNavigable.FillComponents<INavigable>(true, sNavigables);

                sNavigables.RemoveAll(this);
                sNavigables.FillCast(navigables);
            }
        }

        /// <summary>
        /// The search order is navigable rect, then this object, then LButton; the first match
        /// wins.
        /// </summary>
        public bool TryGet<TNavigable>(out TNavigable navigable)
        {
            // Try get in > navigableRect
            var navigableRect = _navigableRect.SafeGetOrDefault();
            if (navigableRect.IsNotNull() && navigableRect.TryGetComponent(false, out navigable))
                return true;

            // Try get in > this.gameObject
            if (this.TryGetComponent(false, false, out navigable))
                return true;

            // Try get in > lButton
            var lButton = _lButton.Safe();
            if (lButton == null)
                return false;
            return lButton.TryGetComponent(false, false, out navigable);
        }


        // --------------------------------------------------------

        protected void SetUp()
        {
            // This runs after the old callback was removed in Setup, so each bound item holds
            // exactly one callback to this widget.
            _item?.RegisterUpdateCallback(OnItemUpdatedAction, true);

            _image.SafeSetSprite(_item?.Sprite);
            _text.SafeSetText(_item?.DisplayName);
            SetCanBeSelected();
        }

        // ReSharper disable once VirtualMemberNeverOverridden.Global
        protected virtual bool CheckCanBeSelected() => _canBeSelectedCondition.SafeGetValue(true); // so we dont have ref nullity check
        
        protected void SetCanBeSelected()
        {
            // IsInteractable stores the condition's result and gates TryGet(out INavigableSubmit)
            // and OnSubmit.
            var canBeSelected = IsInteractable = CheckCanBeSelected();

            _button.SafeSetInteractable(canBeSelected);
            _lButton.SafeSetInteractable(canBeSelected);

            // A selected widget whose button became non-interactable clears the selection through
            // the selector.
            if (_selected && !IsButtonInteractable() && _selector != null)
                _selector.Select(default);
        }

        private bool IsButtonInteractable()
        {
            // Prefers the LButton, then the legacy Button, and otherwise falls back to the stored
            // IsInteractable.
            if (_lButton)
                return _lButton.IsInteractable;
            return _button ? _button.interactable : IsInteractable;
        }

        private void OnCanBeSelectedCondition(bool a) => SetCanBeSelected();


        /// <summary>
        /// Without a selector or an item the click is only logged.
        /// </summary>
        private void OnClicked()
        {
            if (_selector == null)
            {
                Debug.LogError(name + " received clicked callback but no selector is set !", gameObject);
                return;
            }

            if (_item == null)
            {
                Debug.LogError(name + " received clicked callback but no building is set !", gameObject);
                return;
            }

            _selector.Select(_item);
        }

        /// <summary>
        /// Example: a selected item that can no longer be selected clears the selection; one that
        /// still can be selected is selected again when _forceReselectOnItemUpdate is set.
        /// </summary>
        private void OnItemUpdated()
        {
            SetCanBeSelected();

            if (_selected)
            {
                if (!CheckCanBeSelected())
                    _selector.Select(default);
                else if (_forceReselectOnItemUpdate)
                    _selector.Select(_item);
            }

            OnUpdated();
        }


        protected virtual void OnUpdated()
        {
        }


        protected virtual void OnSelected()
        {
        }

        protected virtual void OnNavigated()
        {
        }


        public void Prepare()
        {
        }

        /// <summary>
        /// Unbinding through Setup clears the navigated marker when an item was bound. The selected
        /// marker is cleared explicitly, and the action trigger is turned off until SetAction runs
        /// again.
        /// </summary>
        public void ResetElement()
        {
            Setup(null, default);
            SetIsSelected(false);

            if (_actionTrigger != null)
                _actionTrigger.enabled = false;
        }
    }
}
