/*
 * Forwards each sprite it receives to every SpriteTarget in a list, so one value can drive several
 * targets.
 */
using Rentetor.Tools.PropertyDriver;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;

    public class SpriteTargetList : SpriteTarget
    {
        [SerializeField] private List<SpriteTarget> _targets = null;

        protected override void UpdateTarget(Sprite value)
        {
            // A null or empty list does nothing.
            if (_targets.IsNullOrEmpty()) return;

            foreach (var target in _targets) target.SafeSetValue(value);
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            if (_targets.IsNullOrEmpty()) return;

            // Each listed target's value reference is declared driven, since this component
            // overwrites it.
            foreach (var target in _targets)
                tracked.Add((target, nameof(_valueRef)));
        }
    }
}
