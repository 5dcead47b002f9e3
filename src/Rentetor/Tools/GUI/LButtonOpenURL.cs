/*
 * Opens a URL taken from a StringValueRef when an LButton is clicked, registering a cached handler
 * in Awake and removing it in OnDestroy. Clicks are ignored while the URL is missing, empty or
 * whitespace.
 */
using System;
using UnityEngine;
using Values;

namespace Rentetor.Tools.GUI
{
	/// <summary>
	/// Allow an LBouton to open a URL
	/// </summary>
	public class LButtonOpenURL : MonoBehaviour
	{
		[SerializeField]
		private LButton _button;

		[SerializeField]
		private StringValueRef _url;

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

		private Action OnClickAction => _onClickAction ??= OnClick;

		private void OnClick()
		{
	        // SafeGetOrDefault lets an unset reference yield the default and return early before
	        // GetValue is read.
	        if (_url.SafeGetOrDefault<string>().IsNullOrWhitespace())
	        {
				return;
	        }

			Application.OpenURL(_url.GetValue);
		}
	}
}
