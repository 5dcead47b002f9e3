/*
 * Extension helpers for Unity UI components. They cover text setters and appenders for Text,
 * TextMeshProUGUI and InputField, a range-checked Dropdown setter, and sprite, color and alpha
 * setters. They also include coroutines that animate color, alpha or fill amount; these advance by
 * Time.deltaTime, yield once per frame and end by setting the exact target.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Rentetor.Extensions.UIExt
{
	public static class UIExtentions
	{
		#region Text

		public static void Clear(this Text uiText)
		{
			SetText(uiText, string.Empty);
		}

		/// <summary>
		/// A null text becomes an empty string, so Clear and SetText never store null.
		/// </summary>
		public static void SetText(this Text uiText, string text)
		{
			if (text == null)
				text = "";

			uiText.text = text;
		}

		public static void AppendText(this Text uiText, string text)
		{
			uiText.text += text;
		}

		/// <summary>
		/// The line break is added even when the current text is empty, so the first call leaves a
		/// leading blank line.
		/// </summary>
		public static void LineAppendText(this Text uiText, string text)
		{
			uiText.text = uiText.text + Environment.NewLine + text;
		}

		/// <summary>
		/// Unlike the Text overload, this returns early for a null or destroyed component.
		/// </summary>
		public static void LineAppendText(this TextMeshProUGUI uiText, string text)
		{
			if (uiText == null)
				return;

			uiText.text = uiText.text + Environment.NewLine + text;
		}

		public static void NewLine(this Text uiText)
		{
			uiText.text += Environment.NewLine;
		}

		public static void NewLine(this TextMeshProUGUI uiText)
		{
			uiText.text += Environment.NewLine;
		}

		#endregion


		#region Input Text

		public static void Clear(this InputField inputField)
		{
			SetText(inputField, string.Empty);
		}

		public static void SetText(this InputField inputField, string text)
		{
			if (text == null)
				text = "";

			inputField.text = text;
		}

		public static void AppendText(this InputField inputField, string text)
		{
			inputField.text += text;
		}

		public static void LineAppendText(this InputField inputField, string text)
		{
			inputField.text = inputField.text + Environment.NewLine + text;
		}

		public static void NewLine(this InputField inputField)
		{
			inputField.text += Environment.NewLine;
		}

		#endregion

		#region Dropdown

		/// <summary>
		/// Indices out of range are ignored and the current selection stays; with three options,
		/// only 0, 1 or 2 change it.
		/// </summary>
		public static void SetValue(this Dropdown dropdown, int value)
		{
			if (value >= 0 && value < dropdown.options.Count)
				dropdown.value = value;
		}

		#endregion

		#region Image

		public static void SetSprite(this Image image, Sprite sprite, Color color)
		{
			SetSprite(image, sprite);

			image.color = color;
		}

		public static void SetSprite(this Image image, Sprite sprite)
		{
			image.sprite = sprite;
		}

		public static void SetColor(this Image image, Color color)
		{
			image.color = color;
		}

		/// <summary>
		/// Color is a struct, so it is copied, its alpha is edited, and the copy is written back;
		/// the other channels stay as they were.
		/// </summary>
		public static void SetAlpha(this MaskableGraphic image, float alpha)
		{
			var col = image.color;
			col.a = alpha;
			image.color = col;
		}

		/// <summary>
		/// Starts from the color read at the first step. Each step sets a value, waits a frame,
		/// then adds Time.deltaTime: a duration of 1 with 0.25 s frames sets t = 0, 0.25, 0.5 and
		/// 0.75, then the target. A duration of 0 or less sets the target at once.
		/// </summary>
		public static IEnumerator Lerp(this Image renderer, Color target, float duration)
		{
			if (renderer == null)
				yield break;

			float timer = 0;

			Color origin = renderer.color;

			while (timer < duration)
			{
				Color lerpValue = Color.Lerp(origin, target, timer / duration);

				renderer.color = lerpValue;

				yield return null;

				timer += Time.deltaTime;
			}

			renderer.color = target;
		}

		/// <summary>
		/// Uses the same stepping as Lerp, but only alpha moves, through SetAlpha, so RGB changes
		/// made by other code in the meantime are kept.
		/// </summary>
		public static IEnumerator LerpAlpha(this MaskableGraphic renderer, float target, float duration)
		{
			if (renderer == null)
				yield break;

			float timer = 0;

			float origin = renderer.color.a;

			while (timer < duration)
			{
				var lerpValue = Mathf.Lerp(origin, target, timer / duration);
				renderer.SetAlpha(lerpValue);

				yield return null;

				timer += Time.deltaTime;
			}

			renderer.SetAlpha(target);
		}

		public static IEnumerator LerpFillAmount(this Image image, float target, float duration)
		{
			if (image == null)
				yield break;

			float timer = 0;

			var origin = image.fillAmount;

			while (timer < duration)
			{
				var lerpValue = Mathf.Lerp(origin, target, timer / duration);

				image.fillAmount = lerpValue;

				yield return null;

				timer += Time.deltaTime;
			}

			image.fillAmount = target;
		}

		#endregion

		#region Graphics

		public static void SetRaycastTarget(this Graphic graphic, bool raycastTarget)
		{
			graphic.raycastTarget = raycastTarget;
		}

		#endregion

		#region Canvas Group

		public static void SetAlpha(this CanvasGroup canvasGroup, float alpha)
		{
			canvasGroup.alpha = alpha;
		}

		public static void SetBlockRaycasts(this CanvasGroup canvasGroup, bool blockRaycasts)
		{
			canvasGroup.blocksRaycasts = blockRaycasts;
		}

		#endregion
	}
}
