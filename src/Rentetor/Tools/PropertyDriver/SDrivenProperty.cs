/*
 * Names one serialized property to drive as a target object plus a property path, with a flag that
 * says whether to register it with Unity. Equality and hashing use only the target and the path.
 * Two entries that differ only in RegisterToUnity therefore count as the same, and a HashSet keeps
 * the one added first.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools.PropertyDriver
{
    public struct SDrivenProperty : IEquatable<SDrivenProperty>
    {
        UnityEngine.Object _target;
        string     _propertyPath;
        bool       _registerToUnity;

        public UnityEngine.Object Target { get => _target; private set => _target = value; }
        public string  PropertyPath    { get => _propertyPath; private set => _propertyPath = value; }
        public bool    RegisterToUnity { get => _registerToUnity; private set => _registerToUnity = value; }

        public SDrivenProperty(UnityEngine.Object target, string propertyPath, bool registerToUnity)
        {
            _target          = target;
            _propertyPath    = propertyPath;
            _registerToUnity = registerToUnity;
        }

        /// <summary>
        /// The two-argument form sets RegisterToUnity to true.
        /// </summary>
        public SDrivenProperty(UnityEngine.Object target, string propertyPath) : this(target, propertyPath, true)
        {
        }

        /// <summary>
        /// Lets callers pass a (target, path) tuple wherever an SDrivenProperty is expected, as in
        /// tracked.Add((slider, path)), with the flag set to true.
        /// </summary>
        public static implicit operator SDrivenProperty((UnityEngine.Object t, string p) tuple)
            => new SDrivenProperty(tuple.t, tuple.p);
        public static implicit operator SDrivenProperty((UnityEngine.Object t, string p, bool r) tuple)
            => new SDrivenProperty(tuple.t, tuple.p, tuple.r);

        /// <summary>
        /// Targets are compared with UnityEngine.Object's == operator, because the fields are typed
        /// as UnityEngine.Object.
        /// </summary>
        public bool Equals(SDrivenProperty other)
            => _target == other._target && _propertyPath == other._propertyPath;

        /// <summary>
        /// The name part is blank when Safe() returns null for the target.
        /// </summary>
        public override string ToString()
            => $"{_target.Safe()?.name}: \"{_propertyPath}\"";

        public override int GetHashCode()
            => HashCode.Combine(_target, _propertyPath);

        public static bool operator ==(SDrivenProperty left, SDrivenProperty right)
            => left.Equals(right);

        public static bool operator !=(SDrivenProperty left, SDrivenProperty right)
            => !(left == right);
    }
}
