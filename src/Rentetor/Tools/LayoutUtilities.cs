/*
 * Helpers for Unity UI layout. One checks whether a transform is left out of layout; the others
 * request a layout rebuild, and during a layout pass they retry later instead of marking the rect.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools {
	public static class LayoutUtilities {
		/// <summary>
		/// Returns true for a null or inactive transform and leaves ignorer null in that case, so
		/// true does not always come with an ignorer. Otherwise the first ILayoutIgnorer that has
		/// ignoreLayout set is returned. The using block disposes the pooled list on each return
		/// path.
		/// </summary>
		public static bool IsIgnoreLayout( this Transform transform, out ILayoutIgnorer ignorer ) {
			ignorer = null;

			if ( transform.IsNull() || !transform.IsActiveAndEnabled() ) return true;

			using ( transform.PoolComponents( false, out List<ILayoutIgnorer> components ) ) {
				if ( components.IsNullOrEmpty() ) {
					return false;
				}

				foreach ( ILayoutIgnorer component in components ) {
					if ( component.ignoreLayout ) {
						ignorer = component;
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Only a RectTransform is passed on; a plain Transform or null does nothing.
		/// </summary>
		public static void SafeRequestRebuildLayout( [CanBeNull] this Transform transform ) {
			if ( transform is RectTransform rect )
				rect.SafeRequestRebuildLayout();
		}

		public static void SafeRequestRebuildLayout( [CanBeNull] this RectTransform rect ) {
			if ( rect == null ) return;

			if ( !CanvasUpdateRegistry.IsRebuildingLayout() ) {
				// this function manage pool on its own, and filter already registered elements
				LayoutRebuilder.MarkLayoutForRebuild( rect );
			}
			else {
				// This queues a call back into the same method, so the rebuilding check runs again
				// when the delayed call fires.
				SafeEditorUtility.DelayUpdateCall += () => rect.SafeRequestRebuildLayout();
			}
		}

		public static void SafeRequestRebuildLayout( [CanBeNull] this Graphic graphic ) {
			Graphic g = graphic.Safe();
			if ( g == null ) return;
			g.rectTransform.SafeRequestRebuildLayout();
		}
	}
}
