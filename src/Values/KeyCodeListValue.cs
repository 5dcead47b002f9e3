/*
 * Asset holding a shared list of KeyCode values.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(fileName = "KeyCodeListValue", menuName = "Rentetor/Values/KeyCodeListValue")]
    public class KeyCodeListValue : ListValue<KeyCode>
    {
    }
}
