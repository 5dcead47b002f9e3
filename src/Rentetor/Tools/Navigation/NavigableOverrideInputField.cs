/*
 * Lets an asset pick which InputSystem UI field a navigable override input uses, with Submit as
 * the fallback when no asset is set.
 */
using Rentetor.Tools.GUI;
using UnityEngine;
using UnityEngine.InputSystem.UI;

namespace Rentetor.Tools.Navigation;

public abstract class AOverrideInputFieldAsset : RentetorScriptableObject {
	public abstract InputSystemUIFields.Field Value { get; }
}

public abstract class AOverrideInputFieldAsset<TStaticField> : AOverrideInputFieldAsset where TStaticField : InputSystemUIFields.StaticField<TStaticField>, new() {
	/// <summary>
	/// Each concrete subclass names a static field type and returns that type's shared singleton.
	/// </summary>
	public override InputSystemUIFields.Field Value => InputSystemUIFields.StaticField<TStaticField>.Singleton;
}

public class NavigableOverrideInputField : ANavigableOverrideInput {
	[SerializeField]
	private AOverrideInputFieldAsset _field;

	/// <summary>
	/// Falls back to Submit both when no asset is assigned and when the asset's Value is null.
	/// </summary>
	protected override InputSystemUIFields.Field Field => _field.Safe()?.Value ?? InputSystemUIFields.Submit.Singleton;
}
