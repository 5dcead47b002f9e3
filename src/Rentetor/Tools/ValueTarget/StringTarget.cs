/*
 * Specializes the generic value target to strings stored through StringValue and StringValueRef.
 */
using Rentetor.Tools.Localization;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;

    public abstract class StringTarget : ValueTarget<string, Values.StringValue, Values.StringValueRef>
    {
        protected StringTarget() : base() { }
    }
}
