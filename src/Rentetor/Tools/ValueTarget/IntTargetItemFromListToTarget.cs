/*
 * Takes its list from a serialized field and sends each chosen item to one typed target, so a
 * subclass decides only how an item is written. The target's "_valueRef" is reported as driven.
 * IntTargetItemValueRefFromList handles lists of value references by writing each referenced value
 * into a matching ValueTarget.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using Values;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
	public abstract class IntTargetItemFromListToTarget<TInput, TTarget> : IntTargetItemFromList<TInput> where TTarget : ValueTarget
	{
		[UnityEngine.SerializeField] private List<TInput> _list;
		[UnityEngine.SerializeField] private TTarget _target;

		protected abstract void UpdateTarget(TInput value, TTarget target);
		protected sealed override IList<TInput> GetList() => _list;
		protected sealed override void UpdateTarget(TInput value) => UpdateTarget(value, _target);
		
		
		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
		{
			base.FillDrivenProperty(tracked);
			
			tracked.Add((_target, "_valueRef"));
		}
	}

	public class IntTargetItemValueRefFromList<TInput, TInputValueRef, TTarget> : IntTargetItemFromListToTarget<TInputValueRef, TTarget> where TInputValueRef : ValueReference<TInput> where TTarget : ValueTarget<TInput>
	{
		protected override void UpdateTarget(TInputValueRef value, TTarget target)
		{
			// Reads the referenced value with SafeGetOrDefault before handing it to the target.
			target.SafeSetValue(value.SafeGetOrDefault());
		}
	}
}
