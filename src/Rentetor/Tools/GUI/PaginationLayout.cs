/*
 * Distributes the active direct children of this object across page objects, _itemsByPage per
 * page, by moving each child under the ItemRoot of its page. Enabling, a change to the direct
 * children, or an update from any page marks the layout dirty, and the next LateUpdate runs one
 * Compute pass. Compute keeps children already on pages, appends new direct children, resizes the
 * page list through the pooler, and reparents every item to page index / _itemsByPage. Page
 * callbacks are detached while dirty and attached again when Compute finishes, so pages do not
 * call back into SetDirty until the pass is done.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.ValueTarget;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    public class PaginationLayout : MonoBehaviour
    {
        [SerializeField] private PagePooler        _pagePooler;
        [SerializeField] private IntTarget         _pageCount;
        /// <summary>
        /// Pages in use, where list position equals page number; SetPagesCount resizes this list.
        /// </summary>
        [SerializeField] private List<PageItem>    _pages;
        /// <summary>
        /// Items already distributed, in layout order; an item's position i picks its page as i /
        /// _itemsByPage.
        /// </summary>
        [SerializeField] private List<Transform> _managedChilds;
        private                  bool            _isDirty = false;

        private                  int             _lastUpdate;
        /// <summary>
        /// Guards Compute against re-entry; OnEnable resets it so a stale true cannot block later
        /// passes.
        /// </summary>
        private                  bool            _isComputing = false;
        private                  Action<Transform> _onPageChangeCallback;
        /// <summary>
        /// Must be above zero, since Compute and CleanChilds divide by it.
        /// </summary>
        [SerializeField] private int             _itemsByPage = 8;

        #region Properies
        private List<Transform> ManagedChilds => _managedChilds ??= new List<Transform>();
        /// <summary>
        /// Cached so the same delegate instance is passed when registering and unregistering with
        /// pages.
        /// </summary>
        private Action<Transform> OnPageChangeCallback => _onPageChangeCallback ??= OnPageChange;
        #endregion

        #region Monobehaviour methods
        
        private void OnEnable()
        {
            _isComputing = false;
            SetDirty();
        }
        private void OnTransformChildrenChanged()
        {
            // Ignored while inactive, because OnEnable marks the layout dirty anyway.
            if (!isActiveAndEnabled)
            {
                return;
            }
            SetDirty();
        }
        private void LateUpdate()
        {
            _lastUpdate = Time.frameCount;
            if (!_isDirty)
            {
                return;
            }
            Compute();
        }
        #endregion
        #region API
        [System.Serializable]
        private class PagePooler : BehaviourPooler<PageItem>
        {
            public PagePooler(int initialCount) : base(initialCount)
            {
            }
        }

        /// <summary>
        /// Schedules a recompute for the next LateUpdate and detaches from page callbacks; they are
        /// attached again only in Compute's finally block.
        /// </summary>
        public void SetDirty()
        {
            _isDirty = true;
            RegisterPages(false);
        }
        /// <summary>
        /// Returns false when index is outside _pages or the entry there is null.
        /// </summary>
        public bool TryGetPage(int index, out PageItem page)
        {
            page = _pages.SafeGetWithDefault(index, null);
            return page.IsNotNull();
        }
        #endregion

        private void Compute()
        {
            if (_isComputing)
            {
                return;
            }
            try
            {
                _isComputing = true;
                _isDirty     = false;
                RegisterPages(false);
                // First, CleanChilds drops items that are no longer under any page and moves kept
                // items whose list position now maps to another page.
                var managedChilds = ManagedChilds;
                CleanChilds(managedChilds);
                // Then active direct children not yet managed are appended at the end; inactive
                // ones are left where they are.
                for (int i = 0; i < transform.childCount; i++)
                {
                    var child = transform.GetChild(i);
                    if (child.gameObject.activeInHierarchy)
                    {
                        managedChilds.AddNotNullNoDuplicate(child);
                    }
                }

                var count = managedChilds.Count;
                // Page count follows item count: 17 items at 8 per page give (16 / 8) + 1 = 3
                // pages, and item 16 lands on page 16 / 8 = 2.
                CleanPages();
                for (int i = 0; i < count; i++)
                {
                    var child     = managedChilds[i];
                    var pageIndex = i / _itemsByPage;
                    // If a page is missing, the error is logged and the remaining items stay
                    // unplaced; the finally block still runs.
                    if (!TryGetPage(pageIndex, out var page))
                    {
                        Debug.LogError($"Can't get the page {pageIndex} for the item {child}[{i}]");
                        return;
                    }
                    AddChild(page, child);
                }
            }
            finally
            {
                _isComputing = false;
                // Only pages now in _pages are attached again, so pages the pooler freed stay
                // detached.
                RegisterPages(true);
            }

        }

        private void CleanChilds(List<Transform> managedChilds)
        {
            // Index i is the position after earlier removals, so each removed item moves the later
            // items toward lower pages.
            for (int i = 0; i < managedChilds.Count; i++)
            {
                var child     = managedChilds[i];
                var pageIndex = i / _itemsByPage;
                if (!TryGetCurrentPage(child, out var page, out var childPageIndex))
                {
                    // i-- keeps the item that shifted into slot i from being skipped.
                    managedChilds.RemoveAt(i--);
                    continue;
                }
                if (pageIndex != childPageIndex)
                {
                    if (!TryGetPage(pageIndex, out page))
                    {
                        Debug.LogError($"Can't get the page {pageIndex} for the item {child}[{i}]");
                        continue;
                    }
                    AddChild(page, child);
                }
            }
        }

        /// <summary>
        /// Linear scan for the page whose ItemRoot is the child's direct parent; a null child, or a
        /// child outside every page, yields false.
        /// </summary>
        private bool TryGetCurrentPage(Transform child, out PageItem page, out int pageIndex)
        {
            pageIndex = 0;
            while (child != null && pageIndex < _pages.Count)
            {
                page = _pages[pageIndex];
                if (child.parent == page.ItemRoot)
                {
                    return true;
                }
                pageIndex++;
            }
            page = null;
            return false;
        }

        /// <summary>
        /// Null pages or roots are skipped; moving each child to last sibling keeps a page's child
        /// order equal to list order, because items are added in order.
        /// </summary>
        private void AddChild(PageItem page, Transform child)
        {
            if (page.IsNull() || page.ItemRoot.IsNull())
            {
                return;
            }
            child.SafeSetParent(page.ItemRoot);
            child.SafeSetLastSibling();
        }

        /// <summary>
        /// Attaches or detaches OnPageChangeCallback on every current page, with this component as
        /// the listener.
        /// </summary>
        private void RegisterPages(bool toggle)
        {
            foreach (var page in _pages)
            {
                page.RegisterUpdateCallback(this, OnPageChangeCallback, toggle);
            }
        }
        /// <summary>
        /// Brings _pages to pageCount entries through the pooler, publishes the count to
        /// _pageCount, and renumbers the pages from 0.
        /// </summary>
        private void SetPagesCount(int pageCount)
        {
            _pagePooler.FreeOrGetCount(_pages, pageCount);
            _pageCount.SafeSetValue(pageCount);
            for (int i = 0; i < pageCount; i++)
            {
                _pages[i].PageIndex = i;
            }
        }

        private void CleanPages()
        {
            // With no items, (0 - 1) / 8 truncates to 0, so one page is always kept.
            var pageCount = ((ManagedChilds.Count - 1) / _itemsByPage) + 1;
            SetPagesCount(pageCount);
        }

        /// <summary>
        /// Any page update schedules a full recompute.
        /// </summary>
        private void OnPageChange(Transform page)
        {
            SetDirty();
        }
    }
}
