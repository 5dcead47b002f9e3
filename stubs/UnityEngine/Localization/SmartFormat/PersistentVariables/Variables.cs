// Stand-in for UnityEngine.Localization.SmartFormat.PersistentVariables (Unity's Localization package):
// variables a Smart String reads by name, the change notification that refreshes the strings using
// them, groups of named variables, and the typed variables the project uses.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace UnityEngine.Localization.SmartFormat.PersistentVariables
{
    /// <summary>A value a Smart String can read through a selector.</summary>
    public interface IVariable
    {
        object GetSourceValue(ISelectorInfo selector);
    }

    /// <summary>A variable that says when its value changes, so the strings using it refresh.</summary>
    public interface IVariableValueChanged : IVariable
    {
        event Action<IVariable> ValueChanged;
    }

    /// <summary>Named variables, looked up by selector text.</summary>
    public interface IVariableGroup
    {
        bool TryGetValue(string key, out IVariable value);
    }

    /// <summary>A variable holding a value of type T; setting a different value raises ValueChanged.</summary>
    [Serializable]
    public class Variable<T> : IVariableValueChanged
    {
        [SerializeField] private T _value;

        public event Action<IVariable> ValueChanged;

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value))
                {
                    return;
                }

                _value = value;
                ValueChanged?.Invoke(this);
            }
        }

        public object GetSourceValue(ISelectorInfo selector) => Value;

        public override string ToString() => Value?.ToString() ?? string.Empty;
    }

    [Serializable]
    public class BoolVariable : Variable<bool>
    {
    }

    [Serializable]
    public class IntVariable : Variable<int>
    {
    }

    [Serializable]
    public class FloatVariable : Variable<float>
    {
    }

    [Serializable]
    public class StringVariable : Variable<string>
    {
    }
}
