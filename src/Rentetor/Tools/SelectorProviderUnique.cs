/*
 * Acts as its own id provider for SelectorProvider, taking each item's UniqueId as its id, so a
 * collection of unique-id objects can be cached and resolved through selectors in a single call.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.Tables;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace Rentetor.Tools
{
    /// <summary>
    /// Makes a list of unique id objects usable with the selectorProvider.
    /// </summary>
    [Serializable]
    public class SelectorProviderUnique<T> : SelectorProvider<T>, IValueProvider<T, string>
        where T : IUniqueId
    {
        #region METHODS

        private void RefillIds()
        {
            using (_hashset.Pool(out var events))
            {
                Clear();
                FillIds(events);
            }
        }

        public bool FillIds(IEnumerable<T> ids)
        {
            return FillIds(ids, this);
        }
        
        public bool TryGetValue(ISelectorInfo selectorInfo, IEnumerable<T> ids, out T output)
        {
            return TryGetValue(selectorInfo, ids, this, out output);
        }

        public bool TryGetValue(T input, out string output)
        {
            output = input?.UniqueId;
            // Null items and empty ids give false, so they are never cached.
            return output.IsNullOrEmpty() is false;
        }
        #endregion
    }
}
