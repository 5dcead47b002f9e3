/*
 * Answers a selector that matches _selector with the current target platform. When the next
 * selector matches _console, it consumes that selector as well and answers whether the platform is
 * a console. Both results go through SetWrappedResult.
 */
using HSerializationHelper = Rentetor.Tools.Generic.SHSerializationHelper;

namespace Rentetor.Tools.Localization
{
    [System.Serializable]
    public class LocalizationPlatformSource : UnityEngine.Localization.SmartFormat.Core.Extensions.ISource
    {
        [UnityEngine.SerializeField] private LocalizeVariableDescription _selector;
        [UnityEngine.SerializeField] private LocalizeVariableDescription _console;
        public bool TryEvaluateSelector(UnityEngine.Localization.SmartFormat.Core.Extensions.ISelectorInfo selectorInfo)
        {            
            _ = selectorInfo.CurrentValue;
            string text = selectorInfo.SelectorText;

            if (_selector.Match(text) == false) return false;

            int index = selectorInfo.SelectorIndex;

            // Lookahead: at the end of the path nextSelector can be null, which makes secondName
            // null and leads to the platform branch.
            var nextSelector = selectorInfo.GetSelector(index + 1);
            string secondName = nextSelector?.RawText;
            
            if (secondName.IsNullOrEmpty() == false && _console.Match(secondName))
            {
                // Consuming the next selector makes a pair such as {platform.console} resolve to a
                // single boolean.
                selectorInfo.SkipNextSelector();
                return selectorInfo.SetWrappedResult(SafeEditorUtility.IsConsolePlatform());
            }
            
            return selectorInfo.SetWrappedResult(SafeEditorUtility.GetTargetPlatform());
        }

    }
}
