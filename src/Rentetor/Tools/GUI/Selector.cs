/*
 * Turns a list of selectable items into pooled item widgets, keeps them in step with one shared
 * selected reference, and moves a navigation marker through them from axis or input-action values.
 * The items come either from the data source or from a private override list. SpawnSelectors
 * rebuilds the widgets from whichever is active and marks the widget whose item equals the
 * selected reference. Select writes the reference with this object's listeners removed, so only
 * changes made elsewhere reach OnExternalSelection. Navigation wraps around the widget list, skips
 * widgets that can't be navigated, and selects the target when it can be selected. Visibility
 * follows Show and the empty rule, and is passed on to the optional canvas fade.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.GUI;
using Rentetor.Tools.References;
using Rentetor.Tools.Inputs;
using Rentetor.Tools.Navigation;
using Values;

namespace Rentetor.Tools.GUI
{
    public abstract class Selector<T, I> : ListSpawner<I>, ISelector<T>, IInputValueHandler<float>, IInterfaceMessageHandler, IListController<T>, INavigableGroupSelected
        where T : class, ISelectable where I : SelectorItem<T>
    {
        [SerializeField] private CanvasFade _canvasFade;
        /// <summary>
        /// When set, OnEnable shows the selector, and with _selectFirstOnEnable it also selects the
        /// first widget that can be selected.
        /// </summary>
        [SerializeField] private bool _showOnEnable;
        [SerializeField] private bool _showDuplicate;
        /// <summary>
        /// With this false, SetVisible keeps the selector hidden while no widgets are spawned, even
        /// after Show(true).
        /// </summary>
        [SerializeField] private bool _showIfEmpty = true; // Set to false if we want the empty selector to disapear. Specially want in the SelectableUI Button case -- When using SelectableUI !! We use InputSelector.

        /// <summary>
        /// Also read in OnDataSourceChanged and OnExternalSelection, where the first selectable
        /// item is picked whenever the reference is empty while showing.
        /// </summary>
        [SerializeField] private bool _selectFirstOnEnable;
        /// <summary>
        /// When set, selecting the item that is already selected clears the selection, and
        /// OnExternalSelection only refreshes the markers.
        /// </summary>
        [SerializeField] private bool _clearOnReSelect;
        /// <summary>
        /// The i-th action goes to the i-th widget; widgets past the list's count get no action.
        /// </summary>
        [SerializeField] protected InputActionListValue _inputActions;
        [SerializeField] protected InputActionValueRef _itemNavigationAction;
        /// <summary>
        /// When false, axis and action input are ignored unless the selector is showing, visible,
        /// and its fade (when assigned) is visible.
        /// </summary>
        [SerializeField] private bool _canNavigateOnNonVisible;
        /// <summary>
        /// Read by CanNavigate: when false, navigation skips widgets whose CanBeSelected is false.
        /// </summary>
        [SerializeField] private bool _canNavigateOnNonSelectable = true; // If false, does that mean we cant select if it is not selectable, or if a neighbour is not selectable ?
        /// <summary>
        /// When set, a selection also moves the navigated marker (PerformSelection); when clear,
        /// only navigation moves it (NavigateItem).
        /// </summary>
        [SerializeField] private bool _selectSendNavigationEvent;

        [SerializeField] private bool _ignoreEditor = true;

        [SerializeField] private List<I> _selectors;
        /// <summary>
        /// Handed to the pooler only when UseSeparator is true.
        /// </summary>
        [SerializeField] private List<PoolableTransform> _separators;

        private Action _onSelectionChanged;
        private Action<InputAction> _onNavigationActionCallback;
        private Action _onDataSourceChangedAction; // If the dataSource of this selector has changed

        private bool _overrideSource;
        private List<T> _overrideSourceList; // Used by InputSelector, so we don't have to manage readonly datas

        protected abstract ListValue<T> DataSource { get; } // This is the InventoryRuntimeData item list
        protected abstract Reference<T> SelectedItem { get; }
        protected abstract Pooler<I> Pooler { get; }

        /// <summary>
        /// The delegates are created once and cached, so Listen(false) removes the same instance
        /// that Listen(true) added.
        /// </summary>
        private Action OnSelectionChanged => _onSelectionChanged ?? (_onSelectionChanged = OnExternalSelection);
        private Action<InputAction> OnNavigationActionCallback => _onNavigationActionCallback ?? (_onNavigationActionCallback = action => OnNavigationAction(action));
        private Action OnDataSourceChangedAction => _onDataSourceChangedAction ?? (_onDataSourceChangedAction = OnDataSourceChanged);


        // Wraps the runtimeData
        // Instead of accessing the Data (InventoryRuntimeData) directly, the Data is read only, we use this wrapper that contains the same elements
        private List<T> Source => _overrideSource
                // Override returning this to avoid possible null
                                      ? _overrideSourceList ?? (_overrideSourceList = new List<T>(16))
                                      : DataSource.SafeGetValue() ?? _overrideSourceList ?? (_overrideSourceList = new List<T>(16));

        /// <summary>
        /// The widgets are lazily created, so callers never see a null list.
        /// </summary>
        private List<I> Selectors => _selectors ?? (_selectors = new List<I>());
        private List<PoolableTransform> Separators => _separators ?? (_separators = new List<PoolableTransform>());

        /// <summary>
        /// IsShowing is set only by Show and is reset in OnEnable; IsVisible is the state after the
        /// empty rule and is what the fade receives.
        /// </summary>
        protected bool IsShowing { get; private set; }
        protected bool IsVisible { get; private set; }
        /// <summary>
        /// Subclasses turn on separators by overriding both this and PoolerSeparator.
        /// </summary>
        protected virtual bool UseSeparator => false;
        protected virtual Pooler<PoolableTransform> PoolerSeparator => null;

        // Lifecycle -------------------------
        private void OnEnable()
        {
            // Without this reset, Show(true) after a re-enable would hit its equality check and
            // return early, because OnDisable does not clear IsShowing.
            IsShowing = false;

            if (_showOnEnable)
            {
                Show(true);

                if (_selectFirstOnEnable)
                    SelectFirst();
            }

            Register(true);
            // This pushes IsVisible to the fade even when Show was not called, since IsVisible
            // keeps its value across a disable.
            CanvasFadeExtensions.SafeFade(_canvasFade, IsVisible);
        }

        private void OnDisable()
        {
            // The widgets stay spawned here; only listeners and the navigation action are removed.
            Register(false);
            RegisterNavigation(false);
        }

        private void OnDestroy()
        {
            Register(false);
            RegisterNavigation(false);
            // A count of zero returns every widget, and any separators, to the poolers.
            FreeOrGetCount(Selectors, 0);
        }


        /// <summary>
        /// Listens to both the selected reference and the data source; Select turns this off around
        /// its own write.
        /// </summary>
        private void Register(bool toggle)
        {
            SelectedItem.Listen(this, OnSelectionChanged, toggle);
            DataSource.Listen(this, OnDataSourceChangedAction, toggle);
        }


        /// <summary>
        /// Hiding frees every widget and unregisters navigation through SpawnSelectors(false).
        /// </summary>
        public void Show(bool toggle)
        {
            if (IsShowing == toggle)
                return;

            IsShowing = toggle;

            SpawnSelectors(toggle);
            SetVisible(toggle);
        }
        /// <summary>
        /// Copies the given list into the private list. While the override is active, data source
        /// notifications are ignored. Widgets are spawned even when not showing, while visibility
        /// still follows IsShowing.
        /// </summary>
        public void OverrideItems(List<T> source)
        {
            _overrideSource = true;
            _overrideSourceList = _overrideSourceList.Synchronize(source);

            SpawnSelectors(true);
            SetVisible(IsShowing);
        }

        /// <summary>
        /// Drops the override and rebuilds the widgets from the data source.
        /// </summary>
        public void ClearOverrideItems()
        {
            _overrideSource = false;
            _overrideSourceList?.Clear();

            SpawnSelectors(true);
            SetVisible(IsShowing);
        }

        /// <summary>
        /// Example: with _clearOnReSelect set and A already selected, Select(A) becomes
        /// Select(null), which clears the selection. Otherwise the listeners are removed so the
        /// reference write does not call OnExternalSelection back, the markers are refreshed, and
        /// only then is the reference written.
        /// </summary>
        public void Select(T item)
        {
            if (_clearOnReSelect && item != null && item.Equals(SelectedItem.SafeGetObject()))
            {
                Select(null);
                return;
            }

            Register(false);

            PerformSelection(item);
            SelectedItem.SafeSetObject(item);

            Register(true);
        }


        // --------------------------------------------------------------------------------------------
        // PUBLIC - External access
        // Can be used to access the item selector somewhere-else then just as the child of this
        public int ItemsCount => Selectors.SafeCount();
        public I GetItem(int index) => Selectors.SafeGet(index);

        /// <summary>
        /// T is a class, so == in this generic method compares references, unlike the Equals test
        /// in SetSelectedSign; the first match wins.
        /// </summary>
        public bool TryGetItem(T item, out I selector)
        {
            foreach (var sel in Selectors)
            {
                if (sel.Item == item)
                {
                    selector = sel;
                    return true;
                }
            }

            selector = null;
            return false;
        }

        // Controlled elsewhere
        public void SetClearOnReselect(bool toggle) => _clearOnReSelect = toggle;


        // --------------------------------------------------------------------------------------------
        // INPUT VALUE HANDLER
        public bool HandleInputValue(float axis)
        {
            // Returns whether a move happened; an axis of 0 counts as negative and moves back one
            // item.
            if (ItemsCount <= 0)
                return false;

            if (!_canNavigateOnNonVisible)
            {
                if (!IsVisible || !IsShowing)
                    return false;
                if (_canvasFade.IsNotNull() && !_canvasFade.Visible)
                    return false;
            }

            var positive = axis > 0;
            return TryNavigateNext(positive ? 1 : -1, out var item);
        }


        // --------------------------------------------------------------------------------------------
        // IListController
        public void SetItems(List<T> items) => OverrideItems(items);
        public void ClearItems() => ClearOverrideItems();


        // --------------------------------------------------------------------------------------------
        // NAVIGATION
        public bool TryGetSelected(NavigationContext context, ref INavigable selected)
        {
            // Returns the first widget in list order that is navigated, selected, or bound to the
            // referenced item, so an earlier navigated widget wins over a later selected one.
            if (_selectors.IsNullOrEmpty())
                return false;

            var runtimeSelectedItem = SelectedItem.SafeGetObject();
            foreach (var selector in _selectors)
            {
                if (selector.IsNavigated || selector.IsSelected || runtimeSelectedItem.SafeEquals(selector.Item))
                {
                    selected = selector;
                    return true;
                }
            }

            return false;
        }


        // --------------------------------------------------------------------------------------------
        // INTERNAL
        protected override void FillItemRoots(List<Transform> items)
        {
            foreach (var item in Selectors)
                items.Add(item.transform);
        }

        protected override void FillItemRoots(List<I> items) => items.AddRange(Selectors);

        /// <summary>
        /// The value is read only when the action has triggered; the sign alone picks the
        /// direction.
        /// </summary>
        private void OnNavigationAction(InputAction action)
        {
            if (ItemsCount <= 0)
                return;

            if (!_canNavigateOnNonVisible)
            {
                if (!IsVisible || !IsShowing)
                    return;
                if (_canvasFade.IsNotNull() && !_canvasFade.Visible)
                    return;
            }

            if (!action.SafeIsTriggerred() || !action.SafeTryReadValue(out float value))
                return;

            var positive = value > 0;
            TryNavigateNext(positive ? 1 : -1, out var item);
        }


        /// <summary>
        /// Override lists are managed by OverrideItems and ClearOverrideItems, so source changes
        /// are ignored while one is active.
        /// </summary>
        private void OnDataSourceChanged()
        {
            if (_overrideSource)
                return;

            // We check if it is null to avoid unity throwing at us when the object behind destroyed
            if (this.IsNull() || this.gameObject.IsNull()) // Unity throws a null ex if the object is destroyed
            {
                Debug.LogError($"Null Selector!!");
                return;
            }

            SpawnSelectors(true);
            SetVisible(IsShowing);

            // After a rebuild that left the reference empty, the first selectable item is picked
            // automatically.
            if (IsShowing && _selectFirstOnEnable && SelectedItem.IsNotNull() && !SelectedItem.HasValue)
                SelectFirst();
        }

        /// <summary>
        /// With _clearOnReSelect set, calling Select with the item that is already selected would
        /// clear it, so only the markers are refreshed here.
        /// </summary>
        private void OnExternalSelection()
        {
            if (_clearOnReSelect)
            {
                PerformSelection(SelectedItem.SafeGetObject());
                return;
            }

            var selectedItem = SelectedItem.SafeGetObject();
            if (IsShowing && _selectFirstOnEnable && selectedItem == null)
                SelectFirst();
            else Select(selectedItem);
        }

        /// <summary>
        /// Picks the first widget in list order that can be selected; when none can, nothing
        /// changes.
        /// </summary>
        private void SelectFirst()
        {
            foreach (var selector in Selectors)
                if (selector.CanBeSelected())
                {
                    Select(selector.Item);
                    break;
                }
        }

        /// <summary>
        /// Example: with selectedItem null, no item equals it, so every widget is cleared.
        /// Otherwise the non-matching widgets are cleared first, and the last matching one is
        /// marked after the loop.
        /// </summary>
        private void SetSelectedSign(T selectedItem)
        {
            var sSelectors = Selectors;
            I currentSelected = null;
            for (int i = 0, c = sSelectors.Count; i < c; i++)
            {
                var selector = sSelectors[i];
                if (selector.Item?.Equals(selectedItem) ?? false)
                {
                    currentSelected = selector;
                    continue;
                }

                selector.SetIsSelected(false);
            }

            currentSelected?.SetIsSelected(true);
        }

        private void SetNavigatedSign(T navigatedItem)
        {
            var sSelectors = Selectors;
            I currentNavigated = null;
            for (int i = 0, c = sSelectors.Count; i < c; i++)
            {
                var selector = sSelectors[i];
                if (selector.Item?.Equals(navigatedItem) ?? false)
                {
                    currentNavigated = selector;
                    continue;
                }

                selector.SetIsNavigated(false);
            }

            currentNavigated?.SetIsNavigated(true);
        }

        /// <summary>
        /// A hook that runs after the selected (and optionally navigated) markers are updated.
        /// </summary>
        protected virtual void OnSelected(T item)
        {
        }

        /// <summary>
        /// Example: a source of [A, null, A, B] gives 2 widgets without _showDuplicate and 4 with
        /// it.
        /// </summary>
        private void SpawnSelectors(bool toggle)
        {
            if (!toggle)
            {
                FreeOrGetCount(Selectors, 0); // Free all
                AdditionalSpawns(toggle);

                return;
            }

            // The temporary list comes from a pool and goes back to it when the using block ends.
            using (PoolableList<T>.Pool(out var showedItems))
            {
                var sSource = Source;
                var sSelectors = Selectors;

                // Without duplicates, null entries are also dropped; with duplicates, a null entry
                // is kept and never counts as selected.
                if (_showDuplicate) // Just fill with every item, duplicate or not
                    showedItems.AddRange(sSource);
                else
                {
                    showedItems.AddRangeNotNullNoDuplicate(sSource);
                }

                var itemsCount = showedItems.Count;

                // The indexing below relies on this resizing the widget list to exactly itemsCount
                // entries.
                FreeOrGetCount(sSelectors, itemsCount);
                var preSelectedItem = SelectedItem.SafeGetObject();
                for (var i = 0; i < itemsCount; i++)
                {
                    var item = showedItems[i];
                    var selector = sSelectors[i];
                    
                    selector.Setup(this, item);

                    var selected = item?.Equals(preSelectedItem) ?? false;
                    selector.SetIsSelected(selected);
                    if (_inputActions != null && i < _inputActions.Count)
                        selector.SetAction(_inputActions[i]);

                    AdditionalSetup(selector);
                }
            }

            // Runs after the rebuild so that navigation registration sees the new widget count.
            AdditionalSpawns(toggle);
        }

        private void FreeOrGetCount(List<I> selectors, int count)
        {
            var itemPooler = Pooler;
            var separatorPooler = UseSeparator ? PoolerSeparator : null;
            var separators = UseSeparator ? Separators : null;

            itemPooler.FreeOrGetCount(selectors, count, separatorPooler, separators);
        }

        protected virtual void AdditionalSetup(SelectorItem<T> selector)
        {
        }

        /// <summary>
        /// Overrides must call the base, or the navigation action is never registered.
        /// </summary>
        protected virtual void AdditionalSpawns(bool toggle)
        {
            RegisterNavigation(toggle);
        }


        /// <summary>
        /// Parent navigation handlers are notified first. The callback is then always removed
        /// before it may be re-added, so repeated calls never stack it. It is not re-added when the
        /// selector is inactive, when hiding, when there are no widgets, or when the single widget
        /// is already selected.
        /// </summary>
        private void RegisterNavigation(bool toggle)
        {
            InterfaceMessage.ExecuteInParent<INavigationChangeHandler>(gameObject, NavigationInterfaceMessage.NavigationChangeHandler);

            if (this.IsNull() || this.gameObject.IsNull()) // Unity throws a null ex if the object is destroyed
            {
                Debug.LogError($"Null Selector!!");
                return;
            }

            _itemNavigationAction.SafeRegisterPerform(OnNavigationActionCallback, false);

            if (!isActiveAndEnabled)
                return;
            if (!toggle)
                return;

            if (ItemsCount <= 0)
                return;
            if (ItemsCount == 1 && Selectors[0].IsSelected)
                return;

            _itemNavigationAction.SafeRegisterPerform(OnNavigationActionCallback, true);
        }

        /// <summary>
        /// Starts from the navigated widget if there is one, otherwise from the selected item's
        /// widget. Example: with 4 widgets, current index 3 and offset +1, the scan starts at 0 and
        /// stops with failure if it wraps back to 3. With no current widget and offset +1, it scans
        /// 0 to 3; with offset -1, it scans 3 to 0.
        /// </summary>
        protected bool TryNavigateNext(int indexOffset, out I item)
        {
            var runtimeSelecteditem = SelectedItem.SafeGetObject();
            if (TryGetNavigateItem(out var navigateItem))
                runtimeSelecteditem = navigateItem.Item;

            int origin;
            int index;
            // The single & runs both calls; when no widget matches, item is null and TryGetIndex
            // reports -1.
            var fromCurrent = TryGetItem(runtimeSelecteditem, out item) & TryGetIndex(item, out index);
            if (fromCurrent)
            {
                // We were on an item, so we start from there
                origin = (index + indexOffset).PositiveModulo(ItemsCount);
            }
            else
            {
                if (indexOffset >= 0)
                {
                    origin = 0;
                    index = ItemsCount - 1;
                }
                else
                {
                    origin = ItemsCount - 1;
                    index = 0;
                }
            }

            var targetItemSelector = GetItem(origin);
            // Advances in the offset's direction, wrapping, until a navigable widget is found or
            // the stop index is reached.
            while (index != origin && (targetItemSelector == null || !CanNavigate(targetItemSelector)))
            {
                origin = (origin + indexOffset).PositiveModulo(ItemsCount);
                targetItemSelector = GetItem(origin);
            }

            // The current item is never the result; with no current item, the last slot visited is
            // accepted when it can be navigated.
            if (index == origin && (fromCurrent || targetItemSelector == null || !CanNavigate(targetItemSelector)))
            {
                Debug.LogError($"Can't get the next item of [{index}]", this);
                return false;
            }

            NavigateItem(targetItemSelector);
            item = targetItemSelector;
            return true;
        }

        /// <summary>
        /// A widget with a null item is never navigable.
        /// </summary>
        protected virtual bool CanNavigate(I itemSelector) =>
                itemSelector.Item != null && (_canNavigateOnNonSelectable || itemSelector.CanBeSelected());

        /// <summary>
        /// When _selectSendNavigationEvent is set, the marker moves only through selection, so a
        /// widget that can't be selected gets neither marker.
        /// </summary>
        protected virtual void NavigateItem(I itemSelector)
        {
            if (itemSelector == null)
                return;

            var item = itemSelector.Item;
            if (!_selectSendNavigationEvent)
                SetNavigatedSign(item);

            if (itemSelector.CanBeSelected())
                Select(item);
        }

        protected bool TryGetIndex(I item, out int index)
        {
            if (item == null)
            {
                index = -1;
                return false;
            }

            index = Selectors.IndexOf(item);
            return index >= 0;
        }

        /// <summary>
        /// Adds a widget outside SpawnSelectors; the next rebuild resizes the list back to the item
        /// count.
        /// </summary>
        protected I GetPoolItem()
        {
            var item = Pooler.Get();
            Selectors.Add(item);
            return item;
        }

        /// <summary>
        /// The navigated marker is set before the selected marker, and both before the OnSelected
        /// hook.
        /// </summary>
        private void PerformSelection(T item)
        {
            if (_selectSendNavigationEvent)
                SetNavigatedSign(item);

            SetSelectedSign(item);
            OnSelected(item);
        }

        /// <summary>
        /// Example: toggle true, _showIfEmpty false and no widgets gives visible false, and the
        /// fade is skipped when nothing changed.
        /// </summary>
        private void SetVisible(bool toggle)
        {
            var visible = toggle && (_showIfEmpty || !_selectors.IsNullOrEmpty());
            if (visible == IsVisible)
                return;

            IsVisible = visible;
            _canvasFade.SafeFade(visible);
        }

        /// <summary>
        /// Returns the first navigated widget in list order.
        /// </summary>
        private bool TryGetNavigateItem(out I item)
        {
            foreach (var i in Selectors)
            {
                if (i.IsNavigated)
                {
                    item = i;
                    return item;
                }
            }

            item = null;
            return false;
        }
    }
}
