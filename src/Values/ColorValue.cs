/*
 * Asset holding a shared Color that other objects can reference and observe.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/ColorValue")]
    public class ColorValue : Value<Color>
    {
    }
}
