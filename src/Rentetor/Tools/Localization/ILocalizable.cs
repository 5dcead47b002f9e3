/*
 * Writes its localized output into Smart Format formatting info.
 */
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace Rentetor.Tools.Localization
{
    public interface ILocalizable
    {
        void WriteLocalization(IFormattingInfo formattingInfo);
    }
}
