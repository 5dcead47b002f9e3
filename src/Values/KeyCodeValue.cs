/*
 * Asset holding a shared KeyCode that other objects can reference and observe.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/KeyCodeValue")]
    public class KeyCodeValue : Value<KeyCode>
    {
    }
}
