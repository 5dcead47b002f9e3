/*
 * Reports the on-screen rectangle covering a set of renderers, and registers itself as a provider
 * in a shared RectProviderReference while enabled. Each renderer's world bounds go through
 * CameraUtility.main to viewport coordinates. They are then mapped into a screen rect, taken from
 * another provider or else Screen.safeArea, and merged with Expand.
 */
using System.Collections.Generic;
using Rentetor.Tools.References;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	[ExecuteAlways]
	public class RendererRectProvider : ARegisterBehaviour, IRectProvider
	{
		[SerializeField] private List<Renderer> _renderers;
		[SerializeField] private RectProviderReference _screenReference;
		[SerializeField] private RectProviderReference _providerReference;


		protected override void Register(bool register)
		{
			_providerReference.RegisterObject(this, register);
		}


		public bool TryGetWorldRect(out Rect rect)
		{
			if (_renderers.IsNullOrEmpty())
			{
				rect = Rect.zero;
				return false;
			}

			if (_screenReference.IsNull() || _screenReference.TryGetWorldRect(out Rect screen) is false)
			{
				screen = Screen.safeArea;
			}

			int accumulate = 0;
			rect = default;
			Camera main = CameraUtility.main;
			foreach (Renderer renderer in _renderers)
			{
				GameObject go = renderer.gameObject;
				// Renderers whose GameObject is inactive in the hierarchy are skipped; if all of
				// them are skipped, the result is false with a default rect.
				if (go.activeInHierarchy is false)
				{
					continue;
				}

				Rect r = GetRect(screen, main, renderer);
				// The first included rect seeds the result, so the default value never takes part
				// in Expand.
				if (accumulate <= 0)
				{
					rect = r;
				}
				else
				{
					rect = rect.Expand(r);
				}

				accumulate++;
			}

			return accumulate > 0;
		}

		private static Rect GetRect(Rect screen, Camera main, Renderer renderer)
		{
			Rect rect = default;
			Bounds bounds = renderer.bounds;

			rect.min = screen.GetPositionByPivot(main.WorldToViewportPoint(bounds.min));
			rect.max = screen.GetPositionByPivot(main.WorldToViewportPoint(bounds.max));

			return rect;
		}


		private void FillRenderersInChildren()
		{
			GetComponentsInChildren(true, _renderers);
		}
	}
}
