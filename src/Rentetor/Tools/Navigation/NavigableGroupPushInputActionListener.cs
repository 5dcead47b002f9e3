/*
 * Pushes a navigation group when an input action fires. OnInput consumes the context, then either
 * unwinds earlier stack entries or pushes the current selection, and finally pushes itself and
 * selects the receiver. As an INavigable it stands in for the receiver: its gameObject, activity
 * and interactability all come from the receiver. While it is on the stack it swallows moves, and
 * it closes the group on cancel or when the receiver stops being interactable. TryListen keeps the
 * receiver registration current and returns true only when a context exists and the receiver is
 * set, not yet in the context and interactable. The bound action is mirrored into _target only
 * while input is enabled.
 */
namespace Rentetor.Tools.Navigation
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.InputSystem;
    using Rentetor.Tools.Inputs;
    using Rentetor.Tools.ValueTarget;
    using Rentetor.Tools.PropertyDriver;
    using Values;

    [ExecuteAlways]
    public class NavigableGroupPushInputActionListener : ANavigableInputActionListener, INavigableExcludeFromGroup, INavigable, INavigableUpdate, INavigableCancel, INavigableMove
    {
        /// <summary>
        /// Set to the listened action in OnInputEnable and cleared to null in OnInputDisable.
        /// </summary>
        [SerializeField] private InputActionTarget  _target;
        [SerializeField] private NavigableValueRef  _receiver;
        [SerializeField] private NavigableTarget    _receiverTarget;
        [SerializeField] private BoolValueRef       _popPrevious;
        [SerializeField] private BoolValueRef       _popGroup;

        private NavigableReference                  _registeredReference;
        private ANavigable                          _registeredReceiver;
        private System.Action                       _onInteractionChangeCallback;
        private System.Action                       _onReceiverChangeCallback;

        private System.Action                       OnInteractionChangeCallback => _onInteractionChangeCallback ?? (_onInteractionChangeCallback = OnInteractionChange);
        private System.Action                       OnReceiverChangeCallback => _onReceiverChangeCallback ?? (_onReceiverChangeCallback = OnReceiverChange);
        public bool                                 IsInteractable => _receiver.SafeGetOrDefault()?.IsInteractable ?? false;

        bool                                        INavigable.IsActive() => _receiver.SafeGetOrDefault()?.IsActive() ?? false;
        /// <summary>
        /// Falls back to this component's own gameObject when no receiver is set.
        /// </summary>
        GameObject                                  INavigable.gameObject => _receiver.SafeGetOrDefault()?.gameObject ?? gameObject;

        protected override bool                     TryListen(NavigationContext context, InputAction input, bool toggle)
        {
            // Keeps the receiver's interaction and reference-change callbacks registered or
            // unregistered according to toggle, then publishes the receiver.
            _receiver.ListenValueRef(this, OnInteractionChangeCallback, OnReceiverChangeCallback, ref _registeredReceiver, ref _registeredReference, toggle);
            _receiverTarget.SafeSetValueIfChange(_receiver);

            if (context == null || _registeredReceiver.IsNull() == true || context.Contains(_registeredReceiver) == true)
            {
                return false;
            }

            return _registeredReceiver.IsInteractable;
        }

        public override void                        OnInputEnable(NavigationContext context, InputAction input)
        {
            _target.SafeSetValueRef(_inputAction);
        }

        public override void                        OnInput(NavigationContext context)
        {
            // The receiver and the value are read before the context is consumed. Nothing below
            // runs unless this input wins the Use.
            ANavigable receiver = _receiver.SafeGetOrDefault();
            ANavigable value = GetValue();

            if (context.Use() == false)
            {
                return;
            }

            if (_popPrevious == true)
            {
                // If the value is already stacked, pop either the value itself (when _popGroup is
                // set) or the listener that StackContains reported for it.
                if(value.IsNotNull() == true && context.StackContains(value, out var listener) == true)
                {
                    if (_popGroup == true)
                    {
                        context.Pop(value);
                    }
                    else
                    {
                        context.Pop(listener);
                    }
                }
                else
                {
                    // With no stacked value, the loop keeps popping until Pop hands back null.
                    do
                    {
                        context.Pop(out listener);
                    }
                    while (listener != null);
                }
            }
            else
            {
                // Without popping, the current selection is pushed so that CloseGroup can return
                // to it later.
                context.Push(context.Selected);
            }

            // This listener goes on top before the receiver is selected; CloseGroup later pops
            // back to this entry.
            context.Push(this);
            context.Select(receiver);
            OnReceiverChange();
        }

        public void OnUpdate(NavigationContext context)
        {
            // Only acts while in the context, and closes the group as soon as the receiver stops
            // being interactable.
            if (context.Contains(this) == false)
            {
                return;
            }

            if (IsInteractable == true)
            {
                return;
            }
            
            CloseGroup(context);
        }

        public void OnMove(NavigationContext context)
        {
            if (context.StackContains(this) == false)
            {
                return;
            }

            // Moves are consumed while this group is stacked, so navigation cannot leave it.
            context.Use();
        }

        public void OnCancel(NavigationContext context)
        {
            if (context.StackContains(this) == false)
            {
                return;
            }

            CloseGroup(context);
        }

        private void CloseGroup(NavigationContext context)
        {
            if (context.Use() == false)
            {
                return;
            }

            // Pop(this) returns the entry that is selected if the value path below does not finish
            // the close.
            INavigable listener = context.Pop(this);
            ANavigable value = GetValue();

            if (_popPrevious == true && value.IsNotNull() == true)
            {
                if (context.StackContains(value) == true)
                {
                    context.Pop(value);
                }

                // When the value can be selected, the close ends here. If selection fails, control
                // falls through to select the popped listener.
                if (context.Select(value) == true)
                {
                    OnReceiverChange();
                    return;
                }
            }
            else
            {
                // Without _popPrevious this pops one more entry, which is where OnInput pushed the
                // previous selection, and that entry is selected.
                context.Pop(out listener);
            }

            context.Select(listener);
            OnReceiverChange();
        }

        public override void OnInputDisable(NavigationContext context, InputAction input)
        {
            _target.SafeSetValueRef(null);
        }

        public override void                        FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            tracked.Add(_target.GetDrivenPropertySetValueRef());
            tracked.Add(_receiverTarget.GetDrivenPropertySetValue());
        }

        private void OnInteractionChange()
        {
            OnReceiverChange();
        }
    }
}
