/*
 * Supplies a pooled value-changed trigger for smart-string variables, which subscribes to its
 * source only while someone listens. The first handler added to ValueChanged protects the instance
 * in the pool and registers the variable. Removing the last handler unregisters it, drops the
 * protection and returns the instance to the pool. The closed generic subclass drives this for
 * IUpdateable values through their update callback.
 */
using System;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace Rentetor.Tools.Localization
{
	using GUI;

	public abstract class PoolableLocalizationUpdateableTrigger<TVariable, TPoolable> : IVariableValueChanged, IPoolable, IDisposable where TPoolable : PoolableLocalizationUpdateableTrigger<TVariable, TPoolable>, new()
	{
		private Pooler<TPoolable>.SProtect _protect = default;
		private TVariable variable;
		public TVariable Variable { get => variable; protected set => variable = value; }

		private Action<IVariable> _valueChanged = null;

		public event Action<IVariable> ValueChanged
		{
			add
			{
				if (value is null) return;

				if (_valueChanged is null)
				{
					// The protection handle is kept so the removal of the last handler can release
					// it.
					_protect = StaticPooler.Protect((TPoolable)this);
					RegisterVariable(variable, true);
				}

				_valueChanged += value;
			}
			remove
			{
				if (value is null) return;

				_valueChanged -= value;

				if (_valueChanged is null)
				{
					RegisterVariable(variable, false);
					_protect.Dispose();
					Dispose();
				}
			}
		}

		protected abstract void RegisterVariable(TVariable variable, bool toggle);

		#region IVariableMethods

		public object GetSourceValue(ISelectorInfo selector)
		{
			// The value is read from Variable, not from the selector's current value.
			selector.TryGetSourceValueRecursively(Variable, out var result);
			return result;
		}
		#endregion

		public void CallOnChange()
		{
			_valueChanged?.Invoke(this);
			// After notifying, the trigger is handed back to the pool.
			Dispose();
		}

		#region IPoolable

		public void Prepare() { }

		/// <summary>
		/// This clears the variable and every handler, so a reused instance starts with no
		/// subscribers.
		/// </summary>
		public virtual void ResetElement()
		{
			Variable = default;
			_valueChanged = null;
		}

		public void Dispose() => StaticPooler.Free((TPoolable)this);
		#endregion IPoolable
	}

	internal sealed class PoolableLocalizationUpdateableTrigger<T> : PoolableLocalizationUpdateableTrigger<T, PoolableLocalizationUpdateableTrigger<T>>
		where T : IUpdateable
	{
		private Action _delegate;
		/// <summary>
		/// The delegate is created once and reused for both registering and unregistering.
		/// </summary>
		private Action Delegate => _delegate ??= CallOnChange;

		protected override void RegisterVariable(T variable, bool toggle)
		{
			variable?.RegisterUpdateCallback(Delegate, toggle);
		}

		public static PoolableLocalizationUpdateableTrigger<T> Get(T variable)
		{
			var trigger = StaticPooler<PoolableLocalizationUpdateableTrigger<T>>.Get();
			trigger.Variable = variable;
			return trigger;
		}
	}
}
