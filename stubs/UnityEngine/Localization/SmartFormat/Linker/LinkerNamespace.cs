// Stand-in for the namespace UnityEngine.Localization.SmartFormat.Linker, which the project names in a
// using directive (Rentetor/Tools/FormatterSource.cs) but takes no type from. A namespace only reaches
// another assembly through a public type, so this empty marker carries it; it has no Unity counterpart.
namespace UnityEngine.Localization.SmartFormat.Linker
{
    public static class LinkerNamespace
    {
    }
}
