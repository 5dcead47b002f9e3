/*
 * Abstract holder of a serialized string list used for dropdown choices. Subclasses supply their
 * ids through GetIds. Get checks bounds and returns an empty string for any index outside the
 * list. GetRandom hands the list to the Random list extension.
 */
using System.Collections.Generic;
using UnityEngine;
using Rentetor.Tools;

namespace Values
{
    public abstract class DropdownStringListValue
    {
        [SerializeField] protected List<string> _data;

        // Properties -------------------------------------------------------------------

        public int Count => _data.Count;

        // Methods ----------------------------------------------------------------------

        protected abstract List<string> GetIds();

        public string Get(int i)
        {
            // With three entries, for example, index 3 or index -1 returns an empty string.
            if (i < 0 || i >= Count)
                return string.Empty;

            return _data[i];
        }

        public string GetRandom()
        {
            return _data.Random();
        }
    }
}
