/*
 * Joins the string values of the operation's entries into one string. It skips null or empty
 * values and places an optional separator between the values it keeps. The separator getter is
 * registered alongside the entries, so a change to it triggers a recompute through the same change
 * callback.
 */
using System.Text;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;

    public class StringOperationConcat : StringListOperation
    {
        [SerializeField] private StringTargetGetter _separator = null;

        private StringTargetGetter _registered;

        #region Register
        /// <summary>
        /// Register <see cref="_separator"/>
        /// </summary>
        protected override void AdditionalRegister(bool toggle)
        {
            base.AdditionalRegister(toggle);
            // _registered holds the separator getter currently subscribed, so toggling can
            // unsubscribe the right one.
            _separator.SafeRegister(ref _registered, this, OnChangeCallback, toggle);
        }
        #endregion Register

        #region Operation
        /// <summary>
        /// Apply the Operation
        /// </summary>
        protected override string ComputeOperation()
        {
            var entries = Entries;
            // No entries yields an empty string, not null.
            if (entries.IsNullOrEmpty()) return string.Empty;

            string sep = _separator.SafeGetValue();
            string value;

            // The pooled builder is handed back when the using block ends, after ToString has
            // copied its content.
            using (PoolableStringBuilder.Pool(out StringBuilder sb))
            {
                for (int i = 0; i < entries.Count; i++)
                {
                    value = entries[i].SafeGetValue();

                    if (value.IsNullOrEmpty()) continue;

                    // The separator goes in only once text already exists, so there is no leading
                    // separator. Example: entries "a", "", "b" with separator ", " give "a, b".
                    if (sb.Length > 0 && sep.IsNullOrEmpty() == false) sb.Append(sep);
                    sb.Append(value);
                }

                return sb.ToString();
            }
        }
        #endregion Operation
    }
}
