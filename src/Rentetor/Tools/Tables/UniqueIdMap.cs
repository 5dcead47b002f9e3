/*
 * String-to-string table that can also be queried with an IUniqueId object, looked up by its
 * unique id string.
 */
using Rentetor.Tools.Generic;
using Rentetor.Tools.Tables.Generic;
using UnityEngine;

namespace Rentetor.Tools.Tables
{
    public class UniqueIdMap : Generic.ValueTable<string, string>, IValueProvider<IUniqueId, string>
    {
        public bool TryGetValue(IUniqueId input, out string output) => TryGetValue(input.SafeUniqueId<IUniqueId>(), out output);
    }
}
