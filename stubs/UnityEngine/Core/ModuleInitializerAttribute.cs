// Stand-in for System.Runtime.CompilerServices.ModuleInitializerAttribute, which netstandard2.1 lacks:
// the C# compiler runs methods marked with it when the stand-in assembly loads (subsystems hook into
// the host this way).
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
