// Stand-in for UnityEngine.Localization.Pseudo.PseudoLocale (Unity's Localization package): a locale used
// to preview text transformations. The project only tests a locale against this type, so the stand-in
// holds no pseudo methods.
namespace UnityEngine.Localization.Pseudo
{
    public class PseudoLocale : Locale
    {
    }
}
