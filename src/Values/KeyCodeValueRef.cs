/*
 * Serializable KeyCode field that holds either a fixed key or a shared KeyCodeValue asset.
 */
using System;
using UnityEngine;

namespace Values
{
    [Serializable]
    public class KeyCodeValueRef : ValueReference<KeyCode, KeyCodeValue>
    {
        public KeyCodeValueRef(KeyCode value) : base(value)
        {
        }

        public static implicit operator KeyCode(KeyCodeValueRef keycodeValueRef)
        {
            // A null reference converts to KeyCode.None, the neutral key.
            if (keycodeValueRef == null)
                return KeyCode.None;

            return keycodeValueRef.GetValue;
        }
    }
}
