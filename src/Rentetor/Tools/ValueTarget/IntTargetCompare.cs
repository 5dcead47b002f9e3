/*
 * Compares the incoming int with a value read from an IntTargetGetter, using the chosen operator,
 * and sends the bool result to a BoolTarget. While enabled, it subscribes to that getter, so a
 * change on the compared side also re-runs the comparison. EIntComparerExtensions holds the
 * operator switch.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
	public class IntTargetCompare : IntTarget
	{
		public enum EIntComparer
		{
			Equals,
			NotEquals,
			LessOrEquals,
			Less,
			GreaterOrEquals,
			Greater
		}

		[SerializeField] private EIntComparer _comparer;

		[SerializeField] private IntTargetGetter _compare;

		[SerializeField] private BoolTarget _target;

		private Action<int> _onGetterChangeCallback;
		/// <summary>
		/// Built once and reused, so registering and unregistering pass the same delegate. It
		/// ignores the getter's value because CheckCondition reads it again.
		/// </summary>
		private Action<int> OnGetterChangeCallback => _onGetterChangeCallback ?? (_onGetterChangeCallback = compare =>
		{
			OnValueChanged();
		});

		protected override void OnAfterOnEnable()
		{
			base.OnAfterOnEnable();
			
			Register(true);
		}
		protected override void OnBeforeOnDisable()
		{
			base.OnBeforeOnDisable();
			
			// Unsubscribes on disable, so a disabled instance no longer reacts to the getter.
			Register(false);
		}
		
		protected override void UpdateTarget(int value)
		{
			_target.SafeSetValue(CheckCondition(value));
		}

		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
		{
			base.FillDrivenProperty(tracked);
			
			tracked.Add((_target, "_valueRef"));
		}

		private bool CheckCondition(int value)
		{
			// The compared value is read fresh on every update rather than cached.
			int compare = _compare.SafeGetValue();
			return _comparer.Compare(value, compare);
		}

		private void Register(bool toggle)
		{
			_compare.SafeRegister(this, OnGetterChangeCallback, toggle);
		}
	}
	public static class EIntComparerExtensions
	{
		/// <summary>
		/// The incoming value is the left operand. For example, value 3 with compare 5 under Less
		/// gives true. An unknown enum value yields false.
		/// </summary>
		public static bool Compare(this IntTargetCompare.EIntComparer comparer, int value, int compare)
		{
			return comparer switch
			{
				IntTargetCompare.EIntComparer.Equals => value == compare,
				IntTargetCompare.EIntComparer.NotEquals => value != compare,
				IntTargetCompare.EIntComparer.LessOrEquals => value <= compare,
				IntTargetCompare.EIntComparer.Less => value < compare,
				IntTargetCompare.EIntComparer.GreaterOrEquals => value >= compare,
				IntTargetCompare.EIntComparer.Greater => value > compare,
				_ => false
			};
		}
	}
}
