/*
 * Rebroadcasts each sprite list it receives to callbacks registered through Register, so other
 * components can follow the current sheet. A toggle of true adds the listener object and the
 * callback, and false removes both. When nothing is registered, an update does nothing.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
	public class SpriteSheetTargetGetter : SpriteSheetTarget, ITargetGetter<List<Sprite>>
	{
		private Action<List<Sprite>> _onValueChange;
		
		private List<UnityEngine.Object> _listeners;
		private List<UnityEngine.Object> Listeners => _listeners ??= new List<UnityEngine.Object>();
		
		public void Register(UnityEngine.Object listener, Action<List<Sprite>> callback, bool toggle)
		{
			if (toggle)
			{
				_onValueChange += callback;
				Listeners.Add(listener);
			}
			else
			{
				Listeners.Remove(listener);
				_onValueChange -= callback;
			}
		}
		protected override void UpdateTarget(List<Sprite> value)
		{
			_onValueChange?.Invoke(value);
		}
	}
}
