/*
 * Holds one cached delegate for each navigation interface, ready for a generic message dispatcher.
 * Most of them pass a NavigationContext on to the matching handler method (suspend, update,
 * resume, select, deselect, move, tab, submit, cancel, input-field change, input, pop and push).
 * The last two use InterfaceMessage.MessageFunction and call their handler with no context. Each
 * delegate is created once in a static field, so every dispatch reuses the same instance.
 */
using Rentetor.Tools.Pool;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Navigation
{
    public static class NavigationInterfaceMessage
    {
        /// <summary>
        /// The in modifier makes the delegate contravariant. A MessageFunction for a base interface
        /// can therefore be used where one for a derived interface is expected.
        /// </summary>
        public delegate void MessageFunction<in TInterface>(TInterface handler, NavigationContext context);
        
        /// <summary>
        /// Each Execute overload has the same name, and the field's delegate type decides which
        /// overload binds to it.
        /// </summary>
        private static readonly MessageFunction<INavigableSuspend> _navigationSuspend = Execute;
        private static void Execute(INavigableSuspend handler, NavigationContext context) => handler.OnSuspend(context);
        public static MessageFunction<INavigableSuspend> NavigationSuspend => _navigationSuspend;
        
        private static readonly MessageFunction<INavigableUpdate> _navigationUpdate = Execute;
        private static void Execute(INavigableUpdate handler, NavigationContext context) => handler.OnUpdate(context);
        public static MessageFunction<INavigableUpdate> NavigationUpdate => _navigationUpdate;
        
        private static readonly MessageFunction<INavigableResume> _navigationResume = Execute;
        private static void Execute(INavigableResume handler, NavigationContext context) => handler.OnResume(context);
        public static MessageFunction<INavigableResume> NavigationResume => _navigationResume;
        
        /// <summary>
        /// Select and deselect map to OnSelect and OnDeselect with the same context, so a
        /// dispatcher can send both halves of a selection change with one signature.
        /// </summary>
        private static readonly MessageFunction<INavigableSelect> _navigationSelect = Execute;
        private static void Execute(INavigableSelect handler, NavigationContext context) => handler.OnSelect(context);
        public static MessageFunction<INavigableSelect> NavigationSelect => _navigationSelect;
        
        private static readonly MessageFunction<INavigableDeselect> _navigationDeselect = Execute;
        private static void Execute(INavigableDeselect handler, NavigationContext context) => handler.OnDeselect(context);
        public static MessageFunction<INavigableDeselect> NavigationDeselect => _navigationDeselect;
        
        /// <summary>
        /// Move and tab are separate messages, so a handler can implement only INavigableMove (as
        /// the text links group does) and ignore tab.
        /// </summary>
        private static readonly MessageFunction<INavigableMove> _navigationMove = Execute;
        private static void Execute(INavigableMove handler, NavigationContext context) => handler.OnMove(context);
        public static MessageFunction<INavigableMove> NavigationMove => _navigationMove;
        
        private static readonly MessageFunction<INavigableTab> _navigationTab = Execute;
        private static void Execute(INavigableTab handler, NavigationContext context) => handler.OnTab(context);
        public static MessageFunction<INavigableTab> NavigationTab => _navigationTab;
        
        private static readonly MessageFunction<INavigableSubmit> _navigationSubmit = Execute;
        private static void Execute(INavigableSubmit handler, NavigationContext context) => handler.OnSubmit(context);
        public static MessageFunction<INavigableSubmit> NavigationSubmit => _navigationSubmit;
        
        private static readonly MessageFunction<INavigableCancel> _navigationCancel = Execute;
        private static void Execute(INavigableCancel handler, NavigationContext context) => handler.OnCancel(context);
        public static MessageFunction<INavigableCancel> NavigationCancel => _navigationCancel;
        
        private static readonly MessageFunction<INavigationInputFieldChange> _navigationInputFieldChange = Execute;
        private static void Execute(INavigationInputFieldChange handler, NavigationContext context) => handler.OnInputFieldChange(context);
        public static MessageFunction<INavigationInputFieldChange> NavigationInputFieldChange => _navigationInputFieldChange;
        
        /// <summary>
        /// The input message targets INavigableInputListener.OnInput, so the delegate name and the
        /// interface name differ here.
        /// </summary>
        private static readonly MessageFunction<INavigableInputListener> _navigationInput = Execute;
        private static void Execute(INavigableInputListener handler, NavigationContext context) => handler.OnInput(context);
        public static MessageFunction<INavigableInputListener> NavigationInput => _navigationInput;
        
        /// <summary>
        /// Pop and push are aimed at group handlers, INavigableGroupPop and INavigableGroupPush,
        /// not at single navigables.
        /// </summary>
        private static readonly MessageFunction<INavigableGroupPop> _navigationPop = Execute;
        private static void Execute(INavigableGroupPop handler, NavigationContext context) => handler.OnPop(context);
        public static MessageFunction<INavigableGroupPop> NavigationPop => _navigationPop;
        
        private static readonly MessageFunction<INavigableGroupPush> _navigationPush = Execute;
        private static void Execute(INavigableGroupPush handler, NavigationContext context) => handler.OnPush(context);
        public static MessageFunction<INavigableGroupPush> NavigationPush => _navigationPush;
        
        /// <summary>
        /// Unlike the delegates above, these use InterfaceMessage.MessageFunction, so the handler
        /// is called with no NavigationContext.
        /// </summary>
        private static readonly InterfaceMessage.MessageFunction<INavigationChangeHandler> _navigationChange = Execute;
        private static void Execute(INavigationChangeHandler handler) => handler.OnNavigationChange();
        public static InterfaceMessage.MessageFunction<INavigationChangeHandler> NavigationChangeHandler => _navigationChange;
        
        private static readonly InterfaceMessage.MessageFunction<IFirstSelectedChangeHandler> _firstSelectedChange = Execute;
        private static void Execute(IFirstSelectedChangeHandler handler) => handler.OnFirstSelectedChange();
        public static InterfaceMessage.MessageFunction<IFirstSelectedChangeHandler> FirstSelectedChangeHandler => _firstSelectedChange;
    }
}
