using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools
{
	/// <summary>
	/// Contains extensions designed to work around unity editor bugs.
	/// </summary>
	public static class SafeEditorExtensions
	{
		/// <summary>
		/// Safely rebuilds <see cref="Graphic"/> views, waiting if needed.
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		public static void SafeRebuildRender(this Graphic graphic)
		{
			// This only acts outside play mode; in play mode the normal canvas update handles
			// dirty graphics.
			if (graphic.IsNull() || Application.IsPlaying(graphic)) return;
			graphic.SetAllDirty();
			// A bug in unity makes it difficult to call this method directly.
			if (CanvasUpdateRegistry.IsRebuildingGraphics())
			{
				void RebuildLater()
				{
					if (graphic.IsNull()) return;
					// Repeat the call
					if (CanvasUpdateRegistry.IsRebuildingGraphics())
					{
						return;
					}

					// It unsubscribes before marking dirty so the callback runs at most once after
					// rebuilding ends.
					SafeEditorUtility.DelayUpdateCall -= RebuildLater;
					graphic.SetAllDirty();
				}
				SafeEditorUtility.DelayUpdateCall += RebuildLater;
			}
		}

		/// <summary>
		/// Safely refresh an object in the editor (To update its OnValidate).
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		public static void SafeRefreshObject(this UnityEngine.Object target)
		{

		}

		/// <summary>
		/// Determines if an object is playing. 
		/// </summary>
		public static bool SafeIsPlaying(this UnityEngine.Object target)
		{
			if (target.IsNull()) return false;
			// During a build this reports false even if the object would otherwise count as
			// playing.
			if (SafeEditorUtility.IsBuilding) return false;
			return Application.IsPlaying(target);
		}

		/// <summary>
		/// Determines if an object can be executed.
		/// </summary>
		public static bool SafeCanExecute(this UnityEngine.Object target)
		{
			return true;
		}
	}
}
