/*
 * Writes each incoming string to a legacy UI Text and reports that Text's text setter as driven.
 */
using Rentetor.Tools.PropertyDriver;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;
    using static UnityPropertyPaths;

    public class StringTargetText : StringTarget
    {
        [SerializeField] private Text _target;

        protected override void UpdateTarget(string value)
        {
            // A null value is passed through unchanged to the text setter.
            _target.SafeSetText(value);
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            tracked.Add((_target, GetSetterPropertyPath(nameof(Text.text))));
        }
    }
}
