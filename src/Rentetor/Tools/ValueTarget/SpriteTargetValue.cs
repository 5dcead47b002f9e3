using UnityEngine;
using Values;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;
    // update a SpriteValue with this
    public class SpriteTargetValue : SpriteTarget
    {
        // what we will update
        [SerializeField] private SpriteValue _target = null;
        // set
        protected override void UpdateTarget(Sprite value)
        {
            // Writes the sprite into a shared SpriteValue asset instead of a component.
            _target.SafeSet(value);
        }
    }
}
