/*
 * Base for targets that apply a Vector2 from a Vector2ValueRef backed by a Vector2Value asset.
 */
using UnityEngine;
using Values;

namespace Rentetor.Tools.ValueTarget
{
    public abstract class Vector2Target : ValueTarget<Vector2,Vector2Value, Vector2ValueRef>
    {
    }
}
