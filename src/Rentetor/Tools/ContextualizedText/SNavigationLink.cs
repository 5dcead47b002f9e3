/*
 * Result of a link search: the popup trigger, the link found on it and that link's description.
 */
using Rentetor.Tools.GUI.Popups;

namespace Rentetor.Tools.ContextualizedText
{
    public struct SNavigationLink
    {
        public IPopupTrigger trigger;
        public LinkInfo linkInfo;
        public Description description;
    }
}
