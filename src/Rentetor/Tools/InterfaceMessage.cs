#nullable enable
using System;
using System.Collections.Generic;
using Rentetor.Tools;
using Rentetor.Tools.Pool;
using UnityEngine;

namespace Rentetor.Tools {
	public static class InterfaceMessage {
		/// <summary>
		/// Lists are pooled so a send allocates no new list; the clear callback given here keeps a
		/// reused list from carrying handlers of an earlier send.
		/// </summary>
		private static readonly UnityObjectPool<List<IInterfaceMessageHandler>> _handlerListPool = new UnityObjectPool<List<IInterfaceMessageHandler>>( null, l => l.Clear() );

		#region Set
		public delegate TReturn MessageFunctionReturn<TInterface, TReturn>(TInterface handler);
		public delegate TReturn MessageFunctionReturn<TInterface, TArg, TReturn>(TInterface handler, TArg arg);
		public delegate void MessageFunction<TInterface>(TInterface handler);
		public delegate void MessageFunction<TInterface, TArgument>(TInterface handler, TArgument argument);

		/// <summary>
		///     Execute a function on all arguments that implement an interface.
		/// </summary>
		/// <param name="target">Target GameObject.</param>
		/// <param name="functor">Function that will be called. Must be created statically.</param>
		/// <typeparam name="T">Interface type.</typeparam>
		/// <returns>True if at least one component with such interface was found on target GameObject.</returns>
		public static bool Execute<T>( GameObject target, MessageFunction<T> functor ) where T : IInterfaceMessageHandler {
			// Each call takes its own list, so a handler that sends another message from inside
			// its callback fills a separate list and does not disturb this loop.
			List<IInterfaceMessageHandler> handlers = _handlerListPool.Get();

			// Fill list.
			GetHandlerList<T>( target, handlers );

			// Forwards messages.
			for ( int i = 0; i < handlers.Count; i++ ) {
				// A handler that throws is logged and skipped; the loop still reaches the
				// remaining handlers.
				Execute( handlers[i], functor );
			}

			// Read before Release, because the list goes back to the pool and may be cleared or
			// reused. The result is true when handlers were found, even if every one of them
			// threw.
			int count = handlers.Count;

			// Releases list.
			_handlerListPool.Release( handlers );

			// If we called at least one.
			return count > 0;
		}

		/// <summary>
		///     Execute a function on all arguments that implement an interface.
		/// </summary>
		/// <param name="target">Target GameObject.</param>
		/// <param name="functor">Function that will be called. Must be created statically.</param>
		/// <typeparam name="T">Interface type.</typeparam>
		/// <returns>True if at least one component with such interface was found on target GameObject.</returns>
		public static bool Execute<T, TArg>( GameObject target, MessageFunction<T, TArg> functor, TArg arg ) where T : IInterfaceMessageHandler {
			List<IInterfaceMessageHandler> handlers = _handlerListPool.Get();

			// Fill list.
			GetHandlerList<T>( target, handlers );

			// Forwards messages.
			for ( int i = 0; i < handlers.Count; i++ ) {
				Execute( handlers[i], functor, arg );
			}

			int count = handlers.Count;

			// Releases list.
			_handlerListPool.Release( handlers );

			// If we called at least one.
			return count > 0;
		}

		/// <summary>
		///     Execute a function on all arguments that implement an interface.
		/// </summary>
		/// <param name="target">Target GameObject. Must be active in hierarchy.</param>
		/// <param name="functor">Function that will be called. Must be created statically.</param>
		/// <typeparam name="T">Interface type.</typeparam>
		/// <param name="returnT">The returned value from the last T.method called.</param>
		public static bool Execute<TReturn, T, TArg>( this GameObject target, MessageFunctionReturn<T, TArg, TReturn> functor, TArg arg, out TReturn returnT )
			where T : IInterfaceMessageHandler {
			List<IInterfaceMessageHandler> handlers = _handlerListPool.Get();

			// Fill list.
			GetHandlerList<T>( target, handlers );

			// Forwards messages.
			returnT = default;

			// returnT is overwritten by each handler, so it ends as the last handler's value. A
			// last handler that throws leaves it at default, and with no handlers it stays
			// default.
			for ( int i = 0; i < handlers.Count; i++ ) {
				Execute( handlers[i], functor, arg, out returnT );
			}

			int count = handlers.Count;

			// Releases list.
			_handlerListPool.Release( handlers );

			// If we called at least one.
			return count > 0;
		}

		/// <summary>
		///     Execute a function on all arguments that implement an interface.
		/// </summary>
		/// <param name="target">Target GameObject. Must be active in hierarchy.</param>
		/// <param name="functor">Function that will be called. Must be created statically.</param>
		/// <param name="returnT">The returned value from the last T.method called.</param>
		public static bool Execute<TReturn, T>( GameObject target, MessageFunctionReturn<T, TReturn> functor, out TReturn returnT )
			where T : IInterfaceMessageHandler {
			List<IInterfaceMessageHandler> handlers = _handlerListPool.Get();

			// Fill list.
			GetHandlerList<T>( target, handlers );

			// Forwards messages.
			returnT = default;

			// returnT is overwritten by each handler, so it ends as the last handler's value. A
			// last handler that throws leaves it at default, and with no handlers it stays
			// default.
			for ( int i = 0; i < handlers.Count; i++ ) {
				Execute( handlers[i], functor, out returnT );
			}

			int count = handlers.Count;

			// Releases list.
			_handlerListPool.Release( handlers );

			// If we called at least one.
			return count > 0;
		}

