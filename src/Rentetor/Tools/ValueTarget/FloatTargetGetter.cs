/*
 * Broadcasts float updates to subscribers. Register adds or removes a callback, and each
 * UpdateTarget call invokes every callback subscribed at that moment with the new value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget{
	public class FloatTargetGetter : FloatTarget, ITargetGetter<float>{
		private Action<float> _onValueChange;
		private List<UnityEngine.Object> _listeners;
		private List<UnityEngine.Object> Listeners => _listeners ??= new List<UnityEngine.Object>();

		/// <summary>
		/// toggle true subscribes and false unsubscribes. Registering the same pair twice adds it
		/// twice, so it must also be removed twice.
		/// </summary>
		public void Register(UnityEngine.Object listener, Action<float> callback, bool toggle){
			if(toggle){
				_onValueChange += callback;
				Listeners.Add(listener);
			}
			else{
				Listeners.Remove(listener);
				_onValueChange -= callback;
			}
		}

		protected override void UpdateTarget(float value){
			_onValueChange?.Invoke(value);
		}
	}
}
