/*
 * Asset type that holds a Camera, created from the Rentetor/References/Camera menu.
 */
using UnityEngine;

namespace Rentetor.Tools.References
{
    [CreateAssetMenu(menuName = "Rentetor/References/Camera")]
    public class CameraReference : Reference<Camera>
    {
    }

}
