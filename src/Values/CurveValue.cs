/*
 * Asset holding a shared AnimationCurve that other objects can reference and observe.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/CurveValue")]
    public class CurveValue : Value<AnimationCurve>
    {
    }
}
