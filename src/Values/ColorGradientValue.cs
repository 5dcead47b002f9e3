/*
 * Asset holding a shared Gradient that other objects can reference and observe.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/ColorGradientValue")]
    public class ColorGradientValue : Value<Gradient>
    {
    }
}
