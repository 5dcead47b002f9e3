/*
 * Shows one character as a sprite from a SpriteFont, drawn in a renderer image and an overlay, and
 * animates it in and out with curves sampled over a set duration. Set picks the sprite but leaves
 * both images transparent white, so Show is needed to make it visible. Show, Hide and
 * SetVisibleImmediate keep characters with no sprite fully clear. As a pooled element, it goes
 * transparent on Prepare and ResetElement.
 */
using System;
using Rentetor.Tools;
using Rentetor.Tools.ValueTarget;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Values;

[AddComponentMenu("Rentetor/GUI/SpriteChar")]
internal class SpriteChar : MonoBehaviour, IPoolable
{
	[SerializeField] private SpriteFont _font = default;
	[SerializeField] private Rentetor.Tools.ValueTarget.SpriteTarget _target = default;
	[SerializeField] private Rentetor.Tools.ValueTarget.ColorTarget _targetColor = default;

	[SerializeField] private Image _renderer = default;
	[SerializeField] private Image _overlay = default;

	[SerializeField] private CurveValueRef _scaleCurve = default;
	[SerializeField] private CurveValueRef _positionCurve = default;
	[SerializeField] private CurveValueRef _overlayAlphaCurve = default;

	[SerializeField] private CurveValueRef _hidePositionCurve = default;
	[SerializeField] private CurveValueRef _hideAlphaCurve = default;

	[SerializeField] private float _showDuration = 0.3f;
	[SerializeField] private float _hideDuration = 0.3f;

	public void Set(char c)
	{
		var sprite = _font.GetSprite(c);
		SetSprite(sprite);
		var color = Color.white.SetAlpha(0);
		SetColor(color);
	}

	public IEnumerator Show()
	{
		if (_renderer.sprite == null)
		{
			SetAlpha();
			yield break;
		}

		// The curves are sampled at 0 before the loop and at 1 after it because the loop stops
		// below 1. Doing this applies the exact start and end poses whatever the frame timing.
		LerpShow(0);
		// The renderer goes fully opaque at once; during the show, only the overlay alpha follows
		// a curve.
		_renderer.SafeSetAlpha(1);

		for (float timer = 0; timer < _showDuration; timer += Time.deltaTime)
		{
			var lerp = timer / _showDuration;
			LerpShow(lerp);
			yield return null;
		}

		LerpShow(1);
	}

	public IEnumerator Hide()
	{
		if (_renderer.sprite == null)
		{
			SetAlpha();
			yield break;
		}

		LerpHide(0);

		for (float timer = 0; timer < _hideDuration; timer += Time.deltaTime)
		{
			var lerp = timer / _hideDuration;
			LerpHide(lerp);
			yield return null;
		}

		LerpHide(1);
	}

	public void SetVisibleImmediate(bool isVisible)
	{
		if (_renderer.sprite == null)
		{
			SetAlpha();
			return;
		}

		// One animation's start pose is applied before the other's end pose. The end pose is
		// written last, so it sets the final anchored position and renderer alpha.
		_renderer.SafeSetAlpha(isVisible ? 1 : 0);
		if (isVisible)
		{
			LerpHide(0);
			LerpShow(1);
		}
		else
		{
			LerpShow(0);
			LerpHide(1);
		}
	}

	private void SetAlpha()
	{
		SetColor(Color.clear);
	}

	private void SetSprite(Sprite sprite)
	{
		_target.SafeSetValue(sprite);
		_renderer.SafeSetSprite(sprite);
		_overlay.SafeSetSprite(sprite);
	}

	private void SetColor(Color color)
	{
		_targetColor.SafeSetValue(color);
		_renderer.SafeSetColor(color);
		_overlay.SafeSetColor(color);
	}

	private void LerpShow(float lerp)
	{
		var position = _positionCurve.Evaluate(lerp);
		_renderer.rectTransform.anchoredPosition = new Vector2(position, 0);

		var scale = _scaleCurve.Evaluate(lerp);
		_renderer.rectTransform.localScale = Vector3.one * scale;

		var overlayAlpha = _overlayAlphaCurve.Evaluate(lerp);
		_overlay.SafeSetAlpha(overlayAlpha);
	}

	private void LerpHide(float lerp)
	{
		if (_renderer.IsNull())
			return;

		var alpha = _hideAlphaCurve.Evaluate(lerp);
		_renderer.SafeSetAlpha(alpha);

		// The single curve value is used for both x and y of the anchored position.
		var scale = _hidePositionCurve.Evaluate(lerp);
		_renderer.rectTransform.anchoredPosition = scale * Vector2.one;
	}

	public void Prepare()
	{
		SetAlpha();
	}

	public void ResetElement()
	{
		SetSprite(null);
		SetAlpha();
	}
}
