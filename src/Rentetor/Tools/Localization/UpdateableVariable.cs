/*
 * A persistent variable around a value that reports its own updates through IUpdateable. While
 * ValueChanged has listeners, a single cached callback is registered on the value, and that
 * registration moves when Value is replaced. ValueChanged is raised both for replacements and for
 * updates that the value reports, such as a LocalizationUpdateableSource calling its update
 * callback.
 */
using System;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using Rentetor.Tools.GUI;

namespace Rentetor.Tools.Localization
{
    [System.Serializable]
    public abstract class UpdateableVariable<T> : IVariableValueChanged, IVariable
        where T : IUpdateable
    {
        [UnityEngine.SerializeField] [UnityEngine.Serialization.FormerlySerializedAs("_value")]
        protected T _value;
        private Action<IVariable> _valueChanged;
        
        /// <summary>
        /// Cached so that registering and unregistering reuse one delegate instance instead of
        /// creating a new one on each call.
        /// </summary>
        private Action _onChangeCallback;
        
        
        private Action OnChangeCallback => _onChangeCallback ??= OnChange;
        
        public event Action<IVariable> ValueChanged
        {
            add
            {
                // The first listener registers the update callback on _value, and the remove
                // accessor unregisters it once the delegate is empty.
                if (_valueChanged is null)
                {
                    RegisterVariable(_value, true);
                }

                _valueChanged += value;
            }

            remove
            {
                _valueChanged -= value;

                if (_valueChanged is null)
                {
                    RegisterVariable(_value, false);
                }
            }
        }

        public object GetSourceValue(UnityEngine.Localization.SmartFormat.Core.Extensions.ISelectorInfo selector)
        {
            selector.TryGetSourceValueRecursively(Value, out object result);
            return result;
        }

        public T Value
        {
            get => _value;
            set
            {
                // An equal value returns early without an event. A null current value always
                // continues.
                if (_value is not null && _value.Equals(value))
                {
                    return;
                }

                // With listeners present, the callback is unregistered from the old value and
                // registered on the new one, so updates from a replaced value stop arriving.
                if (_valueChanged is not null)
                {
                    RegisterVariable(_value, false);
                }
                _value = value;
                if (_valueChanged is not null)
                {
                    RegisterVariable(_value, true);
                }

                SendValueChangedEvent();
            }
        }
        public override string ToString() => Value?.ToString();

        protected void RegisterVariable(T value, bool toggle)
        {
            // A null value is skipped by the null-conditional call.
            value?.RegisterUpdateCallback(OnChangeCallback, toggle);
        }

        protected void SendValueChangedEvent() => _valueChanged?.Invoke(this);
        private void OnChange() => SendValueChangedEvent();

    }
}
