using Rentetor.Attributes.Drawers;
using UnityEngine;

using System;

using Object = UnityEngine.Object;


namespace Rentetor.Tools
{
    /// <summary>
    /// Override wrapper for serializable values.
    /// </summary>
    [Serializable]
    public struct SOverride<T>
    {
        [SerializeField, Tooltip("Override")]
        private bool _override;
        [SerializeField, GetParent]
        private T _value;

        public SOverride(T value)
        {
            // Building from a value always marks it as overriding, so an implicit conversion from
            // T also yields an active override.
            _override = true;
            _value = value;
        }

        /// <summary>
        /// Returns whether the base value should be overruled
        /// </summary>
        public readonly bool Override => _override;
        public readonly T Value => _value;

        /// <summary>
        /// Returns the current value.
        /// <br /><br />
        /// Returns the new value if Override is true, the provided base value otherwise
        /// </summary>
        /// <returns>
        /// Returns the new value if a new value has been specified, returns the provided base value otherwise
        /// </returns>
        public readonly T Get(T baseValue)
        {
            // With the override off, the stored value is ignored even if it is not default.
            if (!_override)
                return baseValue;
            return _value;
        }

        /// <summary>
        /// Sets the value.
        /// <br /><br />
        /// The new value will always override the default value.
        /// </summary>
        public void Set(T value)
        {
            _value = value;
            _override = true;
        }

        /// <summary>
        /// Clears the new value and sets Override to false
        /// <br /><br />
        /// Some types may be partially accessed while Override = false
        /// </summary>
        public void Clear()
        {
            _value = default;
            _override = false;
        }

        public static implicit operator SOverride<T>(T value) => new SOverride<T>(value);
        /// <summary>
        /// Converting to T without a base value gives default(T) whenever the override is off.
        /// </summary>
        public static implicit operator T(SOverride<T> value) => value.Get(default);
    }

    /// <summary>
    /// Override wrapper for serializable values.
    /// </summary>
    [Serializable, DrawChildProperty("_value", true), InlineChildProperty("Value")]
    public struct SOverrideValue<T>
    {
        [SerializeField, GetParent]
        private T _value;

        [SerializeField, GetParent]
        private SOverride<T> _override;

        public SOverrideValue(T value)
        {
            _value = value;
            // Starts with no override, so Value returns this base value until SetOverride or
            // SetValue is called with the override on.
            _override = default;
        }

        public readonly T BaseValue => _value;
        public readonly T Value => _override.Get(_value);
        public readonly SOverride<T> Override => _override;
        public readonly bool IsOverride => _override.Override;

        public void SetBase(T value)
        {
            _value = value;
        }
        public void SetOverride(T overrideValue)
        {
            // Goes through the implicit conversion from T, which switches the override on.
            _override = overrideValue;
        }
        public void SetValue(T value)
        {
            // Writes to whichever layer is currently active, so the base value stays unchanged
            // while an override is on.
            if (_override.Override)
                _override.Set(value);
            else _value = value;
        }
        public void SetOverride(SOverride<T> overrideValue)
        {
            _override = overrideValue;
        }

        public T ClearOverride(T value)
        {
            ClearOverride();
            // Drops the override and replaces the base value, so Value then equals the argument.
            return _value = value;
        }
        public T ClearOverride()
        {
            // default(SOverride<T>) has Override false, so Value falls back to the base value.
            _override = default;
            return _value;
        }

        public static implicit operator SOverrideValue<T>(T value) => new SOverrideValue<T>(value);
        public static implicit operator T(SOverrideValue<T> value) => value.Value;
    }
}
