/*
 * Plays sprite frames on a sprite target for the on and off states, advancing one frame per tick
 * of a shared Tick callback. Starting either animation cancels the running tick, rewinds to frame
 * 0 and shows that frame. The tick is subscribed only when that first frame exists. A bool target
 * is raised while an animation plays and lowered when the off animation finishes, but not when the
 * on animation does.
 */
using Values;
using Rentetor.Tools.ValueTarget;
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	#region StateSpriteAnim
	
	[AddComponentMenu("Rentetor/GUI/StateComponent/StateSpriteAnim")]
	class StateSpriteAnim : StateComponent
	{
		#region Properties
		
		[SerializeField]
		private Sprite[] _stateOnAnimation = null;

		[SerializeField]
		private bool _stateOnAnimationLoop = false;

		[SerializeField]
		private Sprite[] _stateOffAnimation = null;

		[SerializeField]
		private bool _stateOffAnimationLoop = false;

		[SerializeField, ShowIfGroup("_values"), HideReferenceObjectPicker, HideLabel]
		private SpriteTarget _target = null;

		[SerializeField, ShowIfGroup("_values"), HideReferenceObjectPicker, HideLabel]
		private BoolTarget _isActive = null;

		private Action _onStateOnTickUpdateCallback;

		private Action _onStateOffTickUpdateCallback;

		/// <summary>
		/// Records which tick delegate is subscribed, so UnRegisterTick removes exactly that one.
		/// </summary>
		private Action _currentOnTickCallback;

		private int _currentFrameId;

		private Action OnStateOnTickUpdateCallback => _onStateOnTickUpdateCallback ??= () => { OnStateOnTickUpdate(); };

		private Action OnStateOffTickUpdateCallback => _onStateOffTickUpdateCallback ??= () => { OnStateOffTickUpdate(); };

		#endregion

		protected override void StateInit()
		{
			_currentFrameId = 0;

			_isActive.SafeSetValue(false);
		}

		protected override void StateOn()
		{
			PlayAnimation(_stateOnAnimation, _stateOnAnimationLoop, OnStateOnTickUpdateCallback);
		}

		protected override void StateOff()
		{
			PlayAnimation(_stateOffAnimation, _stateOffAnimationLoop, OnStateOffTickUpdateCallback);
		}

		private void PlayAnimation(Sprite[] animation, bool isLoop, Action onTick)
		{
			UnRegisterTick();

			_currentFrameId = 0;

			if (TryUpdateSprite(animation, isLoop))
			{
				_isActive.SafeSetValue(true);

				_currentOnTickCallback = onTick;
				Tick.Register(onTick, true);
			}
		}

		private void OnStateOnTickUpdate()
		{
			_currentFrameId++;

			if (!TryUpdateSprite(_stateOnAnimation, _stateOnAnimationLoop))
				UnRegisterTick();
		}

		private void OnStateOffTickUpdate()
		{
			_currentFrameId++;

			if (!TryUpdateSprite(_stateOffAnimation, _stateOffAnimationLoop))
			{
				UnRegisterTick();
				_isActive.SafeSetValue(false);
			}
		}

		private bool TryUpdateSprite(Sprite[] animation, bool isLoop)
		{
			// A null or empty array plays nothing, so PlayAnimation leaves the tick unsubscribed
			// and _isActive unchanged.
			if (ArrayExtensions.IsNullOrEmpty(animation))
				return false;

			if (isLoop)
			{
				// Looping wraps the frame index: with 4 frames, frame count 6 shows frame 2.
				_target.SafeSetValue(animation.SafeGet(_currentFrameId % animation.Length));
				return true;
			}

			// A non-looping animation stops once the index passes the last frame, and the last
			// sprite stays shown.
			if (animation.Length > _currentFrameId)
			{
				_target.SafeSetValue(animation.SafeGet(_currentFrameId));
				return true;
			}

			return false;
		}

		private void UnRegisterTick()
		{
			if (_currentOnTickCallback != null)
			{
				Tick.Register(_currentOnTickCallback, false);
				_currentOnTickCallback = null;
			}
		}
	}
	#endregion
}
