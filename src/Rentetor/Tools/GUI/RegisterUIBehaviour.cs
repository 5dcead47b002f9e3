/*
 * Caches the nearest parent Canvas and the root Canvas behind dirty flags. The flags are reset on
 * enable and on any parent or canvas hierarchy change that could alter the answer, so a lookup
 * runs only on the first call after such a reset.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.GUI
{
	public abstract class RegisterUIBehaviour : ARegisterBehaviour
	{
		private bool _canvasParentDirty = true;
		private bool _canvasRootDirty = true;
		private Canvas _canvasParent;
		private Canvas _canvasRoot;



		protected override void OnEnable()
		{
			SetParentCanvasDirty();
			base.OnEnable();
		}

		protected override void OnBeforeTransformParentChanged()
		{
			base.OnBeforeTransformParentChanged();

			SetParentCanvasDirty();
		}

		protected override void OnTransformParentChanged()
		{
			base.OnTransformParentChanged();

			SetParentCanvasDirty();
		}

		protected override void OnCanvasHierarchyChanged()
		{
			base.OnCanvasHierarchyChanged();
			SetParentCanvasDirty();
		}

		public bool TryGetParentCanvas(out Canvas canvas)
		{
			canvas = _canvasParent;
			if (_canvasParentDirty is false)
			{
				return canvas.IsNotNull();
			}
			
			bool success = this.TryGetComponentInParent(false, out _canvasParent);
			_canvasParentDirty = false;
			
			canvas = _canvasParent;
			// When no canvas is found, or the one found is already a root canvas, the root cache
			// is settled here as well, so TryGetRootCanvas needs no second lookup.
			if (success is false || canvas.isRootCanvas)
			{
				_canvasRootDirty = false;
				_canvasRoot = canvas;
			}

			return success;
		}

		public bool TryGetRootCanvas(out Canvas root)
		{
			root = _canvasRoot;
			if (_canvasRootDirty is false)
			{
				return root.IsNotNull();
			}

			bool success = TryGetParentCanvas(out Canvas parent);
			if (_canvasRootDirty is false)
			// Oups... Son parent a changé, il faut pas écraser son travail
			{
				root = _canvasRoot;
				return success;
			}
			
			// This is reached only when the parent canvas found is not a root canvas, for example
			// a nested canvas; its rootCanvas is then cached.
			_canvasRootDirty = false;
			if (success)
			{
				root = _canvasRoot = parent.rootCanvas;
				
			}

			return success;
		}

		private void SetParentCanvasDirty()
		{
			_canvasParentDirty = true;
			_canvasRootDirty = true;
		}
	}
}
