/*
 * Pushes a navigation group automatically instead of on an input. A trigger is attempted when the
 * listener is enabled, when the receiver reference changes and when the receiver's interactability
 * changes. CanTrigger lets it through only with a context and a receiver that is registered, not
 * already in the context and interactable. Trigger then unwinds earlier stack entries or pushes
 * the current selection, pushes this listener and selects the receiver. While on the stack, moves
 * are swallowed, and cancel or loss of receiver interactability closes the group. As an INavigable
 * it reports the receiver's gameObject, activity and interactability.
 */
namespace Rentetor.Tools.Navigation
{
    using System.Collections.Generic;
    using UnityEngine;
    using Rentetor.Tools.ValueTarget;
    using Rentetor.Tools.PropertyDriver;
    using Values;

    [ExecuteAlways]
    public class NavigableGroupPushListener : ANavigableListener, INavigableExcludeFromGroup, INavigable, INavigableUpdate, INavigableCancel, INavigableMove
    {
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
        GameObject                                  INavigable.gameObject => _receiver.SafeGetOrDefault()?.gameObject ?? gameObject;

        protected override void                     OnListenerEnable(NavigationContext context)
        {
            // Registration must come first, because CanTrigger reads _registeredReceiver, which
            // ListenValueRef fills.
            RegisterReceiver(context, true);
            TryTrigger(context);
        }

        protected override void                     OnListenerDisable(NavigationContext context)
        {
            // Disabling only drops the receiver callbacks; it does not pop an open group.
            RegisterReceiver(context, false);
        }

        protected void                              RegisterReceiver(NavigationContext context, bool toggle)
        {
            _receiver.ListenValueRef(this, OnInteractionChangeCallback, OnReceiverChangeCallback, ref _registeredReceiver, ref _registeredReference, toggle);
            _receiverTarget.SafeSetValueIfChange(_receiver);
        }

        protected bool                              TryTrigger(NavigationContext context)
        {
            if (CanTrigger(context) == false)
            {
                return false;
            }

            Trigger(context);
            return true;
        }
        
        protected bool                              CanTrigger(NavigationContext context)
        {
            // The Contains check stops a receiver already in the context from being pushed again
            // by repeated change callbacks.
            if (context == null || _registeredReceiver.IsNull() == true || context.Contains(_registeredReceiver) == true)
            {
                return false;
            }

            return _registeredReceiver.IsInteractable;
        }

        /// <summary>
        /// Public and unguarded: it does not call CanTrigger or context.Use itself, so callers must
        /// check first if they need to.
        /// </summary>
        public void Trigger(NavigationContext context)
        {
                ANavigable receiver = _receiver.SafeGetOrDefault();
                ANavigable value = GetValue();

            if (_popPrevious == true)
            {
                // If the value is already stacked, pop either the value itself (when _popGroup is
                // set) or the listener that StackContains reported for it. Otherwise keep popping
                // until Pop hands back null.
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
                // to it.
                context.Push(context.Selected);
            }

            context.Push(this);
            context.Select(receiver);
            // This re-publishes the receiver and runs TryTrigger again, which acts only if
            // CanTrigger passes.
            OnReceiverChange();
        }

        public void OnUpdate(NavigationContext context)
        {
            // Only acts while in the context, and closes the group once the receiver is no longer
            // interactable.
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
            // Closing requires winning the context. A failed Use leaves the stack and selection
            // untouched.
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
                // falls through to the popped listener.
                if (context.Select(value) == true)
                {
                    OnReceiverChange();
                    return;
                }
            }
            else
            {
                // Without _popPrevious this pops one more entry, which is where Trigger pushed the
                // previous selection.
                context.Pop(out listener);
            }

            context.Select(listener);
            // OnReceiverChange runs TryTrigger again. The group reopens only if the receiver is
            // still interactable and no longer in the context.
            OnReceiverChange();
        }

        public override void                        FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            tracked.Add(_receiverTarget.GetDrivenPropertySetValue());
        }

        private void OnReceiverChange()
        {
            // The receiver is published even when there is no context to trigger in.
            _receiverTarget.SafeSetValueIfChange(_receiver);

            if (Context == null)
            {
                return;
            }

            TryTrigger(Context);
        }

        private void OnInteractionChange()
        {
            // Unlike OnReceiverChange, this does not re-publish the receiver, because only its
            // interactability changed.
            if (Context == null)
            {
                return;
            }

            TryTrigger(Context);
        }
    }
}
