/*
 * Keeps a SpriteRenderer's size equal to its RectTransform rect, in edit mode as well as play
 * mode. It resizes on enable and on rect dimension, parent or animation changes. It also resizes
 * in LateUpdate whenever the transform's hasChanged flag is set.
 */
#nullable enable

using UnityEngine;
using UnityEngine.EventSystems;

[ExecuteAlways]
[RequireComponent(typeof(RectTransform)), RequireComponent(typeof(SpriteRenderer))]
public class SpriteRendererTiledRect : UIBehaviour
{
	[SerializeField] private bool _forceNormalizedLocalScale = true;

	private SpriteRenderer? _renderer = null;

	protected override void OnEnable()
	{
		base.OnEnable();
		ApplyRectSize();
	}

	private void LateUpdate()
	{
		if (transform.hasChanged)
		{
			// Clearing the flag means only later transform changes trigger another resize.
			transform.hasChanged = false;
			OnRectTransformChange();
		}
	}

	protected override void OnTransformParentChanged()
	{
		OnRectTransformChange();
	}

	protected override void OnRectTransformDimensionsChange()
	{
		OnRectTransformChange();
	}

	protected override void OnDidApplyAnimationProperties()
	{
		base.OnDidApplyAnimationProperties();
		OnRectTransformChange();
	}

	private void OnRectTransformChange()
	{
		ApplyRectSize();
	}

	private SpriteRenderer Renderer => _renderer ??= GetComponent<SpriteRenderer>();

	private RectTransform RectTransform => (transform as RectTransform)!;

	private void ApplyRectSize()
	{
		var rectTransform = RectTransform;
		var renderer = Renderer;

		// With local scale reset, the rect size and the renderer size are in the same units;
		// otherwise the scale would multiply the drawn size.
		if (_forceNormalizedLocalScale)
			rectTransform.localScale = Vector3.one;

		renderer.size = rectTransform.rect.size;
	}
}
