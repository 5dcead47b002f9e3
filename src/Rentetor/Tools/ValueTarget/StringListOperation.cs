using Rentetor.Tools.Localization;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;

    /// <summary>
    /// Base class for primary operations between a list of string: we will only get the final value, not the operation
    /// <br/>Info available in sub-classes
    /// </summary>
    [ExecuteAlways]
    public abstract class StringListOperation : ListOperation<string, StringTargetGetter, StringTarget, string>
    {
        /// <summary>
        /// Entries are string getters; only the combined result reaches the target.
        /// </summary>
        protected StringListOperation() : base() { }
    }

}
