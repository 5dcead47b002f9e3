/*
 * Turns an incoming sprite into two opposite flags, one true when the sprite is null and one true
 * when it is set, and reports both flag targets' setters as driven.
 */
using Rentetor.Tools.PropertyDriver;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;
    using static ValueTargetPropertyPaths;

    public class SpriteTargetIsNull : SpriteTarget
    {
        // the value
        [SerializeField] private BoolTarget _isNull;
        [SerializeField] private BoolTarget _isNotNull;
        // the value
        protected override void UpdateTarget(Sprite value)
        {
            // A single null check feeds both flags, so they always disagree.
            bool isNotNull = value.IsNotNull();
            _isNull.SafeSetValue(!isNotNull);
            _isNotNull.SafeSetValue(isNotNull);
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            tracked.Add(_isNull.GetDrivenPropertySetValue());
            tracked.Add(_isNotNull.GetDrivenPropertySetValue());
        }
    }
}
