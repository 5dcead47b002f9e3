/*
 * Lets a source consume the selector that follows its own. SkipNextSelector wraps the current
 * result in SSkipSelector. When the next selector is evaluated, TryEvaluateSelector sees the
 * wrapper as the current value, accepts that selector without reading its text, and restores the
 * wrapped item as the result. This only takes effect if SkipSelector is among the formatter's
 * sources.
 */
using HSerializationHelper = Rentetor.Tools.Generic.SHSerializationHelper;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Core.Parsing;

namespace Rentetor.Tools.Localization
{
    [System.Serializable]
    public class SkipSelector : ISource
    {
        private struct SSkipSelector : IWrapper
        {
            public object Item { get ; set ; }
            public SSkipSelector(object item)
            {
                Item = item;
            }
        }

        public bool TryEvaluateSelector(ISelectorInfo selectorInfo)
        {
            if (selectorInfo.CurrentValue is SSkipSelector skip)
            {
                selectorInfo.Result = skip.Item;
                return true;
            }
            
            return false;
        }

        internal static ISelectorInfo SkipNextSelector(ISelectorInfo selectorInfo)
        {
            // Wraps whatever Result holds at the time of the call, so the caller's own result must
            // be set first.
            selectorInfo.Result = new SSkipSelector(selectorInfo.Result);
            return selectorInfo;
        }

    }
}
