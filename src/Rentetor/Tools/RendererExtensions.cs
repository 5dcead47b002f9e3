using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
#if UNITY_EDITOR
using UnityEditor;
#endif
namespace Rentetor.Tools
{
	///	<summary>
	/// Extensions for renderers.
	/// </summary>
	public static class RendererExtensions
	{
		/// <summary>
		/// Safely sets color.
		/// </summary>
		public static void SafeSetColor(this SpriteRenderer renderer, Color color)
		{
			if (renderer != null) renderer.color = color;
		}

		/// <summary>
		/// Safely sets alpha.
		/// </summary>
		public static void SafeSetAlpha(this SpriteRenderer renderer, float alpha)
		{
			if (renderer != null) renderer.color = renderer.color.SetAlpha(alpha);
		}

		/// <summary>
		/// Safely sets sprite.
		/// </summary>
		public static void SafeSetSprite(this SpriteRenderer renderer, Sprite sprite)
		{
			if (renderer != null) renderer.sprite = sprite;
		}

		/// <summary>
		/// Sets the sprite rendering layer and order.
		/// </summary>
		public static void SetSorting(this Renderer renderer, string layer, int order)
		{
			if (renderer.IsNull()) return;
			renderer.sortingLayerName = layer;
			renderer.sortingOrder = order;
		}

		/// <summary>
		/// Sets the sprite rendering layer and order.
		/// </summary>
		public static void SetSorting(this Renderer renderer, int layer, int order)
		{
			if (renderer.IsNull()) return;
			renderer.sortingLayerID = layer;
			renderer.sortingOrder = order;
		}

		/// <summary>
		/// Sets the sort group rendering layer and order.
		/// </summary>
		public static void SetSorting(this SortingGroup group, string layer, int order)
		{
			if (group.IsNull()) return;
			group.sortingLayerName = layer;
			group.sortingOrder = order;
		}

		/// <summary>
		/// Sets the sort group rendering layer and order.
		/// </summary>
		public static void SetSorting(this SortingGroup group, int layer, int order)
		{
			if (group.IsNull()) return;
			group.sortingLayerID = layer;
			group.sortingOrder = order;
		}


		/// <summary>
		/// Gets the renderer and compares using <see cref="Compare(Renderer, Renderer)"/>
		/// </summary>
		public static int Compare(this Component a, Component b)
		{
			Renderer left = a.GetComponent<Renderer>();
			Renderer right = b.GetComponent<Renderer>();
			return Compare(left, right);
		}


		/// <summary>
		/// Compares objects o1 and o2 for sorting.
		/// </summary>
		/// <returns>-1 if o1 should be rendered over o2, 1 in the opposite case, 0 if they are equivalent.</returns>
		public static int Compare(this Renderer a, Renderer b)
		{
			bool isLeftValid = a.IsNotNull();
			bool isRightValid = b.IsNotNull();
			int validComparison = isLeftValid.CompareTo(isRightValid);
			if (validComparison != 0 || a.IsNull()) return validComparison; // If one of them is null, sorts before the other one.
			int left = SortingLayer.GetLayerValueFromName(a.sortingLayerName);
			int right = SortingLayer.GetLayerValueFromName(b.sortingLayerName);
			if (left == right)
			{
				// Same layer, order matters now
				int leftOrder = a.sortingOrder;
				int rightOrder = b.sortingOrder;
				if (leftOrder == rightOrder)
				{
					// Same order level, we don't know which one is in front
					return 0;
				}
				// Sorting in descending order, so zero is in front of ten layer infinity pluses
				else if (leftOrder >= rightOrder)
				{
					// Left item is in front
					return -1;
				}
				else
				{
					// Left item is behind
					return 1;
				}
			}
			// Otherwise, return layer comparison
			else if (left >= right)
			{
				return -1;
			}
			else
			{
				return 1;
			}
		}

		/// <summary>
		/// Compares objects o1 and o2 for sorting.
		/// </summary>
		/// <returns>-1 if o1 should be rendered over o2, 1 in the opposite case, 0 if they are equivalent.</returns>
		public static int Compare(this SortingGroup a, SortingGroup b)
		{
			// Same layer, order matters now
			if (a.sortingLayerID == b.sortingLayerID)
			{
				// Same layer, order matters now
				if (a.sortingOrder == b.sortingOrder)
				{
					// Same order level, we don't know which one is in front
					return 0;
				}
				// Sorting in descending order, so zero is in front of ten layer infinity pluses
				else if (a.sortingOrder >= b.sortingOrder)
				{
					// Left item is in front
					return -1;
				}
				else
				{
					// Left item is behind
					return 1;
				}
			}
			// Otherwise, return layer comparison
			else if (SortingLayer.GetLayerValueFromID(a.sortingLayerID) >= SortingLayer.GetLayerValueFromID(b.sortingLayerID))
			{
				return -1;
			}
			else
			{
				return 1;
			}
		}

		/// <summary>
		/// Sort the list based on rendering layer and order.
		/// </summary>
		public static void SortByRenderingOrder<T>(this List<T> renderers) where T : Renderer
		{
			renderers.Sort(Compare);
		}

		/// <summary>
		/// Sort the list based on rendering layer and order.
		/// </summary>
		public static void SortByRendering<T>(this List<T> renderers) where T : Component
		{
			renderers.Sort(Compare);
		}

		/// <summary>
		/// Sort the list based on rendering layer and order.
		/// </summary>
		public static void SortByRendering(this List<SortingGroup> renderers)
		{
			renderers.Sort(Compare);
		}

		/// <summary>
		/// Releases a temporary render texture.
		/// </summary>
		public static void ReleaseTemporary(this RenderTexture rt)
		{
			RenderTexture.ReleaseTemporary(rt);
		}

		/// <summary>
		/// Gets the local rect of the sprite renderer.
		/// </summary>
		public static bool TryGetLocalRect(this SpriteRenderer renderer, out Rect rect)
		{
			if (renderer.IsNull() || renderer.sprite.IsNull())
			{
				rect = default;
				return false;
			}
			Bounds bounds = renderer.localBounds;
			rect = new Rect(bounds.min, bounds.size);
			return true;
		}

		/// <summary>
		/// Gets the world rect of the sprite renderer.
		/// </summary>
		public static bool TryGetWorldRect(this SpriteRenderer renderer, out Rect rect)
		{
			if (renderer.IsNull() || renderer.sprite.IsNull())
			{
				rect = default;
				return false;
			}
			Bounds bounds = renderer.bounds;
			rect = new Rect(bounds.min, bounds.size);
			return true;
		}
	}
}
