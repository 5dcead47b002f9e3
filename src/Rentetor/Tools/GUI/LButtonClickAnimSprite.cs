/*
 * Plays an AnimSprite each time an LButton is clicked. Awake registers a cached OnClick delegate
 * on the button and OnDestroy removes that same delegate. Each click stops any playback coroutine
 * that is still running before starting a new one, so only one playback runs at a time. Playback
 * resets the animation, shows its game object until the animation ends, and then hides it again.
 */
using System;
using System.Collections;
using Rentetor.Helpers.Coroutines;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	public class LButtonClickAnimSprite : MonoBehaviour
	{
		[SerializeField]
		private LButton _button;

	    [SerializeField]
		private AnimSprite _animation;

		[SerializeField]
		private bool _disableOnreset;
	    private WaitForRentetorCoroutine Animation { get; set; }
		private Action _onClickAction;
		private void Awake()
		{
			Register(true);
		}

		private void OnDestroy()
		{
			Register(false);
		}

		private void Register(bool toggle)
		{
			_button.Listen(OnClickAction, toggle);
		}

		/// <summary>
		/// Cached so that the same delegate instance is used to register and to unregister.
		/// </summary>
		private Action OnClickAction => _onClickAction ??= OnClick;

		private void OnClick()
		{
			// Without an animation assigned, a click does nothing and any earlier playback is left
			// running.
			if(_animation.IsNull())
	        {
				return;
	        }
			
			Animation.SafeStopIfRunning();
			Animation = CoroutineHelper.StartCoroutine(PlayAnimation());
		}

		private IEnumerator PlayAnimation()
		{
			_animation.ResetAnim();

	        if (_disableOnreset)
	        {
				_animation.SafeSetGameobjectActive(false);
			}

			_animation.SafeSetGameobjectActive(true);

			yield return _animation.WaitForAnimEnd();

			_animation.SafeSetGameobjectActive(false);
		}
	}
}
