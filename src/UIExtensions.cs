/*
 * Sets alpha only when IsNull reports false, and returns the group for chaining either way.
 */
using UnityEngine;

public static class UIExtensions
{
	public static CanvasGroup SafeSetAlpha(this CanvasGroup group, float alpha)
	{
		if (group.IsNull()) { return group; }
		group.alpha = alpha;
		return group;
	}
}
