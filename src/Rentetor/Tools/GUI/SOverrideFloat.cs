/*
 * Holds an optional non-negative float in one serialized field, where a negative value means "no
 * override". Turning IsOverride on starts the value at 0, and turning it off stores -1.
 */
using System;
using UnityEngine;

#nullable enable
namespace Rentetor.Tools.GUI
{
	[Serializable]
	public struct SOverrideFloat
	{
		[SerializeField] private float _value;

		public bool IsOverride
		{
			get => _value >= 0;
			set
			{
				if (IsOverride == value)
					return;

				if (value)
					_value = 0;
				else
					_value = -1;
			}
		}

		public float Value
		{
			get => _value;
			set
			{
				if (value >= 0)
					_value = value;
				else
					_value = -1;
			}
		}

		public SOverrideFloat(float value)
		{
			_value = value;
		}

		public bool TrySetValue(float value)
		{
			var diff = value != _value;
			_value = value;
			return diff;
		}

		/// <summary>
		/// Caps the argument by the override when one is set. For example, with Value 4, Max(10)
		/// gives 4, and with no override Max(10) gives 10.
		/// </summary>
		public float Max(float value)
		{
			return IsOverride ? Mathf.Min(value, Value) : value;
		}

		public static implicit operator float(SOverrideFloat value)
		{
			return value.Value;
		}
	}
}
