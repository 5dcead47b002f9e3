/*
 * Shared boolean asset. Toggle flips the stored value through Set, so listeners are notified the
 * same way as for any other change.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/BoolValue")]
    public class BoolValue : Value<bool>
    {
        public void Toggle() =>
            Set(!_value);
    }
}
