/*
 * Binds the generic value target to navigable values, their reference asset and their value
 * reference type.
 */
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.Navigation;

[AddComponentMenu("Rentetor/Navigation/NavigableTarget")]
public abstract class NavigableTarget : ValueTarget<
	ANavigable,
	NavigableReference,
	NavigableValueRef
> { }
