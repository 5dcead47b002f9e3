/*
 * Asset holding a navigable, plus a serializable value that takes it either directly or through
 * such an asset.
 */
using Rentetor.Tools.References;
using UnityEngine;
using Values;

namespace Rentetor.Tools.Navigation;

[CreateAssetMenu(fileName = "NavigableReference", menuName = "Rentetor/Navigation/NavigableReference")]
public class NavigableReference : Reference<ANavigable> { }

[System.Serializable]
public class NavigableValueRef : ValueReference<ANavigable, NavigableReference> {
	public NavigableValueRef(ANavigable value) : base(value) { }

	/// <summary>
	/// Converts to the resolved navigable, or the default when it cannot be resolved.
	/// </summary>
	public static implicit operator ANavigable(NavigableValueRef valueRef) => valueRef.SafeGetOrDefault();
}
