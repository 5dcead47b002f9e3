/*
 * Writes each int into an IntValue through SafeSet.
 */
using UnityEngine;
using Values;

namespace Rentetor.Tools.ValueTarget
{
	public class IntTargetValue : IntTarget
	{
		[UnityEngine.SerializeField] private IntValue _target;

		protected override void UpdateTarget(int value)
		{
			_target.SafeSet(value);
		}
	}
}
