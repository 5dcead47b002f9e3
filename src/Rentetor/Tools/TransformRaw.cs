/*
 * A plain copy of position, rotation and scale that can be captured from or applied to a Transform
 * in local or world space, and combined with * and /. The operators work on each channel
 * separately: positions add or subtract, scales multiply or divide per axis, and rotations
 * compose. Positions are not rotated or scaled by the other operand, so this is not full matrix
 * composition. (a*b)/b gives back a when b has no zero scale axis.
 */
using UnityEngine;

namespace Rentetor.Tools {
    [System.Serializable]
    public struct TransformRaw {
        [SerializeField] private Vector3 _position;
        [SerializeField] private Quaternion _rotation;
        [SerializeField] private Vector3 _scale;

        public Vector3 Position {
            get => _position;
            set => _position = value;
        }

        public Quaternion Rotation {
            get => _rotation;
            set => _rotation = value;
        }

        public Vector3 Scale {
            get => _scale;
            set => _scale = value;
        }

        public TransformRaw(Vector3 position, Quaternion rotation, Vector3 scale) {
            _position = position;
            _rotation = rotation;
            _scale = scale;
        }

        public TransformRaw(Transform transform) : this(transform.localPosition, transform.localRotation,
            transform.localScale) { }

        public void GetLocal(Transform transform) {
            _position = transform.localPosition;
            _rotation = transform.localRotation;
            _scale = transform.localScale;
        }

        public void SetLocal(Transform transform) {
            transform.localPosition = _position;
            transform.localRotation = _rotation;
            transform.localScale = _scale;
        }

        public void GetWorld(Transform transform) {
            _position = transform.position;
            _rotation = transform.rotation;
            // lossyScale is only approximate under rotated, non-uniformly scaled parents.
            _scale = transform.lossyScale;
        }

        public void SetWorld(Transform transform) {
            transform.position = _position;
            transform.rotation = _rotation;

            // Without a parent, world scale is local scale.
            if (!transform.parent) {
                transform.localScale = _scale;
                return;
            }

            // Per axis, the wanted world scale is divided by the parent's; a zero parent axis
            // keeps the raw value. Example: Scale (2,2,2) under parent (4,1,0) gives local
            // (0.5,2,2).
            var parentScale = transform.parent.lossyScale;
            transform.localScale = new Vector3(
                parentScale.x == 0 ? Scale.x : Scale.x / parentScale.x,
                parentScale.y == 0 ? Scale.y : Scale.y / parentScale.y,
                parentScale.z == 0 ? Scale.z : Scale.z / parentScale.z
            );
        }

        /// <summary>
        /// Multiplying by Identity leaves the other operand unchanged.
        /// </summary>
        public static readonly TransformRaw Identity = new TransformRaw(Vector3.zero, Quaternion.identity, Vector3.one);

        public static TransformRaw operator *(TransformRaw t1, TransformRaw t2) {
            var position = t1._position + t2._position;
            // A negative x*y product means a mirror in one of those axes, and then t2's rotation
            // is applied inverted. Example: t2 scale (-1,1,1).
            var flip = t2._scale.x * t2._scale.y < 0;
            var rotation = t1._rotation * (flip ? Quaternion.Inverse(t2._rotation) : t2._rotation);
            var scale = t1._scale;
            scale.Scale(t2._scale);

            return new TransformRaw(position, rotation, scale);
        }

        public static TransformRaw operator /(TransformRaw t1, TransformRaw t2) {
            var position = t1._position - t2._position;
            var flip = t2._scale.x * t2._scale.y < 0;
            // The flip rule mirrors the one in *, so division cancels multiplication.
            var rotation = t1._rotation * (flip ? t2._rotation : Quaternion.Inverse(t2._rotation));

            var scale = t1._scale;
            // Zero axes divide by 1 instead of 0.
            scale.Scale(new Vector3(
                t2._scale.x == 0 ? 1 : 1 / t2._scale.x,
                t2._scale.y == 0 ? 1 : 1 / t2._scale.y,
                t2._scale.z == 0 ? 1 : 1 / t2._scale.z
            ));

            return new TransformRaw(position, rotation, scale);
        }
    }
}
