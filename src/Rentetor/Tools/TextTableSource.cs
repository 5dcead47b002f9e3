using System.Collections.Generic;
using Rentetor.Tools.Localization;

namespace Rentetor.Tools
{
    /// <summary>
    ///     Table source of localized strings, linked by the unique id of their key
    /// </summary>
    public abstract class TextTableSource<T, TTable> : TableSource<T, LocalizedStringHandler, TTable>
        where T : IUniqueId
        where TTable : UnityEngine.Object, IReadOnlyDictionary<T, LocalizedStringHandler>
    {
        /// <summary>
        /// The link is the key's unique id; a null key or empty id yields no link and false.
        /// </summary>
        public override bool TryGetValue(T input, out string link)
        {
            link = input != null ? input.UniqueId : null;
            return !link.IsNullOrEmpty();
        }
    }
}
