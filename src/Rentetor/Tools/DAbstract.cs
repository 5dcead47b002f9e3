/*
 * Descriptor assets that turn IContextualizable values into text. Contextualize formats a value
 * through the serialized Formatter using the serialized SFormat. TryGetDescription looks a
 * Description up through the abstract TryGetValue and expands keywords on a fresh copy. The
 * table-backed subclass caches one Description per value and loads its text from a TextTable
 * either synchronously or asynchronously. In the asynchronous case the cached entry starts with
 * empty text and is filled in when the operation completes.
 */
using System;
using Rentetor.Tools.Localization;
using Rentetor.Tools.Tables;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Core.Formatting;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Rentetor.Tools
{
    public abstract class ContextualizableDescriptor : RentetorScriptableObject
    {
        protected ContextualizableDescriptor() { }
    }

    public abstract class ContextualizableDescriptor<T> : ContextualizableDescriptor where T : IContextualizable
    {
        [SerializeField]
        private SFormat _format;
        [SerializeField]
        protected Formatter _formatter;

        protected abstract bool TryGetValue(T contextualizable, out Description<T> description);

        /// <summary>
        /// Expands keywords on a copy of the stored object, so the shared cached instance in
        /// the table-backed subclass stays unexpanded.
        /// </summary>
        public bool TryGetDescription(T contextualizable, out Description<T> description)
        {
            if (TryGetValue(contextualizable, out description))
            {
                // Only the text is copied into the new object; the cached entry's items list is
                // not carried over.
                description = new Description<T>(contextualizable, description.description);
                _formatter.ExpandKeywords(description);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Le formatter ne seras pas utiliser sur le résultat.
        /// </summary>
        public bool TryGetUnexpandedDescription(T contextualizable, out Description<T> description)
        {
            // Returns the object produced by TryGetValue itself; in the table-backed subclass this
            // is the cached instance.
            if (TryGetValue(contextualizable, out description))
            {
                return true;
            }

            return false;
        }

        public string Contextualize(T contextualizable) => _formatter.Format(contextualizable, _format);

        /// <summary>
        /// A null or empty list gives null rather than an empty string. For [a, b, c] with ", " the
        /// result is "A, B, C", where each part is that item's Contextualize output.
        /// </summary>
        public string Contextualize(System.Collections.Generic.List<T> systems, string separator)
        {
            if (systems.IsNullOrEmpty())
                return null;
            var text = new System.Text.StringBuilder();
            var e = systems.GetEnumerator();

            if (e.MoveNext())
            {
                text.Append(Contextualize(e.Current));
                while (e.MoveNext())
                {
                    text.Append(separator);
                    text.Append(Contextualize(e.Current));
                }
            }

            return text.ToString();
        }
    }

    public abstract class ContextualizableDescriptor<T, TTextTable> : ContextualizableDescriptor<T> where T : IContextualizable where TTextTable : TextTable<T>
    {
        [SerializeField]
        TTextTable _descriptionTable;
        [SerializeField]
        bool _asynchrone;
        private System.Collections.Generic.Dictionary<T, Description<T>> _descriptions;
        /// <summary>
        /// The cache is created on first use.
        /// </summary>
        private System.Collections.Generic.Dictionary<T, Description<T>> Descriptions => _descriptions ?? (_descriptions = new System.Collections.Generic.Dictionary<T, Description<T>>());

        protected override bool TryGetValue(T contextualizable, out Description<T> description)
        {
            var descriptions = Descriptions;
            // A cached hit is returned as it is, even when its asynchronous text has not arrived
            // yet and is still empty.
            if (descriptions.TryGetValue(contextualizable, out description))
                return true;
            if (false == _descriptionTable.TryGetValue(contextualizable, out var localizedString))
            {
                description = null;
                return false;
            }

            if (_asynchrone == false)
            {
                descriptions[contextualizable] = description = new Description<T>(contextualizable, localizedString.GetLocalizedString(false));
                return true;
            }

            // A placeholder with empty text is cached before loading starts, so repeated lookups
            // reuse it instead of starting another load.
            descriptions[contextualizable] = description = new Description<T>(contextualizable, string.Empty);

            // True means the text was available without waiting, so it is written at once.
            if (localizedString.TryGetLocalizedStringAsync(out var text, out var asyncOperation))
            {
                description.description = text;
                return true;
            }

            var asyncDescription = description;
            // The closure captures the cached entry, so the completion writes into the same object
            // that callers already hold.
            asyncOperation.Completed += (op) => { asyncDescription.description = op.Result; };
            return true;
        }

        private void ClearCache()
        {
            _descriptions?.Clear();
        }
    }

    #region Attributes
    /// <summary>
    /// Can be applied to fields only.
    /// </summary>
    [AttributeUsage(validOn: AttributeTargets.Field)]
    public class ContextualizedTextAttribute : Attribute
    {
        public bool AlwaysEditing = false;
        public string onSave;

        public ContextualizedTextAttribute()
        {
        }

        public ContextualizedTextAttribute(string onSave)
        {
            this.onSave = onSave;
        }
    }
    #endregion
}
