/*
 * A Smart Format source that resolves selectors through tables keyed by TKey. TryEvaluateSelector
 * first treats the selector text as an item id, using a lookup filled lazily from the keys of the
 * default table and every named table. A match is resolved from the default table with the base
 * format. Otherwise the current value is taken as a key, either as a raw TKey or from an earlier
 * TableSourceResult, and the selector text names the table to read it from, with an optional
 * per-table format override. Every hit is wrapped as a TableSourceResult carrying key, format,
 * resolved value and link.
 */
using System.Collections.Generic;
using Rentetor.Tools.Generic;
using Rentetor.Tools.Localization;
using Rentetor.Tools.Tables;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace Rentetor.Tools
{
    /// <summary>
    ///     Smart format source that resolves keys through localization tables
    /// </summary>
    public abstract class TableSource<TKey, TValue, TTable> : ISource, IValueProvider<TKey, string>
        where TTable : UnityEngine.Object, IReadOnlyDictionary<TKey, TValue>
    {
        /// <summary>
        /// Marked non-serialized so that a freshly loaded instance starts false and refills its
        /// selectors on first use.
        /// </summary>
        [System.NonSerialized] private bool _initialized;

        [SerializeField] private SelectorProvider<TKey> _selectors;
        [SerializeField] private SerializedDictionary<string, TTable> _tables;
        [SerializeField] private TTable _default;
        [SerializeField] private SFormat _format;
        [SerializeField] private SerializedDictionary<string, SFormat> _overrideFormat;

        public abstract bool TryGetValue(TKey input, out string link);

        public virtual bool TryEvaluateSelector(ISelectorInfo selectorInfo)
        {
            if (TryGetItem(selectorInfo, out var item))
            {
                // An id found among the selectors is always resolved from the default table with
                // the base format.
                return TrySelectValue(selectorInfo, _format, _default, item);
            }

            // Reaching this point requires the current value to be a key. Without one, the
            // selector text cannot be used as a table name.
            if (!TryGetKey(selectorInfo, out item)) return false;

            // The selector text names the table. For example, a current key followed by the
            // selector "Desc" reads that key from the table registered as "Desc".
            var tableName = selectorInfo.SelectorText;
            if (tableName.IsNullOrEmpty()) return false;

            if (!_tables.TryGetValue(tableName, out var table)) return false;

            // Tables without an override entry use the base format.
            if (!_overrideFormat.TryGetValue(tableName, out var format))
            {
                format = _format;
            }

            return TrySelectValue(selectorInfo, format, table, item);
        }

        protected virtual bool TryGetKey(ISelectorInfo selectorInfo, out TKey item)
        {
            // An earlier selector's TableSourceResult passes its key on, so table selectors can be
            // chained after an id lookup.
            if (Localization.LocalizationExtensions.TryGetWrappedValue<TableSourceResult>(selectorInfo, out var result))
            {
                item = result.Key;
            }
            else if (!Localization.LocalizationExtensions.TryGetWrappedValue<TKey>(selectorInfo, out item))
            {
                return false;
            }

            return true;
        }

        protected bool TryGetItem(string id, out TKey key)
        {
            TryFillSelectors();
            return _selectors.TryGetValue(id, out key);
        }

        protected bool TryGetItem(ISelectorInfo selectorInfo, out TKey key)
        {
            TryFillSelectors();
            return _selectors.TryGetValue(selectorInfo, out key);
        }

        protected virtual bool AdditionalFillSelector(SelectorProvider<TKey> selectors)
        {
            return false;
        }

        private bool TrySelectValue(ISelectorInfo selectorInfo, SFormat format, TTable locTable, TKey item)
        {
            // A missing table or a missing key gives a default value, and the base format replaces
            // any per-table override.
            if (GameObjectExtension.IsNull(locTable) || !locTable.TryGetValue(item, out var value))
            {
                value = default;
                format = _format;
            }

            // The link comes from the subclass; its success flag is ignored, so the link can be
            // null.
            TryGetValue(item, out var link);
            // The table value is resolved further by the localization helpers before it is stored
            // in the result.
            Localization.LocalizationExtensions.TryGetSourceValueRecursively<TValue>(selectorInfo, value, out var sourceValue);
            var result = new TableSourceResult(item, format, sourceValue, link);
            return Localization.LocalizationExtensions.SetWrappedResult(selectorInfo, result);
        }

        private void ResetSelectors()
        {
            _initialized = false;
            // Clearing before refilling keeps ids removed from the tables from lingering.
            _selectors.Clear();
            TryFillSelectors();
        }

        private bool TryFillSelectors()
        {
            // Fills only once per instance; later calls return false without touching the
            // selectors.
            if (_initialized) return false;

            _initialized = true;
            // The non-short-circuit | is used so that every table is still filled after one has
            // reported true.
            var filled = _selectors.FillIds(_default.Keys, this);
            foreach (var table in _tables.Values)
            {
                filled |= _selectors.FillIds(table.Keys, this);
            }

            // Also uses | so that AdditionalFillSelector runs whether or not the tables added
            // anything.
            return filled | AdditionalFillSelector(_selectors);
        }

        [System.Serializable]
        protected struct TableSourceResult : ILocalizable
        {
            [SerializeField] private TKey _key;
            [SerializeField] private object _value;
            [SerializeField] private SFormat _format;
            [SerializeField] private string _link;

            public readonly TKey Key => _key;
            public readonly SFormat Format => _format;
            public readonly object Value => _value;
            public readonly string Link => _link;

            public TableSourceResult(TKey key, SFormat format, object value, string link)
            {
                _key = key;
                _format = format;
                _value = value;
                _link = link;
            }

            public readonly void WriteLocalization(IFormattingInfo formattingInfo)
            {
                // Writes, in order of preference, the nested format from the placeholder, then the
                // stored value, then the key. For example, with no nested format and a null value,
                // the key itself is wrapped and written.
                var value = (object)formattingInfo.Format ?? _value ?? _key;
                IWrapperExtension.WriteItem<object>(formattingInfo, SFormatExtension.WrappValue(_format, value, _link));
            }

            public override readonly string ToString()
            {
                // Prefers the value's text, falls back to the key's text, and gives null when both
                // are null.
                var text = _value?.ToString();
                if (text == null)
                {
                    if (_key == null) return null;
                    text = _key.ToString();
                }

                return text;
            }
        }
    }
}
