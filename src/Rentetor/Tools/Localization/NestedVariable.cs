/*
 * Wraps persistent localization variables. NestedVariable<T> holds an inner IVariable, resolves
 * values through it and relays its ValueChanged as its own, subscribing to the inner variable only
 * while it has listeners itself. The Variable setter moves that subscription when the inner
 * variable is replaced. The PoolableLocalizationVariable types pair a persistent Variable<T> with
 * a static pool: Pool fetches an instance, Dispose hands it to StaticPooler.Free, and ResetElement
 * sets the value back to default.
 */
using System;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace Rentetor.Tools.Localization
{
    [System.Serializable]
    public abstract class NestedVariable<T> : IVariableValueChanged, IVariable, INestedVariable
        where T : IVariable
    {
        /// <summary>
        /// FormerlySerializedAs keeps data that was saved under the field name "_value".
        /// </summary>
        [UnityEngine.SerializeField] [UnityEngine.Serialization.FormerlySerializedAs("_value")]
        protected T _variable;
        /// <summary>
        /// Listeners of this wrapper. Whether it is null decides whether this wrapper is hooked to
        /// _variable.
        /// </summary>
        private Action<IVariable> _valueChanged;
        
        public event Action<IVariable> ValueChanged
        {
            add
            {
                // The first listener subscribes this wrapper to the inner variable, and the remove
                // accessor unsubscribes it when the delegate becomes empty.
                if (_valueChanged is null)
                {
                    RegisterVariable(_variable, true);
                }

                _valueChanged += value;
            }

            remove
            {
                _valueChanged -= value;

                if (_valueChanged is null)
                {
                    RegisterVariable(_variable, false);
                }
            }
        }

        /// <summary>
        /// Delegates to the inner variable through TryGetSourceValueRecursively. The success flag
        /// is not checked, so the out value is returned as it is.
        /// </summary>
        public object GetSourceValue(UnityEngine.Localization.SmartFormat.Core.Extensions.ISelectorInfo selector)
        {
            selector.TryGetSourceValueRecursively(Variable, out object result);
            return result;
        }
        /// <summary>
        /// Has the Action&lt;IVariable&gt; shape needed for the inner variable's ValueChanged. It
        /// drops the inner sender and reports this wrapper instead.
        /// </summary>
        void SendValueChangedEvent(IVariable variable) => SendValueChangedEvent();

        public T Variable
        {
            get => _variable;
            set
            {
                // An equal value returns early without an event. A null current value always
                // continues, so assigning null over null still raises ValueChanged.
                if (_variable is not null && _variable.Equals(value))
                {
                    return;
                }

                // With listeners present, the hook moves from the old inner variable to the new
                // one. Without listeners nothing is attached here, and the add accessor attaches
                // later.
                if (_valueChanged is not null)
                {
                    RegisterVariable(_variable, false);
                }
                _variable = value;
                if (_valueChanged is not null)
                {
                    RegisterVariable(_variable, true);
                }

                SendValueChangedEvent();
            }
        }

        IVariable INestedVariable.Variable => Variable;

        protected void SendValueChangedEvent() => _valueChanged?.Invoke(this);
        public override string ToString() => Variable?.ToString();

        protected void RegisterVariable(IVariable variable, bool toggle)
        {
            // Inner variables that cannot raise changes are ignored, and the wrapper then reports
            // only its own replacements.
            if (variable is not IVariableValueChanged changed) return;
            if (toggle)
            {
                changed.ValueChanged += SendValueChangedEvent;
            }
            else
            {
                changed.ValueChanged -= SendValueChangedEvent;
            }
        }
    }
    
    /// <summary>
    /// Non-generic base so that pooled wrappers of any value type can be held and disposed through
    /// one type.
    /// </summary>
    public abstract class PoolableLocalizationVariable : INestedVariable, IPoolable, System.IDisposable
    {
        public abstract UnityEngine.Localization.SmartFormat.PersistentVariables.IVariable Variable { get; }

        public abstract void Prepare();
        public abstract void ResetElement();

        public abstract void Dispose();
    }
    
    public class PoolableLocalizationVariable<T, TVariable> : PoolableLocalizationVariable
        where TVariable : UnityEngine.Localization.SmartFormat.PersistentVariables.Variable<T>, new()
    {
        /// <summary>
        /// Created once for each pooled instance and reused. ResetElement clears its value rather
        /// than replacing the object.
        /// </summary>
        public TVariable PersistentVariable = new();

        public override UnityEngine.Localization.SmartFormat.PersistentVariables.IVariable Variable => PersistentVariable;
        public override string ToString() => $"{PersistentVariable} (wrapped)";

        public override void Prepare() { }
        public override void ResetElement()
        {
            PersistentVariable.Value = default;
        }

        public override void Dispose()
        {
            StaticPooler.Free(this);
        }
        
        public static PoolableLocalizationVariable<T, TVariable> Pool()
            => StaticPooler<PoolableLocalizationVariable<T, TVariable>>.Get();
        /// <summary>
        /// Usage example: Pool(out var v) returns the wrapper and its variable together, so a
        /// caller sets v.Value, passes the wrapper on, and later calls Dispose to hand it back to
        /// the pool.
        /// </summary>
        public static PoolableLocalizationVariable<T, TVariable> Pool(out TVariable variable)
        {
            PoolableLocalizationVariable<T, TVariable> poolableVariableUnwrapper
                = StaticPooler<PoolableLocalizationVariable<T, TVariable>>.Get();
            variable = poolableVariableUnwrapper.PersistentVariable;
            return poolableVariableUnwrapper;
        }
    }
    /// <summary>
    /// Shortcut that uses the stock Variable&lt;T&gt; as the persistent variable.
    /// </summary>
    public class PoolableLocalizationVariable<T> : PoolableLocalizationVariable<T, Variable<T>> { }
}
