/*
 * Looks up the incoming string as a key in an id-to-text table and sends the found text to a
 * localized string target. It sends null instead when the table is missing, the key is null or
 * empty, or no entry matches.
 */
using Rentetor.Tools.Localization;
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.Tables;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;
    using static RentetorPropertyPaths;

    public class StringTargetIdTextTable : StringTarget
    {
        [SerializeField] private IdTextTable _table = null;

        [SerializeField] private LocalizeStringValueTarget _target = null;

        protected override void UpdateTarget(string value)
        {
            // The table null check runs first, so TryGetValue is never reached on a missing table
            // or an empty key.
            if (_table.IsNull() ||
                value.IsNullOrEmpty() ||
                _table.TryGetValue(value, out var text) == false)
            {
                _target.SafeSetValue(null);
                return;
            }

            _target.SafeSetValue(text);
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            // Declares the target's StringHandler setter as driven.
            tracked.Add((_target, GetSetterPropertyPath(nameof(LocalizeStringValueTarget.StringHandler))));
        }
    }
}
