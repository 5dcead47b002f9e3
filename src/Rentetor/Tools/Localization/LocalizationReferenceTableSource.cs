/*
 * Maps selector names to serialized references. Entries are scanned in list order, and the first
 * one whose Key matches the current selector and whose Reference yields a value through
 * TryGetSourceValueRecursively supplies the result. Entries with a null reference or a null key
 * are passed over, and when nothing matches, the selector is declined for other sources.
 */
using System.Collections.Generic;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using HSerializationHelper = Rentetor.Tools.Generic.SHSerializationHelper;
using Reference = Rentetor.Tools.References.Reference;

namespace Rentetor.Tools.Localization
{
    [System.Serializable]
    public class LocalizationReferenceTableSource : ISource
    {
        [System.Serializable]
        private struct SEntry
        {
            public LocalizeVariableDescription Key;
            public Reference Reference;
        }
        
        [UnityEngine.SerializeField] private List<SEntry> _entries;


        public bool TryEvaluateSelector(ISelectorInfo selectorInfo)
        {
            foreach (var entry in _entries)
            {
                var reference = entry.Reference;
                // A null reference is skipped before its key is tested.
                if (reference.IsNull()) continue;
                
                var key = entry.Key;
                // A matching key whose reference produces no value does not end the loop, so later
                // entries with the same key can still answer.
                if (key.IsNull() == false && key.Match(selectorInfo)
                                        && selectorInfo.TryGetSourceValueRecursively(reference, out object value))
                {
                    selectorInfo.SetWrappedResult(value);
                    return true;
                }
            }
            
            return false;
        }
    }
    
}
