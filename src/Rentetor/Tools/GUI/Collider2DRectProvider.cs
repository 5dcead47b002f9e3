/*
 * Reports the on-screen rectangle covering a set of 2D colliders, and registers itself as a
 * provider in a shared RectProviderReference while enabled. The world bounds of each active
 * collider go through a camera to viewport coordinates. They are then mapped into a screen rect,
 * which is taken from another provider or else from Screen.safeArea, and the results are merged
 * into one rect.
 */
using System.Collections.Generic;
using Rentetor.Tools.References;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	[ExecuteAlways]
	public class Collider2DRectProvider : ARegisterBehaviour, IRectProvider
	{
		[SerializeField] private List<Collider2D> _colliders;
		[SerializeField] private CameraReference _cameraReference;
		[SerializeField] private RectProviderReference _screenReference;
		[SerializeField] private RectProviderReference _providerReference;


		protected override void Register(bool register)
		{
			_providerReference.RegisterObject(this, register);
		}


		public bool TryGetWorldRect(out Rect rect)
		{
			if (_colliders.IsNullOrEmpty())
			{
				rect = Rect.zero;
				return false;
			}

			// If the screen provider is unassigned or fails, the device safe area is used instead,
			// so the projection always has a target rect.
			if (_screenReference.IsNull() || _screenReference.TryGetWorldRect(out Rect screen) is false)
			{
				screen = Screen.safeArea;
			}

			int accumulate = 0;
			rect = default;
			Camera main = _cameraReference.SafeGetObject().Safe() ?? CameraUtility.main;
			foreach (Collider2D collider in _colliders)
			{
				if (collider.isActiveAndEnabled is false)
				{
					continue;
				}

				Rect r = GetRect(screen, main, collider);
				// The first included collider seeds the rect, so the default value never takes
				// part in Expand. Disabled colliders are skipped, and if every one is skipped the
				// method returns false.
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

		private static Rect GetRect(Rect screen, Camera main, Collider2D collider)
		{
			Rect rect = default;
			Bounds bounds = collider.bounds;

			rect.min = screen.GetPositionByPivot(main.WorldToViewportPoint(bounds.min));
			rect.max = screen.GetPositionByPivot(main.WorldToViewportPoint(bounds.max));

			return rect;
		}


		private void FillRenderersInChildren()
		{
			GetComponentsInChildren(true, _colliders);
		}
	}
}
