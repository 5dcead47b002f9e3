/*
 * Projects a transform's world rect into screen space and registers itself as a rect provider. The
 * rect's two corners go through the camera to viewport coordinates. They are then mapped into a
 * screen rect taken from another provider, or from Screen.safeArea if that fails.
 */
using Values;
using UnityEngine;
using CameraReference = Rentetor.Tools.References.CameraReference;

namespace Rentetor.Tools.GUI
{
	[ExecuteAlways]
	public class TransformScreenRectProvider : ARegisterBehaviour, IRectProvider
	{
		[SerializeField] private TransformValueRef _transform;
		[SerializeField] private RectProviderReference _providerReference;
		[SerializeField] private CameraReference _cameraReference;
		[SerializeField] private RectProviderReference _screenReference;


		protected override void Register(bool register)
		{
			_providerReference.RegisterObject(this, register);
		}


		public bool TryGetWorldRect(out Rect rect)
		{
			// When no transform value is assigned, the component's own transform is used.
			Transform target = _transform.SafeGetNotNullOrDefault(transform);

			if (target.IsNull())
			{
				rect = Rect.zero;
				return false;
			}

			if (_screenReference.IsNull() || _screenReference.TryGetWorldRect(out Rect screen) is false)
			{
				screen = Screen.safeArea;
			}

			Camera main = _cameraReference.SafeGetObject() ?? CameraUtility.main;
			// Fails when neither the camera reference nor CameraUtility.main yields a camera.
			if (main.IsNull())
			{
				rect = Rect.zero;
				return false;
			}

			rect = GetRect(screen, main, target);
			return true;
		}

		private static Rect GetRect(Rect screen, Camera main, Transform target)
		{
			Rect rect = default;
			Rect r = target.GetWorldRect();

			rect.min = screen.GetPositionByPivot(main.WorldToViewportPoint(r.min));
			rect.max = screen.GetPositionByPivot(main.WorldToViewportPoint(r.max));

			return rect;
		}
	}
}
