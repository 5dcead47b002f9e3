using UnityEngine;

namespace Rentetor.Tools.Navigation
{
    /// <summary>
    /// Inspector spacing before a field; order sets its place among the field's drawers.
    /// </summary>
    public class SpaceAreaAttribute : PropertyAttribute
    {
    }
}
