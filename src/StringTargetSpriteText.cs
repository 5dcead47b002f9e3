/*
 * Forwards each string this target receives to a SpriteText, which shows it unless it is empty.
 */
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.UI;

internal class StringTargetSpriteText : StringTarget
{
	[SerializeField] private SpriteText _target = default;

	protected override void UpdateTarget(string value)
	{
		_target.SafeSetText(value);
	}
}
