/*
 * Keeps a pooled set of item views in step with a list of T, taken either from the abstract
 * DataSource or from an override list filled through SetItems or OverrideItems. OnEnable
 * subscribes to DataSource changes, and each change copies the new value into the override list
 * and respawns the views. SpawnItems copies the source, through AddRangeNotNullNoDuplicate unless
 * _showDuplicate is set. It then asks the Pooler to grow or shrink the view list to that count,
 * with optional separators, and calls Setup on each view with its matching element. Show also
 * fades the optional CanvasFade.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    public abstract class ListUIController<T, I> : ListSpawner<I>, IListController<T> where I : UIControllerItem<T>
    {
        #region Inspector
        [SerializeField] private CanvasFade           _canvasFade;
        [SerializeField] private bool                 _showOnEnable;
        [SerializeField] private bool                 _showDuplicate;

        [SerializeField] private List<I>                  _items;
        [SerializeField] private List<PoolableTransform>  _separators;
        #endregion

        #region Variables
        private System.Action _onDataSourceChangedAction = null;

        private bool          _overrideSource     = false;
        private List<T>       _overrideSourceList = null;
        #endregion

        #region Properties
        protected abstract Values.ListValue<T>   DataSource { get; }
        protected abstract Pooler<I>             Pooler     { get; }

        private System.Action OnDataSourceChangedAction => _onDataSourceChangedAction ??= OnDataSourceChanged;
        /// <summary>
        /// While overriding, the override list is returned and created on demand. Otherwise the
        /// data source's value is used, falling back to the override list when that value is null,
        /// so callers always get a non-null list.
        /// </summary>
        private List<T>       Source                    => _overrideSource ? _overrideSourceList ??= new List<T>(16) : Values.ValueExtensions.SafeGetValue(DataSource) ?? (_overrideSourceList ??= new List<T>(16));
        private List<I>       Items                     => _items         ??= new List<I>();
        private List<PoolableTransform> Separators      => _separators    ??= new List<PoolableTransform>();

        protected virtual bool              UseSeparator     => false;
        protected virtual Pooler<PoolableTransform> PoolerSeparator => null;
        #endregion

       public void Show(bool toggle)
        {
            SpawnItems(toggle);
            _canvasFade.SafeFade(toggle);
        }

        public void OverrideItems(List<T> source)
        {
            _overrideSource     = true;
            _overrideSourceList = _overrideSourceList.Synchronize(source);
            SpawnItems(true);
        }

        public void ClearOverrideItems()
        {
            _overrideSource     = false;
            _overrideSourceList?.Clear();
            SpawnItems(true);
        }

        public void FillItems(List<T> source)
        {
            // Appends the current Source to the caller's list without clearing it first.
            source.AddRange(Source);
        }

        public void SetItems(List<T> items) { OverrideItems(items); }

        public void ClearItems() { ClearOverrideItems(); }
        #region Callback
        private void OnEnable()
        {
            if (_showOnEnable)
                Show(true);
            
            // Registration comes after the optional Show, so the first spawn reads the current
            // value before change notifications start.
            Register(true);
        }

        private void OnDisable()
        {
            Register(false);
        }

        private void Register(bool toggle)
        {
            DataSource.Listen(this, OnDataSourceChangedAction, toggle);
        }

        protected override void FillItemRoots(List<Transform> items)
        {
            foreach(I item in Items)
                items.Add(item.transform);
        }

        protected override void FillItemRoots(List<I> items)
        {
            items.AddRange(Items);
        }

        /// <summary>
        /// A data source change goes through OverrideItems, so Source then reads the copied list
        /// instead of DataSource until ClearItems turns the override off.
        /// </summary>
        private void OnDataSourceChanged() { OverrideItems(Values.ValueExtensions.SafeGetValue(DataSource)); }

        private void SpawnItems(bool toggle)
        {
            // Hiding shrinks the views to zero through FreeOrGetCount before FreeAll, so
            // separators are released as well, then forgets the views.
            if (!toggle)
            {
                FreeOrGetCount(Items, 0);
                Pooler.FreeAll();
                Items.Clear();
                return;
            }

            // The filtered list comes from a pool and is handed back when the using block ends, so
            // it must not be kept.
            using (PoolableList<T>.Pool(out List<T> filteres))
            {
                List<T> source = Source;
                List<I> items = Items;

                if (_showDuplicate)
                    filteres.AddRange(source);
                else
                    filteres.AddRangeNotNullNoDuplicate(source);

                int count = filteres.Count;
                // The loop below indexes items by position, relying on this call to leave exactly
                // count views; e.g. 5 filtered values give items[0] to items[4], each set up with
                // filteres[i].
                FreeOrGetCount(items, count);

                for (int i = 0, length = count; i < length; i++)
                {
                    T filter = filteres[i];
                    items[i].Setup(filter);
                }
            }
        }

        private void FreeOrGetCount(List<I> selectors, int count)
        {
            // Separator pooler and list are passed only when UseSeparator is true; otherwise both
            // arguments are null.
            Pooler<PoolableTransform>  separatorPooler = UseSeparator ? PoolerSeparator : null;
            List<PoolableTransform>    separators = UseSeparator ? Separators : null;

            Pooler.FreeOrGetCount(selectors, count, separatorPooler, separators);
        }
        #endregion Callback
    }
}
