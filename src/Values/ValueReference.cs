/*
 * Serializable field types that hold either a fixed inline value or a link to a shared asset, with
 * ERefType choosing which one is read. SerializedValueReference stores both slots and the mode,
 * and SetFixed and SetShared each write their slot and switch the mode.
 * ValueReference<TFixedValue, TSharedValue> requires the shared asset to implement IReference of
 * the same value type, so in shared mode reads and writes go through that asset's Value property.
 */
using System;
using Rentetor.Tools;
using Rentetor.Tools.References;
using UnityEngine;

namespace Values
{
    public abstract class ValueReference
    {
        public enum ERefType
        {
            Fixed,
            Shared,
        }
    }

    public abstract class ValueReference<TValue> : ValueReference
    {
        public abstract TValue GetValue { get; }
    }

    [Serializable]
    public abstract class SerializedValueReference<TFixedValue, TSharedValue> : ValueReference<TFixedValue> where TSharedValue : UnityEngine.Object
    {
        /// <summary>
        /// The default enum value is Fixed, so a newly serialized field reads its fixed slot.
        /// </summary>
        [SerializeField] protected ERefType _refType;
        [SerializeField] protected TFixedValue _fixedValue;
        /// <summary>
        /// Both slots keep their contents when the mode switches, so switching back restores the
        /// earlier value.
        /// </summary>
        [SerializeField] protected TSharedValue _value;
        public ERefType RefType => _refType;


        public void SetFixed(TFixedValue newValue)
        {
            _fixedValue = newValue;
            _refType = ERefType.Fixed;
        }

        public void SetShared(TSharedValue newValue)
        {
            _value = newValue;
            _refType = ERefType.Shared;
        }

        public bool TryGetSharedValue(out TSharedValue shared)
        {
            shared = _value;
            // The stored asset is output even when the result is false, for example in fixed mode
            // while an asset is still assigned.
            return _refType == ERefType.Shared && _value.IsNotNull();
        }

        private void SetShared() => _refType = ERefType.Shared;
        private void SetFixed() => _refType = ERefType.Fixed;
    }

    public abstract class ValueReference<TFixedValue, TSharedValue> : SerializedValueReference<TFixedValue, TSharedValue> where TSharedValue : ScriptableObject, IReference<TFixedValue>
    {
        public ValueReference(TFixedValue value)
        {
            // A constructed reference always starts in fixed mode with the given value.
            SetFixed(value);
        }

        public override TFixedValue GetValue
        {
            get
            {
                switch (_refType)
                {
                    case ERefType.Fixed:
                        return _fixedValue;
                    case ERefType.Shared:
                        // Shared mode with no asset reads as default, for example 0 for int,
                        // rather than falling back to the fixed slot.
                        return _value == null ? default : _value.Value;
                    default:
                        return default(TFixedValue);
                }
            }
        }

        public void SetValue(TFixedValue value)
        {
            switch (_refType)
            {
                case ERefType.Fixed:
                    // A write in fixed mode changes only this field and raises no notification.
                    _fixedValue = value;
                    break;
                case ERefType.Shared:
                    // A write in shared mode with no asset is dropped, and the fixed slot is left
                    // unchanged.
                    if (_value.IsNotNull())
                        _value.Value = value;
                    break;
            }
        }
    }
}
