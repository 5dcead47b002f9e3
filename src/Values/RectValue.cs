/*
 * Asset holding a shared Rect that other objects can reference and observe.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/RectValue")]
    public class RectValue : Value<Rect>
    {
    }
}
