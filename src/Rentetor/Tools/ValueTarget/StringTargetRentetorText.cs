/*
 * Writes each incoming string into a RentetorText and sets a flag to true when the string has
 * content. It can also ask layout groups to ignore this object while its value is null or empty.
 */
using Rentetor.Tools.PropertyDriver;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;
    using static UnityPropertyPaths;

    public class StringTargetRentetorText : StringTarget, ILayoutIgnorer
    {
        [SerializeField] private RentetorText _target;
        [SerializeField] private BoolTarget _isNotNullOrEmpty;

        [SerializeField] private bool _ignoreLayoutIfNullOrEmpty = true;

        protected override void UpdateTarget(string value)
        {
            // The flag is set before the text, and both receive the same value.
            _isNotNullOrEmpty.SafeSetValue(!value.IsNullOrEmpty());
            _target.SafeSetText(value);
        }

        #region LayoutIgnore Impl
        /// <summary>
        /// Reads this target's stored value rather than the text component's content.
        /// </summary>
        public bool ignoreLayout =>
            _ignoreLayoutIfNullOrEmpty && GetValue().IsNullOrEmpty();
        #endregion LayoutIgnore Impl
    }
}
