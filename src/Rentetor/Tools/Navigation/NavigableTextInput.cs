/*
 * Navigable wrapper for a TextMeshPro input field that also asks a platform text-input service for
 * a text entry when no keyboard is available. Navigation submit enters editing, while cancel and
 * deselect leave it, each only if the context lets this component use the event. When the field is
 * selected and no enabled keyboard is present, the platform is asked for text input, and its
 * callbacks write the text back to the field and end editing. Interaction changes from a
 * UIInteractable on the same object raise navigation changes, so navigation can update.
 */
using System;
using Rentetor.Tools.GUI;
using Rentetor.Tools.Inputs;
using Rentetor.Tools.Platforms;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Navigation;

[DisallowMultipleComponent]
public class NavigableTextInput : ANavigable, TextInputPlatform.ITextInputRequest, INavigable, INavigableUpdate, INavigableSubmit, INavigableCancel, INavigableSelect, INavigableDeselect, INavigableSuspend, INavigableResume, INavigableMove {
	[SerializeField]
	private TextInputPlatform _textInputPlatform;
	
	[SerializeField]
	private TMP_InputField _inputField;

	[NonSerialized]
	private bool _isSelected;
	[NonSerialized]
	private bool _isSubmitDown;
	[NonSerialized]
	private bool _isCancelDown;
	
	private Action<bool> _onInteractionChangeCallback;

	private UIInteractable _interactable;
	private Action<bool> OnInteractionChangeCallback => _onInteractionChangeCallback ??= OnInteractionChange;
	/// <summary>
	/// Reuses an existing UIInteractable or adds one the first time it is read, so the property
	/// never returns null.
	/// </summary>
	private UIInteractable Interactable => _interactable ??= TryGetComponent<UIInteractable>(out var interactable) ? interactable : gameObject.AddComponent<UIInteractable>();

	public override bool IsInteractable => Interactable.AllowInteraction && isActiveAndEnabled;

	protected override void OnEnable() {
		base.OnEnable();
		// Subscribes before notifying, so the navigation change already sees the component as
		// registered.
		Register(true);
		OnNavigationChange();
	}

	protected override void OnCanvasGroupChanged() {
		base.OnCanvasGroupChanged();
		OnNavigationChange();
	}

	public void OnTransformChanged() {
		base.OnRectTransformDimensionsChange();
		OnNavigationChange();
	}

	protected override void OnDisable() {
		Register(false);
		base.OnDisable();
		OnNavigationChange();
	}

	public void OnSelect(NavigationContext context) {
		_isSelected = true;
		_isSubmitDown = false;
	}

	public void OnSubmit(NavigationContext context) {
		_isSelected = true;
		_isSubmitDown = true;
		// Editing starts only when the context lets this component use the submit; the selection
		// flags are updated either way.
		if(!context.Use())
			return;
		EnterEdit();
	}

	private UnityEngine.Events.UnityAction<string> _onTMPStartEditCallback;
	/// <summary>
	/// These cached delegates let Register remove exactly the instances it added.
	/// </summary>
	private UnityEngine.Events.UnityAction<string> OnTMPStartEditCallback => _onTMPStartEditCallback ??= OnTMPStartEdit;
	private UnityEngine.Events.UnityAction<string> _onTMPSubmitCallback;
	private UnityEngine.Events.UnityAction<string> OnTMPSubmitCallback => _onTMPSubmitCallback ??= OnTMPSubmit;
	private UnityEngine.Events.UnityAction<string> _onTMPEndEditCallback;
	private UnityEngine.Events.UnityAction<string> OnTMPEndEditCallback => _onTMPEndEditCallback ??= OnTMPEndEdit;
	public void OnCancel(NavigationContext context) {
		if(!context.Use())
			return;
		CancelEdit();
	}
	public void OnUpdate(NavigationContext context) { }
	public void OnDeselect(NavigationContext context) {
		_isSelected = false;
		_isSubmitDown = false;
		// Leaving the element ends editing only when the context grants use of the event.
		if(!context.Use())
			return;
		CancelEdit();
	}
	public void OnMove(NavigationContext context) { }
	public void OnSuspend(NavigationContext context) { }
	public void OnResume(NavigationContext context) { }

	/// <summary>
	/// Returns the field's current text, or null when no field is assigned.
	/// </summary>
	public string PlaceholderText => _inputField.Safe()?.text;
	/// <summary>
	/// Zero when no field is assigned.
	/// </summary>
	public int MaxChars => _inputField.Safe()?.characterLimit ?? 0;
	public Rect ScreenRect => transform.GetWorldRect();

	private TextInputPlatform.ITextInput _textInput;

	public void OnChange(string text) {
		if(_inputField.IsNull())
			return;
		// Called by the platform service as text changes; the field mirrors it.
		_inputField.text = text;
	}
	public void OnSubmit(string text) {
		_inputField.text = text;
		SubmitEdit();
	}
	
	public void OnCancel(string text) {
		CancelEdit();
	}
	public bool TryValidateText(string text, out string result) {
		// Accepts any text unchanged.
		result = text;
		return true;
	}
	
	private void EnterEdit() {
		_inputField.ActivateInputField();
	}
	
	private void SubmitEdit() {
		ReleaseEdit();
	}
	
	private void CancelEdit() {
		ReleaseEdit();
	}

	private void OnTMPStartEdit(string text) {
		// With an added and enabled keyboard, the field is left to normal typing and no platform
		// request is made.
		if(Inputs.InputSystemUtilities.TryGetDevice<Keyboard>(out var keyboard) && keyboard.added && keyboard.enabled)
			return;
		if(_textInputPlatform.IsNotNull()) {
			// The returned handle is kept in _textInput; with no platform assigned, nothing
			// happens.
			_textInputPlatform.TryRequestTextInput(this, out _textInput);
			return;
		}
	}
	private void OnTMPSubmit(string text) {
		ReleaseEdit();
	}
	private void OnTMPEndEdit(string text) {
		ReleaseEdit();
	}
	
	private void ReleaseEdit(){
		_inputField.Safe()?.DeactivateInputField();
	}
	
	private void Register(bool toggle) {
		if(toggle)
			Interactable.OnInteractionChanged += OnInteractionChangeCallback;
		else
			Interactable.OnInteractionChanged -= OnInteractionChangeCallback;
		// Interaction changes are tracked even without an input field; only the TMP events need
		// one.
		if(_inputField.IsNull())
			return;
		_inputField.onSelect.Listen(OnTMPStartEditCallback, toggle);
		_inputField.onSubmit.Listen(OnTMPSubmitCallback, toggle);
		_inputField.onEndEdit.Listen(OnTMPEndEditCallback, toggle);
	}

	private void OnInteractionChange(bool isInteractable) {
		OnNavigationChange();
	}
}
