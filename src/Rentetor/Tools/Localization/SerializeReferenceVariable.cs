/*
 * A persistent variable that holds a polymorphic object serialized by reference and resolves
 * smart-string selectors against it. Setting Value to a different reference raises ValueChanged.
 * Changes inside the referenced object are not observed.
 */
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace Rentetor.Tools.Localization
{
    [System.Serializable]
    public abstract class SerializeReferenceVariable<T> : IVariableValueChanged, IVariable
        where T : class
    {
        [UnityEngine.SerializeReference] protected T _reference;
        
        private System.Action<IVariable> _valueChanged;
        
        public event System.Action<IVariable> ValueChanged
        {
            add => _valueChanged += value;
            remove => _valueChanged -= value;
        }

        public object GetSourceValue(UnityEngine.Localization.SmartFormat.Core.Extensions.ISelectorInfo selector)
        {
            selector.TryGetSourceValueRecursively(Value, out object result);
            return result;
        }

        public T Value
        {
            get => _reference;
            set
            {
                // With T limited to classes, == compares references. A new object with equal
                // content still raises the event, while assigning the same instance does not.
                if (_reference == value)
                {
                    return;
                }
                _reference = value;

                SendValueChangedEvent();
            }
        }

        protected void SendValueChangedEvent() => _valueChanged?.Invoke(this);
        public override string ToString() => Value?.ToString();
    }
}
