/*
 * Asset type that holds a Light, created from the Rentetor/References/Light menu.
 */
using UnityEngine;

namespace Rentetor.Tools.References
{
    [CreateAssetMenu(menuName = "Rentetor/References/Light")]
    public class LightReference : Reference<Light>
    {
        
    }
}
