/*
 * Forwards a fill value and sets two flags from it: empty at or below 0 and full at or above 1. A
 * value of 0.5, or NaN, sets neither flag.
 */
using UnityEngine;

namespace Rentetor.Tools.ValueTarget{
	internal class FloatTargetBarView : FloatTarget{
		[SerializeField] private FloatTarget _targer;
		[SerializeField] private BoolTarget _isEmpty;
		[SerializeField] private BoolTarget _isFull;

		protected override void UpdateTarget(float value){
			_targer.SafeSetValue(value);
			_isEmpty.SafeSetValue(value <= 0);
			_isFull.SafeSetValue(value >= 1);
		}
	}
}
