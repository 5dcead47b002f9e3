/*
 * Navigable target that forwards each value it receives to a list of other navigable targets and
 * reports each of their setters as driven properties.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.Navigation;

public class NavigableTargetList : NavigableTarget {
	[SerializeField]
	private List<NavigableTarget> _targets;

	protected override void UpdateTarget(ANavigable value) {
		// A null or empty list forwards nothing.
		if(_targets.IsNullOrEmpty())
			return;
		foreach(var target in _targets) {
			target.SafeSetValue(value);
		}
	}

	public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked) {
		base.FillDrivenProperty(tracked);
		if(_targets.IsNullOrEmpty())
			return;
		foreach(var target in _targets)
			tracked.Add(target.GetDrivenPropertySetValue());
	}

	/// <summary>
	/// Rebuilds the list from components in children up to the given depth.
	/// </summary>
	private void FillTargetsInChildren(int depth = 1) {
		_targets.Clear();
		gameObject.FillComponentsInChildren(true, depth, _targets);
		// Removes this component from the list, so it never forwards values to itself.
		_targets.Remove(this);
	}
}
