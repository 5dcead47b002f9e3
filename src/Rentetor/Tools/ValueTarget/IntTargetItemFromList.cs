/*
 * Base class that treats the int as an index into a list supplied by the subclass and passes the
 * chosen item to a typed UpdateTarget.
 */
using System.Collections.Generic;
using Values;

namespace Rentetor.Tools.ValueTarget
{
	public abstract class IntTargetItemFromList<T> : IntTarget
	{
		[UnityEngine.SerializeField] private BoolValueRef _cycle = new(false);

		protected abstract IList<T> GetList();

		protected abstract void UpdateTarget(T value);
		protected sealed override void UpdateTarget(int value)
		{
			IList<T> list = GetList();
			// If cycle true
			if (_cycle && !list.IsNullOrEmpty())
				value = value.PositiveModulo(list.Count);

			UpdateTarget(list.SafeGet(value));
		}
	}
}
