/*
 * Formatter that unwraps any IWrapper, such as Linkable or Stylisable, and writes its Item; other
 * values are declined.
 */
using System;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace Rentetor.Tools.Localization
{
    [Serializable]
    public class WrapperLocalizable : IFormatter
    {
        public string[] Names { get => Array.Empty<string>();
            // Assignments are discarded, so Names stays empty.
            set => _ = 0;
        }

        public bool TryEvaluateFormat(IFormattingInfo formattingInfo)
        {
            var current = formattingInfo.CurrentValue as IWrapper;
            if (current is null) return false;

            formattingInfo.WriteItem(current.Item);
            return true;
        }
    }
}
