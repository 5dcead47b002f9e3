/*
 * Serializable field that holds either a fixed GameObject or a shared GameObjectReference asset,
 * and converts straight to a GameObject.
 */
using System;
using Rentetor.Tools.References;
using UnityEngine;

namespace Values
{
    [Serializable]
    public class GameObjectValueRef : ValueReference<GameObject, GameObjectReference>
    {
        public GameObjectValueRef(GameObject value) : base(value)
        {
        }

        public static implicit operator GameObject(GameObjectValueRef valueRef)
        {
            // Reads through SafeGetOrDefault rather than through GetValue.
            return valueRef.SafeGetOrDefault();
        }
    }
}
