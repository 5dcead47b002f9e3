/*
 * Exposes a nested Smart Format persistent variable.
 */
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace Rentetor.Tools.Localization
{
    public interface INestedVariable
    {
        IVariable Variable { get; }
    }
}