		/// <summary>
		///     Execute a function on all arguments that implement an interface in children (recursively).
		/// </summary>
		/// <param name="target">Target GameObject.</param>
		/// <param name="functor">Function that will be called. Must be created statically.</param>
		/// <typeparam name="T">Interface type.</typeparam>
		/// <returns>True if at least one component with such interface was found.</returns>
		public static bool ExecuteInChildren<T>( GameObject target, MessageFunction<T> functor ) where T : IInterfaceMessageHandler {
			bool sent = false;

			// An inactive target is skipped together with its whole subtree, since its children
			// cannot be active in hierarchy either.
			if ( target.activeInHierarchy ) {
				sent |= Execute( target, functor );

				Transform t = target.transform;

				int children = t.childCount;

				for ( int i = 0; i < children; i++ ) {
					Transform child = t.GetChild( i );
					sent |= ExecuteInChildren( child.gameObject, functor );
				}
			}


			return sent;
		}

		/// <summary>
		///     Execute a function on all arguments that implement an interface in the whole parent line.
		/// </summary>
		/// <param name="target">Target Transform. Must be active in hierarchy.</param>
		/// <param name="functor">Function that will be called. Must be created statically.</param>
		/// <typeparam name="T">Interface type.</typeparam>
		/// <returns>If handled stopped at any level in the parent line.</returns>
		public static bool ExecuteInParent<T>( this GameObject target, MessageFunction<T> functor ) where T : IInterfaceMessageHandler {
			// The walk starts at the parent, so the target itself never receives the message.
			if ( target.IsNull() ) return false;

			// The loop stops after the root, when the parent no longer yields an object.
			for ( target = target.transform.parent.SafeGO(); target.IsNotNull(); target = target.transform.parent.SafeGO() ) {
				if ( target.activeInHierarchy ) {
					// The first level with at least one matching handler ends the walk, and higher
					// ancestors are not sent anything.
					if ( Execute( target, functor ) ) return true;
				}
			}

			return false;
		}
		#endregion


		#region utilities
		/// <summary>
		/// A null or inactive go adds nothing and does not throw; only a null results list throws.
		/// </summary>
		private static void GetHandlerList<T>( GameObject go, IList<IInterfaceMessageHandler> results ) where T : IInterfaceMessageHandler {
			if ( results == null ) {
				throw new ArgumentException( "Results array is null", nameof(results) );
			}

			if ( go == null || !go.activeInHierarchy ) return;

			// The pooled component list is released before returning; handlers keep the order
			// GetComponents gives.
			List<Component> components = UnityListPool<Component>.Get();
			go.GetComponents( components );

			for ( int i = 0; i < components.Count; i++ ) {
				if ( !ShouldSendToComponent<T>( components[i] ) ) continue;
				results.Add( components[i] as IInterfaceMessageHandler );
			}

			UnityListPool<Component>.Release( components );
		}

		private static bool ShouldSendToComponent<T>( Component component ) where T : IInterfaceMessageHandler {
			// Implementing IInterfaceMessageHandler is not enough; the component must implement T
			// itself.
			if ( component is not T ) return false;

			// Disabled Behaviours are skipped. Components that are not Behaviours have no enabled
			// flag and always pass.
			if ( component is Behaviour { isActiveAndEnabled: false } ) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Handlers arriving here already passed the `is T` filter, so the cast branch is a guard.
		/// Exceptions are logged instead of rethrown so one failing handler cannot stop the others.
		/// </summary>
		private static bool Execute<T>( IInterfaceMessageHandler handler, MessageFunction<T> functor ) where T : IInterfaceMessageHandler {
			T thandler;

			try {
				thandler = (T) handler;
			}
			catch ( Exception e ) {
				Debug.LogException( new Exception( $"Type {typeof(T).Name} expected {handler.GetType().Name} received.", e ) );
				return false;
			}

			try {
				functor( thandler );
			}
			catch ( Exception e ) {
				Debug.LogException( e );
				return false;
			}

			return true;
		}

		private static bool Execute<T, TArg>( IInterfaceMessageHandler handler, MessageFunction<T, TArg> functor, TArg arg ) where T : IInterfaceMessageHandler {
			T thandler;

			try {
				thandler = (T) handler;
			}
			catch ( Exception e ) {
				Debug.LogException( new Exception( $"Type {typeof(T).Name} expected {handler.GetType().Name} received.", e ) );
				return false;
			}

			try {
				functor( thandler, arg );
			}
			catch ( Exception e ) {
				Debug.LogException( e );
				return false;
			}

			return true;
		}

		/// <summary>
		/// Both failure paths set returnT to default before returning false.
		/// </summary>
		private static bool Execute<T, TArg, TReturn>( IInterfaceMessageHandler handler, MessageFunctionReturn<T, TArg, TReturn> functor, TArg arg, out TReturn returnT )
			where T : IInterfaceMessageHandler {
			T thandler;

			try {
				thandler = (T) handler;
			}
			catch ( Exception e ) {
				Debug.LogException( new Exception( $"Type {typeof(T).Name} expected {handler.GetType().Name} received.", e ) );
				returnT = default;
				return false;
			}

			try {
				returnT = functor( thandler, arg );
			}
			catch ( Exception e ) {
				Debug.LogException( e );
				returnT = default;
				return false;
			}

			return true;
		}

		private static bool Execute<T, TReturn>( IInterfaceMessageHandler handler, MessageFunctionReturn<T, TReturn> functor, out TReturn returnT )
			where T : IInterfaceMessageHandler {
			T thandler;

			try {
				thandler = (T) handler;
			}
			catch ( Exception e ) {
				Debug.LogException( new Exception( $"Type {typeof(T).Name} expected {handler.GetType().Name} received.", e ) );
				returnT = default;
				return false;
			}

			try {
				returnT = functor( thandler );
			}
			catch ( Exception e ) {
				Debug.LogException( e );
				returnT = default;
				return false;
			}

			return true;
		}
		#endregion
	}
}
