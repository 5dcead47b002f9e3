/*
 * Fans each int out to every IntTarget in a list and reports each of them as driven. A null or
 * empty list makes both methods return at once.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
	public class IntTargetList : IntTarget
	{
		[SerializeField] private List<IntTarget> _targets;
		
		protected override void UpdateTarget(int value)
		{
			if(_targets.IsNullOrEmpty())
				return;
			
			foreach (IntTarget target in _targets) 
				target.SafeSetValue(value);
		}
		
		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
		{
			base.FillDrivenProperty(tracked);
			if(_targets.IsNullOrEmpty())
				return;
			
			foreach (IntTarget target in _targets) 
				tracked.Add((target, "_valueRef"));
		}
	}
}
