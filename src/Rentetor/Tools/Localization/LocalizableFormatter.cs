/*
 * A formatter that accepts only ILocalizable values and writes them through their own
 * WriteLocalization. Its default names are "loc" and the empty name.
 */
using System;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
namespace Rentetor.Tools.Localization
{
    [Serializable]
    public class LocalizableFormatter : FormatterBase
    {
        public override string[] DefaultNames => new[] { "loc", "" };

        public override bool TryEvaluateFormat(IFormattingInfo formattingInfo)
        {
            if(formattingInfo.CurrentValue is not ILocalizable localizable) return false;

            formattingInfo.Write(localizable);
            return true;
        }
    }
}
