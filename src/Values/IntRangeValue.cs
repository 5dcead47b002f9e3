/*
 * Asset holding a shared IntRange that other objects can reference and observe.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/IntRangeValue")]
    public class IntRangeValue : Value<IntRange>
    {
    }
}
