/*
 * Lets a set of grid cells share one size. For each width or height property on an enabled axis,
 * every registered cell reports the largest value measured over all cells' rects, and that value
 * is computed here. The group registers itself on a LayoutCellGroupReference asset, and cells add
 * themselves to _cells. Request caches one entry per property functor and flags it while a scan
 * runs, so a nested request for the same property gets the cached value instead of recursing. When
 * a scan changes the stored value, every cell's rect is asked to rebuild so the other cells pick
 * up the new size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Values;

namespace Rentetor.Tools.GUI
{
    [ExecuteAlways]
    public class LayoutCellGroupComponent : ARegisterBehaviour, IRegistrer<LayoutElementGridCell>, ILayoutElement
    {
        /// <summary>
        /// Flags, so one group can answer both axes; a request is answered only if its orientation
        /// bit is set in _orientation.
        /// </summary>
        [System.Flags]
        public enum ELayoutOrientation
        {
            None,
            Horizontal  = 1 << 0,
            Vertical    = 1 << 1
        }

        /////////////////////////////////////// PROPERTIES //////////////////////////////////
        System.Action OnReferenceChangeCallback => _onReferenceChangeCallback ??= OnReferenceChange;
        /// <summary>
        /// Cache keyed by the property functor delegate, with one SEntry per property, created on
        /// first use.
        /// </summary>
        Dictionary<System.Func<ILayoutElement, float>, SEntry> Entries => _entries ??= new Dictionary<Func<ILayoutElement, float>, SEntry>();
        /////////////////////////////////////// FIELDS /////////////////////////////////////
        [SerializeField]
        ELayoutOrientation _orientation = ELayoutOrientation.Horizontal;
        [SerializeField]
        LayoutCellGroupReference _reference;
        [SerializeField]
        List<LayoutElementGridCell> _cells;
        /// <summary>
        /// Reference the group is currently registered with, kept up to date by RegisterValue
        /// through ref.
        /// </summary>
        LayoutCellGroupReference _register;
        System.Action _onReferenceChangeCallback;
        Dictionary<System.Func<ILayoutElement, float>, SEntry> _entries;

        /////////////////////////////////////// METHODS ////////////////////////////////////
        protected override void Register(bool register)
        {
            _reference.RegisterValue(this, this, OnReferenceChangeCallback, ref _register, register);
        }
        /// <summary>
        /// Cells add themselves with toggle true and remove themselves with false.
        /// </summary>
        public void Register(LayoutElementGridCell cell, bool toggle) => _cells.RegisterElement(cell, toggle);
        public float Request(LayoutElementGridCell _, System.Func<ILayoutElement, float> functor, ELayoutOrientation orientation) => Request(functor, orientation);
        public float Request(System.Func<ILayoutElement, float> functor, ELayoutOrientation orientation)
        {
            // -1 is the "no value" answer; Unity's LayoutUtility skips negative values, so an
            // empty group or a wrong-axis request contributes nothing.
            if (_cells.IsNullOrEmpty()) { return -1; }
            if (!_orientation.HasFlag(orientation)) { return -1f; }
            //---
            var entries = Entries;
            if (entries.TryGetValue(functor, out var e))
            {
                // Re-entrant call for a property already being scanned, for example when a cell's
                // rect holds that cell and measuring it calls back here; returning the cached
                // entry breaks the loop.
                if (e.IsComputing)
                {
                    return e;
                }
            }
            else
            {
                entries[functor] = e = new SEntry(-1f);
            }


            // The stored value seeds the maximum, so the scan only replaces it with a larger cell
            // value.
            var result = (float)e;
            // The entry is marked as computing before any cell is touched, because the guard above
            // must already see the mark when a nested request arrives.
            entries[functor] = e.BeginComputing();
            try
            {
                var value = result;
                for (int i = 0; i < _cells.Count; ++i)
                {
                    var cell = _cells[i];
                    if (cell.IsNull())
                    {
                        // Destroyed cells are dropped in place; i-- keeps the next cell from being
                        // skipped.
                        _cells.RemoveAt(i--);
                        continue;
                    }
                    var rect = cell?.Rect;
                    if (rect.IsNull()) { continue; }

                    // Example: a seed of -1 and cell values 40, 60 and 50 give 60.
                    var compValue = LayoutFunctors.GetLayoutProperty(rect, functor, value);
                    if (compValue > value)
                    {
                        value = compValue;
                    }
                }
                // Store the new maximum; if it differs from the seed, every cell's rect is marked
                // for rebuild so all cells take the new size.
                entries[functor] = e.SetResult(value);
                //---
                if (result != value)
                { RequestRebuildCells(); }
                return value;
            }
            finally
            {
                // SEntry is a struct, so the cleared computing state on the local copy must be
                // written back to the dictionary; finally does this even if a cell throws.
                e.Dispose();
                entries[functor] = e;
            }
        }
        /// <summary>
        /// Width properties are asked on the horizontal axis and height properties on the vertical
        /// one.
        /// </summary>
        public float minWidth => Request(LayoutFunctors.width.min, ELayoutOrientation.Horizontal);
        public float preferredWidth => Request(LayoutFunctors.width.prefered, ELayoutOrientation.Horizontal);
        public float flexibleWidth => Request(LayoutFunctors.width.flexible, ELayoutOrientation.Horizontal);
        public float minHeight => Request(LayoutFunctors.height.min, ELayoutOrientation.Vertical);
        public float preferredHeight => Request(LayoutFunctors.height.prefered, ELayoutOrientation.Vertical);
        public float flexibleHeight => Request(LayoutFunctors.height.flexible, ELayoutOrientation.Vertical);
        public bool ignoreLayout => false;
        public int layoutPriority => 1;
        /// <summary>
        /// The group runs no layout pass of its own; values are computed lazily in Request.
        /// </summary>
        public void CalculateLayoutInputHorizontal() { }
        public void CalculateLayoutInputVertical() { }
        public void SetLayoutHorizontal() { }
        public void SetLayoutVertical() { }
        public void SetDirty()
        {
            RequestRebuildCells();
        }
        private void RequestRebuildCells()
        {
            // Null entries are removed first because the foreach below cannot remove entries while
            // iterating.
            _cells.RemoveNull();
            foreach (var cell in _cells)
            {
                cell.Rect.SafeRequestRebuildLayout();
            }
        }
        private void OnReferenceChange()
        {
            // Re-register against the new reference, or unregister if the component is inactive.
            Register(isActiveAndEnabled);
        }

        /// <summary>
        /// Cached result for one property; the override state of value doubles as the "scan in
        /// progress" flag read by IsComputing.
        /// </summary>
        internal struct SEntry : System.IDisposable
        {
            public SOverrideValue<float> value;
            public SEntry(SOverrideValue<float> value)
            {
                this.value = value;
            }
            public bool IsComputing => value.IsOverride;
            /// <summary>
            /// Mutates this copy and returns it, so the caller must store the returned value back.
            /// </summary>
            public SEntry BeginComputing()
            {
                value.SetOverride(-1f);
                return this;
            }
            public SEntry SetResult(float result)
            {
                value.ClearOverride(result);
                return this;
            }
            /// <summary>
            /// Ends the computing state; Request calls it from its finally block.
            /// </summary>
            public void Dispose() => value.ClearOverride();
            public void Clear() => value.ClearOverride(-1f);
            public static implicit operator SEntry(float v) => new SEntry { value = v };
            public static implicit operator SEntry(SOverrideValue<float> o) => new SEntry { value = o };
            public static implicit operator SOverrideValue<float>(SEntry entry) => entry.value;
            public static implicit operator float(SEntry entry) => entry.value;
        }
    }
}
