/*
 * Drives a bool target to true while the navigation listener is enabled and to false when it is
 * disabled, and reports that setter as a driven property.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.Navigation;

public class NavigableTargetBool : ANavigableListener {
	[SerializeField]
	private BoolTarget _target;
	
	protected override void OnListenerEnable(NavigationContext context) {
		_target.SafeSetValue(true);
	}

	protected override void OnListenerDisable(NavigationContext context) {
		_target.SafeSetValue(false);
	}

	public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked) {
		base.FillDrivenProperty(tracked);
		
		tracked.Add(_target.GetDrivenPropertySetValue());
	}
}
