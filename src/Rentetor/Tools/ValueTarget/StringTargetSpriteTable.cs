/*
 * Looks up the incoming string in an id-to-sprite table and forwards the found sprite to a
 * SpriteTarget. It forwards null instead on a missing table, an empty key or an unknown id.
 */
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.Tables;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;

    public class StringTargetSpriteTable : StringTarget
    {
        [SerializeField] private IdSpriteTable _table = null;

        [SerializeField] private SpriteTarget _target = null;

        protected override void UpdateTarget(string value)
        {
            if (_table.IsNull() ||
                value.IsNullOrEmpty() ||
                _table.TryGetValue(value, out var sprite) == false)
            {
                // The cast gives the null a Sprite type so it matches the sprite setter.
                _target.SafeSetValue((Sprite)null);
                return;
            }

            _target.SafeSetValue(sprite);
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            // The target's value reference is declared driven.
            tracked.Add((_target, nameof(_valueRef)));
        }
    }
}
