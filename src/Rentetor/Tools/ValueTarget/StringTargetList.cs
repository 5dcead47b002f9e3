using Rentetor.Tools.ValueTarget;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    using Rentetor.Tools.PropertyDriver;
    using static ExecuteAlways;
    /// <summary>
    /// Allow a String to be set at multiple place
    /// <br/>USE: add all <see cref="StringTarget"/> you would like to update when setter is called
    /// <br/>LIMITATION: set value, no get
    /// </summary>
    public class StringTargetList : StringTarget
    {
        /// <summary>
        /// The list of <see cref="StringTarget"/>
        /// </summary>
        [SerializeField] private List<StringTarget> _targets = null;

        /// <summary>
        /// Call every target setter
        /// </summary>
        protected override void UpdateTarget(string value)
        {
            // Sends the same string to each listed target in order; a null or empty list does
            // nothing.
            if (_targets.IsNullOrEmpty()) return;

            foreach (var target in _targets) target.SafeSetValue(value);
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            if (_targets.IsNullOrEmpty()) return;

            foreach (var target in _targets)
                tracked.Add((target, nameof(_valueRef)));
        }
    }
}
