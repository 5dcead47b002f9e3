/*
 * Generic shared-value asset that stores one serialized value. Set assigns the value, logs it and
 * fires the change event inherited from Reference. Reset sets the type's default, and ForceUpdate
 * fires the event again without changing anything. The IReference and IVariable implementations
 * expose the same value to reference fields and to localization smart strings.
 */
using System;
using Rentetor.Tools;
using Rentetor.Tools.GUI;
using Rentetor.Tools.References;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using Object = UnityEngine.Object;

namespace Values
{
    public class Value<T> : Value, IReference<T>, IUpdateableObject, IVariable
    {
        [SerializeField] protected T _value;

        /// <summary>
        /// For value types this is always true, because a value type is never null.
        /// </summary>
        public override bool HasValue => _value != null;

        public virtual T GetValue => _value;

        public virtual void Set(T newValue)
        {
            // Logs on every Set, including resets and list edits that are passed back to Set.
            Debug.Log($"<color=red>{name}</color> SetValue <color=yellow>{newValue}</color>", this);
            _value = newValue;
            CallOnValueChanged();
        }

        public override void Reset()
        {
            Set(default(T));
        }

        public void ForceUpdate() => InvokeOnChanged();

        protected virtual void CallOnValueChanged() => InvokeOnChanged();

        T IReference<T>.Value
        {
            get => GetValue;
            set => Set(value);
        }

        object IVariable.GetSourceValue(ISelectorInfo selector)
        {
            // Smart strings receive false when no value is stored, and the stored value otherwise.
            if (!HasValue)
                return false;
            
            return GetValue;
        }
    }
}
