/*
 * Asset type that holds a Transform, created from the Rentetor/References/Transform menu.
 */
using UnityEngine;

namespace Rentetor.Tools.References
{
    [CreateAssetMenu(menuName = "Rentetor/References/Transform")]
    public class TransformReference : Reference<Transform>
    {

    }
}
