/*
 * Extensions that skip the call when the RentetorText is null. The generic overload links through
 * a contextualizable's UniqueId and falls back to plain text when there is none.
 */
namespace Rentetor.Tools
{
    /// <summary>
    ///     Null safe helpers for <see cref="RentetorText"/>
    /// </summary>
    public static class RentetorTextExtensions
    {
        public static void SafeSetText(this RentetorText text, string toDisplay)
        {
            if (text == null) return;
            text.SetText(toDisplay);
        }

        public static void SafeSetLink(this RentetorText text, string toDisplay, string link)
        {
            if (text == null) return;
            text.SetLink(toDisplay, link);
        }

        public static void SafeSetLink<TContextualizable>(this RentetorText text, string toDisplay, TContextualizable contextualizable)
            where TContextualizable : IContextualizable
        {
            // With no contextualizable there is nothing to link to, so only the text is set.
            if (contextualizable == null)
            {
                SafeSetText(text, toDisplay);
                return;
            }

            // The link target is the contextualizable's UniqueId, passed on to the null-checking
            // overload.
            SafeSetLink(text, toDisplay, contextualizable.UniqueId);
        }
    }
}
