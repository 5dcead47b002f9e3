/*
 * Shows a string as a row of pooled SpriteChar instances, one per character, and runs staggered
 * reveal and hide animations over them. SetText has the pooler bring the item list to the string's
 * length and sets one character on each item. The async methods start each used character's Show
 * or Hide coroutine and wait for all of them. The UI-anim variants wrap this in a mask bar that
 * grows to a target height, a background fade and a canvas fade, and undo them when hiding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools;
using Rentetor.Tools.GUI;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Rentetor/GUI/SpriteText")]
public class SpriteText : MonoBehaviour
{
	[SerializeField] private SpriteCharPooler _pooler = default;

	[SerializeField] private CanvasFade _fade = default;
	[SerializeField] private RectTransform _maskRect = default;
	[SerializeField] private Image _background = default;

	[SerializeField] private float _targetBarHeight = 155f;
	[SerializeField] private float _barLerpDuration = 0.3f;
	[SerializeField] private float _displayDuration = 0.5f;
	[SerializeField] private float _delayBeforeHiding = 0.3f;
	[SerializeField] private float _backgroundAlpha = 0.5f;

	[SerializeField] private List<SpriteChar> _items = default;
	private List<SpriteChar> Items => _items ??= new List<SpriteChar>();

	public void SetText(string text)
	{
		var items = Items;
		if (text is null || text.Length == 0)
		{
			// Empty or null text asks the pooler for zero items.
			_pooler.FreeOrGetCount(items, 0);
			return;
		}

		_pooler.FreeOrGetCount(items, text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			items[i].Set(c);
		}
	}

	public void SetVisibleImmediate(bool isVisible)
	{
		foreach (var item in Items)
			item.SetVisibleImmediate(isVisible);
	}

	public IEnumerator SetTextAsync(string text)
	{
		using (PoolableList<WaitForRentetorCoroutine>.Pool(out var routines))
		{
			SetText(text);
			// Waiting two frames between starts staggers the characters. At 60 fps, for example,
			// each one starts about 33 ms after the previous one.
			for (int i = 0, length = _pooler.UsedCount; i < length; i++)
			{
				CoroutineHelper.StartAndAddRoutine(_pooler.GetUsed(i).Show(), routines);
				yield return null;
				yield return null;
			}

			yield return CoroutineHelper.WaitForRoutines(routines);
		}
	}

	public IEnumerator HideTextAsync()
	{
		using (PoolableList<WaitForRentetorCoroutine>.Pool(out var routines))
		{
			for (int i = 0, length = _pooler.UsedCount; i < length; i++)
			{
				var instance = _pooler.GetUsed(i);
				if (instance.IsNull() == false)
				{
					CoroutineHelper.StartAndAddRoutine(instance.Hide(), routines);
					yield return null;
					yield return null;
				}
			}

			yield return CoroutineHelper.WaitForRoutines(routines);
		}
	}

	public IEnumerator ShowTextWithUiAnims(string text)
	{
		// Clears the characters and collapses the bar and background before animating them back
		// in.
		SetText(null);
		var maskRect = _maskRect.Safe();
		if (maskRect != null)
			maskRect.sizeDelta = maskRect.sizeDelta.SetY(0);
		_background.SafeSetAlpha(0);
		_fade.SafeFadeImmediate(true);

		var targetSize = maskRect is null ? default : maskRect.sizeDelta.SetY(_targetBarHeight);
		var achievementBarRoutine = CoroutineHelper.StartCoroutine(maskRect.LerpSizeDelta(_barLerpDuration, targetSize));
		// The background fade starts halfway through the bar growth, and the text starts only once
		// the bar is fully grown.
		yield return new RentetorWaitForSeconds(_barLerpDuration / 2);

		var backgroundRoutine = CoroutineHelper.StartCoroutine(_background.LerpAlpha(_backgroundAlpha, _barLerpDuration));

		yield return achievementBarRoutine;

		var textRoutine = CoroutineHelper.StartCoroutine(SetTextAsync(text));
		yield return backgroundRoutine;

		yield return textRoutine;

		yield return new RentetorWaitForSeconds(_displayDuration);
	}

	public IEnumerator HideTextWithUiAnims()
	{
		var hideTextRoutine = CoroutineHelper.StartCoroutine(HideTextAsync());
		yield return new RentetorWaitForSeconds(_delayBeforeHiding);
		// This fade runs inline, so the bar starts shrinking only after it ends, while the
		// character hides keep running alongside.
		yield return _background.LerpAlpha(0, _barLerpDuration);

		var targetSize = _maskRect is null ? default : _maskRect.sizeDelta.SetY(0);
		var backgroundAnim = CoroutineHelper.StartCoroutine(_maskRect.LerpSizeDelta(_barLerpDuration, targetSize));
		yield return hideTextRoutine;
		yield return backgroundAnim;
		// The canvas fade is applied only after both the character hides and the bar shrink have
		// finished.
		_fade.SafeFadeImmediate(false);
	}

	private void FillChilds()
	{
		this.GetComponentsInChildren(true, Items);
	}

	[Serializable]
	private class SpriteCharPooler : BehaviourPooler<SpriteChar>
	{
		public SpriteCharPooler(int initialCount) : base(initialCount) { }
	}
}
