/*
 * Copies each incoming string into the referenced StringValue.
 */
using Values;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;

    public class StringTargetValue : StringTarget
    {
        [SerializeField] private StringValue _target = null;
        protected override void UpdateTarget(string value)
        {
            _target.SafeSet(value);
        }
    }
}
