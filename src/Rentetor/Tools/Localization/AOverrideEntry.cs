/*
 * Base for metadata that may replace a LocalizedString with another; the public method only
 * forwards to the subclass's TryOverride.
 */
using UnityEngine.Localization;

namespace Rentetor.Tools.Localization
{
    public abstract class AOverrideEntry : LSharedTableEntryMetadata
    {
        protected abstract bool TryOverride(LocalizedString source, out LocalizedString output);

        public bool TryOverrideLocalization(LocalizedString source, out LocalizedString output)
        {
            return TryOverride(source, out output);
        }
    }
}
