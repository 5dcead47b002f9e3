/*
 * Abstract base for bar components that expose a value between a minimum and a maximum.
 */
using UnityEngine;

namespace Assets.Tools.GUI.Bar
{
    public abstract class UIBar : MonoBehaviour
    {
        public abstract float Value { get; set; }
        public abstract float Min { get; set; }
        public abstract float Max { get; set; }
    }
}
