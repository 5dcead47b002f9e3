/*
 * Assigns each incoming sprite to a SpriteRenderer and declares that renderer's sprite setter as a
 * driven property.
 */
using Rentetor.Tools.PropertyDriver;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;
    using static UnityPropertyPaths;

    public class SpriteTargetSpriteRenderer : SpriteTarget
    {
        // what we target?
        [SerializeField] private SpriteRenderer _renderer;

        protected override void UpdateTarget(Sprite value)
        {
            // A null value is passed on as is, so the renderer's sprite is cleared.
            _renderer.SafeSetSprite(value);
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            tracked.Add((_renderer, GetSetterPropertyPath("sprite")));
        }
    }
}
