/*
 * Cycles a Gradient from global time and writes the color to a ColorTarget every frame. With
 * _speed 0.5 at Time.time 3, the position is 1.5 % 1 = 0.5, so one full cycle takes 1/_speed
 * seconds.
 */
using UnityEngine;

using Rentetor.Tools.ValueTarget;

using Sirenix.OdinInspector;
using NaughtyAttributes;

namespace Rentetor.Tools.GUI {
    public class AnimGradient : MonoBehaviour {

        [SerializeField]
        private Gradient _gradient;

        [SerializeField]
        private float _speed = 1;

        [SerializeField]
        private ColorTarget _target;

        private Color Color {
            get {
                float time = Time.time * _speed % 1;
                return _gradient.Evaluate(time);
            }
        }

        private void Update() {
            _target.SafeSetValue(Color);
        }
    }
}
