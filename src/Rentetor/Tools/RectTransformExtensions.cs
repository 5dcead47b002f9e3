using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
namespace Rentetor.Tools
{
    /// <summary>
    /// Contains extensions for RectTransform and Rect manipulation. <br/>
    /// Please consult Extensions.md documentation manual for more information on method usage.
    /// </summary>
    public static class RectTransformExtensions
    {
		/// <summary>
		/// The driven properties for <see cref="SetRectPosition(RectTransform, RectTransform)"/> and <see cref="SetRectWithCurrentAnchors(RectTransform, RectTransform)"/> methods.
		/// </summary>
		public const DrivenTransformProperties ApplyWorldDriven = DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.SizeDelta | DrivenTransformProperties.Rotation | DrivenTransformProperties.Scale;

		/// <summary>
		/// Sets the world-space position and scale of the slave RectTransform to be exactly the same as the target RectTransform.
		/// </summary>
		/// <remarks>If the scaling factors of the two RectTransforms match up, the result is seamless; but if they do not, you can get gaps and overlaps.</remarks>
		/// <param name="slave">The <see cref="RectTransform"/> to move.</param>
		/// <param name="target">The <see cref="RectTransform"/> to use as a target.</param>
		public static void SetRectPosition(this RectTransform slave, RectTransform target)
		{
			slave.SynchronizeTransformWith(target);
			if (slave.IsNull() || target.IsNull()) return;
			Rect targetRect = target.rect;
			Rect slaveRect = slave.rect;
			slave.anchoredPosition += targetRect.position - slaveRect.position;
		}

		/// <summary>
		/// Sets the world space position, rotation, scale and size of the slave <see cref="RectTransform"/> to be exactly the same as the target <see cref="RectTransform"/>,
		/// While keeping the slave's anchors current values.
		/// </summary>
		public static void SetRectWithCurrentAnchors(this RectTransform slave, RectTransform target)
		{
			if (slave.IsNull() || target.IsNull()) return;
			Rect targetRect = target.rect;
			slave.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, targetRect.width);
			slave.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, targetRect.height);
			slave.SetRectPosition(target);
		}

		/// <summary>
		/// Sets the <see cref="RectTransform.anchorMin"/> and <see cref="RectTransform.anchorMax"/> values of the slave RectTransform to exactly match the target RectTransform.
		/// </summary>
		public static void SetRectAnchors(this RectTransform slave, RectTransform target)
		{
			if (slave.IsNull() || target.IsNull()) return;
			slave.anchorMin = target.anchorMin;
			slave.anchorMax = target.anchorMax;
		}

		/// <summary>
		/// Gets the <see cref="RectTransform"/> rect in local space.
		/// </summary>
		public static Rect GetLocalRect(this RectTransform rect)
		{
			if (rect.IsNull()) return default;
			return rect.rect.SetPositionByPivot(rect.pivot, rect.localPosition);
		}

		/// <summary>
		/// Copies a <see cref="RectTransform"/> and applies this copy on a target.
		/// </summary>
		/// <param name="target">The rectTransform to overwrite</param>
		/// <param name="from">The rectTransform to copyLoad the target, is not kept as is</param>
		public static void CopyRectTransform(this RectTransform target, RectTransform from)
		{
			target.SetParent(from.parent);

			target.pivot = from.pivot;
			target.anchorMin = from.anchorMin;
			target.anchorMax = from.anchorMax;
			target.sizeDelta = from.sizeDelta;
			target.anchoredPosition3D = from.anchoredPosition3D;
			target.rotation = from.rotation;
			target.localScale = from.localScale;
		}

		/// <summary>
		/// Gets the rect of rect transform in world space
		/// </summary>
		public static Rect GetWorldRect(this RectTransform rectTransform)
		{
			Rect rect = rectTransform.rect;
			return rectTransform.TransformRect(rect);
		}

		/// <summary>
		/// Gets the rect of a simple transform in world space
		/// </summary>
		public static Rect GetWorldRect(this Transform transform)
		{
			if (transform is RectTransform target) return target.GetWorldRect();
			else
			{
				return new Rect(transform.position, Vector2.zero);
			}

		}

		/// <summary>
		/// Apply a rect transform the world rect <br/>
		/// WARNING: new rect will have 0 rotation and 1 scale each
		/// </summary>
		public static void ApplyWorldRect(this RectTransform rectTransform, Rect rect)
		{
			Rect parentRect;
			if (rectTransform.parent == null)
			{
				parentRect = rect;
			}
			else
			{
				if (rectTransform.parent is RectTransform rectTransformParent)
				{
					parentRect = rectTransformParent.InverseTransformRect(rect);
				}
				else
				{
					parentRect = new Rect(rect.position - (Vector2)rectTransform.parent.position, rect.size);
				}
			}

			rectTransform.rotation = Quaternion.identity;
			rectTransform.localScale = Vector3.one;
			rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, parentRect.width);
			rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, parentRect.height);
			rectTransform.localPosition = GetPositionByPivot(parentRect, rectTransform.pivot);
		}

		/// <summary>
		/// Apply a rect transform the LOCAL rect <br/>
		/// WARNING: new rect will have 0 rotation and 1 scale each
		/// </summary>
		public static void ApplyLocalRect(this RectTransform rectTransform, Rect localRect)
		{
			rectTransform.localRotation = Quaternion.identity;
			rectTransform.localScale = Vector3.one;
			rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, localRect.width);
			rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, localRect.height);
			rectTransform.localPosition = GetPositionByPivot(localRect, rectTransform.pivot);
		}

		/// <summary>
		/// Transforms a rect
		/// </summary>
		public static Rect TransformRect(this RectTransform rectTransform, Rect rect)
		{
			Vector2 min = rectTransform.TransformPoint(rect.min);
			Vector2 max = rectTransform.TransformPoint(rect.max);
			if (min.x > max.x)
			{
				(min.x, max.x) = (max.x, min.x);
			}
			if (min.y > max.y)
			{
				(min.y, max.y) = (max.y, min.y);
			}
			return new Rect
			{
				min = min,
				max = max
			};
		}

		/// <summary>
		/// Inverse transforms a rect
		/// </summary>
		public static Rect InverseTransformRect(this RectTransform rectTransform, Rect rect)
		{
			Vector2 min = rectTransform.InverseTransformPoint(rect.min);
			Vector2 max = rectTransform.InverseTransformPoint(rect.max);
			return new Rect
			{
				min = min,
				max = max
			};
		}

		/// <summary>
		/// Safely sets the <see cref="RectTransform"/> anchors max, in case the given <paramref name="rectTransform"/> is null.
		/// </summary>
		public static void SafeSetAnchorMax(this RectTransform rectTransform, Vector2 anchorMax)
		{
			if (rectTransform.IsNull()) return;
			rectTransform.anchorMax = anchorMax;
		}

		/// <summary>
		/// Safely sets the <see cref="RectTransform"/> anchors min, in case the given <paramref name="rectTransform"/> is null.
		/// </summary>
		public static void SafeSetAnchorMin(this RectTransform rectTransform, Vector2 anchorMin)
		{
			if (rectTransform.IsNull()) return;
			rectTransform.anchorMin = anchorMin;
		}

		/// <summary>
		/// Sets the position of given Rect
		/// </summary>
		public static Rect SetPosition(this Rect rect, Vector2 position)
		{
			rect.position = position;
			return rect;
		}

		/// <summary>
		/// Gets the position of point depending on the rect's pivot
		/// </summary>
		public static Vector2 GetPositionByPivot(this Rect rect, Vector2 pivot)
		{
			Vector2 min = rect.min;
			Vector2 size = rect.size;
			//Position pivot is based on a ratio of size
			Vector2 pivotPosition = size * pivot;
			//Position is offseted by the min (position is the bottom left)
			return pivotPosition + min;
		}

		public static Vector2 GetPointOnRectEdge(this Rect rect, Vector2 dir)
		{
			if (dir != Vector2.zero)
			{
				dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
			}
			dir = rect.center + Vector2.Scale(rect.size, dir * 0.5f);
			return dir;
		}

		/// <summary>
		/// Sets the position of given Rect depending on the rect's pivot
		/// </summary>
		public static Rect SetPositionByPivot(this Rect rect, Vector2 pivot, Vector2 position)
		{
			Vector2 size = rect.size;
			Vector2 pivotPosition = size * pivot;
			return new Rect(position - pivotPosition, size);
		}

		/// <summary>
		/// Sets the size of given Rect
		/// </summary>
		/// <param name="pivot">The pivot measure reference</param>
		public static Rect SetSize(this Rect rect, Vector2 size, Vector2 pivot = default)
		{
			return new Rect(Vector2.zero, size).SetPositionByPivot(pivot, rect.GetPositionByPivot(pivot));
		}

		/// <summary>
		/// Checks whether a container rect contains the values of another rect
		/// </summary>
		/// <returns>True if the container fully contains the rect. False otherwise</returns>
		public static bool Contains(this Rect container, Rect rect)
		{
			return container.Contains(rect.min) && container.Contains(rect.max);
		}

		/// <summary>
		/// Moves a rect in a container.
		/// </summary>
		public static Rect MoveIn(this Rect rect, Rect container)
		{
			// Keeps rect in container while trying to conserve size
			float spaceLeft = container.xMin - rect.xMin;
			if (spaceLeft > 0f) rect.x += spaceLeft;
			float spaceRight = container.xMax - rect.xMax;
			if (spaceRight < 0f) rect.x += spaceRight;
			float spaceBottom = container.yMin - rect.yMin;
			if (spaceBottom > 0f) rect.y += spaceBottom;
			float spaceTop = container.yMax - rect.yMax;
			if (spaceTop < 0f) rect.y += spaceTop;
			return rect;
		}

		/// <summary>
		/// Moves a position within a rect.
		/// </summary>
		public static Vector2 MoveIn(this Rect rect, Vector2 position)
		{
			return new Vector2(
				Mathf.Clamp(position.x, rect.xMin, rect.xMax),
				Mathf.Clamp(position.y, rect.yMin, rect.yMax)
			);
		}

		/// <summary>
		/// Moves a rect outside an extra rect in the given direction.
		/// </summary>
		public static Rect MoveOut(this Rect rect, Rect extra, Vector2 direction)
		{
			if (!extra.Overlaps(rect)) return rect;
			if (direction == Vector2.zero) return rect;

			// Finds best delta to move rect
			float delta = Mathf.Infinity;

			float cos = Vector2.Dot(direction, Vector2.left);
			if (cos > 0f)
			{
				float distance = rect.xMax - extra.xMin; // Push from left to right
				float weightedDistance = distance / cos;
				if (distance > 0f && weightedDistance < delta) delta = weightedDistance;
			}

			cos = Vector2.Dot(direction, Vector2.right);
			if (cos > 0f)
			{
				float distance = extra.xMax - rect.xMin; // Push from right to left
				float weightedDistance = distance / cos;
				if (distance > 0f && weightedDistance < delta) delta = weightedDistance;
			}

			cos = Vector2.Dot(direction, Vector2.down);
			if (cos > 0f)
			{
				float distance = rect.yMax - extra.yMin; // Push from bottom to up
				float weightedDistance = distance / cos;
				if (distance > 0f && weightedDistance < delta) delta = weightedDistance;
			}

			cos = Vector2.Dot(direction, Vector2.up);
			if (cos > 0f)
			{
				float distance = extra.yMax - rect.yMin; // Push from up to bottom
				float weightedDistance = distance / cos;
				if (distance > 0f && weightedDistance < delta) delta = weightedDistance;
			}

			if (delta <= 0f || float.IsInfinity(delta)) return rect; // No solution or direction is 0	
			rect.position += delta * direction;
			return rect;
		}

		/// <summary>
		/// Apply a rect scale
		/// </summary>
		public static Rect Scale(this Rect rect, Vector2 factor)
		{
			rect.xMin *= factor.x;
			rect.xMax *= factor.x;
			rect.yMin *= factor.y;
			rect.yMax *= factor.y;
			return rect;
		}

		/// <summary>
		/// Converts a rect 
		/// </summary>
		public static Rect ConvertToIMGUI(this Rect rect, Rect screenRect)
		{
			float height = screenRect.height;
			float min = height - rect.yMax;
			float max = height - rect.yMin;
			rect.yMin = min;
			rect.yMax = max;
			return rect;
		}

		/// <summary>
		/// Converts a rect 
		/// </summary>
		public static Rect ConvertToUI(this Rect rect, Rect screenRect)
		{
			return rect.ConvertToIMGUI(screenRect);
		}

		/// <summary>
		/// Expands a container to fit a rect
		/// </summary>
		public static Rect Expand(this Rect container, Rect rect)
		{
			return new Rect
			{
				xMin = Mathf.Min(rect.xMin, container.xMin),
				yMin = Mathf.Min(rect.yMin, container.yMin),
				xMax = Mathf.Max(rect.xMax, container.xMax),
				yMax = Mathf.Max(rect.yMax, container.yMax)
			};
		}

		/// <summary>
		/// Expands a rect to fit a rect
		/// </summary>
		public static Rect ExpandTo(this Rect rect, Vector2 pos)
		{
			if (pos.x < rect.xMin) rect.xMin = pos.x;
			else if (pos.x > rect.xMax) rect.xMax = pos.x;
			if (pos.y < rect.yMin) rect.yMin = pos.y;
			else if (pos.y > rect.yMax) rect.yMax = pos.y;
			return rect;
		}

		/// <summary>
		/// Removes the intersection of a rect with another
		/// </summary>
		public static Rect Remove(this Rect rect, Rect other)
		{
			float xMinDelta = other.xMax - rect.xMin;
			if (xMinDelta <= 0f) return rect;
			float xMaxDelta = rect.xMax - other.xMin;
			if (xMaxDelta <= 0f) return rect;
			float yMinDelta = other.yMax - rect.yMin;
			if (yMinDelta <= 0f) return rect;
			float yMaxDelta = rect.yMax - other.yMin;
			if (yMaxDelta <= 0f) return rect;

			RemoveTheSmallestDeltaSide(ref rect, xMinDelta, xMaxDelta, yMinDelta, yMaxDelta);
			return rect;
		}


		/// <summary>
		/// Smoothly interpolate a rect based on position and size using <see cref="Mathf.SmoothDamp(float, float, ref float, float, float, float)"/>
		/// </summary>
		public static Rect SmoothDamp(this Rect rect, Rect target, ref Vector2 positionVelocity, ref Vector2 sizeVelocity, SSmoothDamp positionSmooth, SSmoothDamp sizeSmooth)
		{
			Vector2 position = rect.position.SmoothDamp(target.position, ref positionVelocity, positionSmooth);
			Vector2 size = rect.size.SmoothDamp(target.size, ref sizeVelocity, sizeSmooth);
			return new Rect(position, size);
		}

		/// <summary>
		/// Smoothly interpolate a rect based on position and size using <see cref="Mathf.SmoothDamp(float, float, ref float, float, float, float)"/>
		/// </summary>
		public static Rect SmoothDamp(this Rect rect, Rect target, ref Rect velocity, SSmoothDamp positionSmooth, SSmoothDamp sizeSmooth)
		{
			Vector2 positionVelocity = velocity.position;
			Vector2 sizeVelocity = velocity.size;
			Rect result = rect.SmoothDamp(target, ref positionVelocity, ref sizeVelocity, positionSmooth, sizeSmooth);
			velocity.position = positionVelocity;
			velocity.size = sizeVelocity;
			return result;
		}

		/// <summary>
		/// Smoothly interpolate a rect based on position and size using <see cref="Mathf.SmoothDamp(float, float, ref float, float, float, float)"/>
		/// </summary>
		public static Rect SmoothDamp(this Rect rect, Rect target, ref Vector2 positionVelocity, ref Vector2 sizeVelocity, SSmoothDamp smooth)
		{
			return rect.SmoothDamp(target, ref positionVelocity, ref sizeVelocity, smooth, smooth);
		}

		/// <summary>
		/// Smoothly interpolate a rect based on position and size using <see cref="Mathf.SmoothDamp(float, float, ref float, float, float, float)"/>
		/// </summary>
		public static Rect SmoothDamp(this Rect rect, Rect target, ref Rect velocity, SSmoothDamp smooth)
		{
			return rect.SmoothDamp(target, ref velocity, smooth, smooth);
		}

		/// <summary>
		/// Round a rect by integer values
		/// </summary>
		public static RectInt RoundToInt(this Rect rect)
		{
			return new RectInt(
				Mathf.RoundToInt(rect.xMin),
				Mathf.RoundToInt(rect.yMin),
				Mathf.RoundToInt(rect.width),
				Mathf.RoundToInt(rect.height)
				);
		}

		private static void RemoveTheSmallestDeltaSide(ref Rect rect, float xMinDelta, float xMaxDelta, float yMinDelta, float yMaxDelta)
		{
			float w = rect.width;
			float h = rect.height;

			float xMinRatio = w > 0 ? xMinDelta / w : 0f;
			float xMaxRatio = w > 0 ? xMaxDelta / w : 0f;
			float yMinRatio = h > 0 ? yMinDelta / h : 0f;
			float yMaxRatio = h > 0 ? yMaxDelta / h : 0f;

			if (xMinRatio < yMaxRatio)
			{
				if (xMinRatio < yMinRatio)
				{
					if (xMinRatio < xMaxRatio)
					{
						rect.xMin += xMinDelta;
					}
					else
					{
						rect.xMax -= xMaxDelta;
					}
				}
				else
				{
					if (yMinRatio < xMaxRatio)
					{
						rect.yMin += yMinDelta;
					}
					else
					{
						rect.xMax -= xMaxDelta;
					}
				}
			}
			else
			{
				if (yMaxRatio < yMinRatio)
				{
					if (yMaxRatio < xMaxRatio)
					{
						rect.yMax -= yMaxDelta;
					}
					else
					{
						rect.xMax -= xMaxDelta;
					}
				}
				else
				{
					if (yMinRatio < xMaxRatio)
					{
						rect.yMin += yMinDelta;
					}
					else
					{
						rect.xMax -= xMaxDelta;
					}
				}
			}
		}

		/// <summary>
		/// Adds a <see cref="SRectOffset"/> to a <see cref="Rect"/>
		/// </summary>
		public static Rect Add(this Rect rect, SRectOffset offset)
		{
			return rect.AddPaddingOut(offset.Left, offset.Right, offset.Top, offset.Bottom);
		}

		/// <summary>
		/// Remove a <see cref="SRectOffset"/> to a <see cref="Rect"/>
		/// </summary>
		public static Rect Remove(this Rect rect, SRectOffset offset)
		{
			return rect.AddPaddingIn(offset.Left, offset.Right, offset.Top, offset.Bottom);
		}

		/// <summary>
		/// Adds a sprite border to a rect.
		/// </summary>
		public static Rect AddSpriteBorder(this Rect rect, Vector4 spriteBorder)
		{
			return rect.AddPaddingIn(spriteBorder.x, spriteBorder.z, spriteBorder.w, spriteBorder.y);
		}

		/// <summary>
		/// Remove padding to a <see cref="Rect"/>
		/// </summary>
		public static Rect AddPaddingIn(this Rect rect, float left, float right, float top, float bottom)
		{
			return rect.AddPaddingOut(-left, -right, -top, -bottom);
		}

		/// <summary>
		/// Add padding to a <see cref="Rect"/>
		/// </summary>
		public static Rect AddPaddingOut(this Rect rect, float left, float right, float top, float bottom)
		{
			return new Rect(rect.xMin - left, rect.yMin - bottom, rect.width + left + right, rect.height + bottom + top);
		}

		/// <summary>
		/// Lerp safely between <see cref="RectTransform.rect"/> and <see cref="Transform"/> with a clamped <paramref name="lerp"/>.
		/// </summary>
		public static void Lerp(this RectTransform rect, RectTransform start, RectTransform end, float lerp)
		{
			rect.LerpUnclamped(start, end, Mathf.Clamp01(lerp));
		}

		/// <summary>
		/// Lerp safely between <see cref="RectTransform.rect"/> and <see cref="Transform"/> between start and end.
		/// </summary>
		public static void LerpUnclamped(this RectTransform rect, RectTransform start, RectTransform end, float lerp)
		{
			rect.LerpUnclampedSize(start, end, lerp);
			rect.LerpUnclampedPivot(start, end, lerp);
			rect.LerpUnclamped((Transform)start, (Transform)end, lerp);
		}

		/// <summary>
		/// Lerp safely between <see cref="RectTransform.sizeDelta"/> with a clamped <paramref name="lerp"/>.
		/// </summary>
		public static void LerpSize(this RectTransform rect, RectTransform start, RectTransform end, float lerp)
		{
			rect.LerpUnclampedSize(start, end, Mathf.Clamp01(lerp));
		}

		/// <summary>
		/// Lerp safely between <see cref="RectTransform.sizeDelta"/> between start and end.
		/// </summary>
		public static void LerpUnclampedSize(this RectTransform rect, RectTransform start, RectTransform end, float lerp)
		{
			if (rect.IsNull() || start.IsNull() || end.IsNull()) return;
			Rect startRect = start.rect;
			Rect endRect = end.rect;
			float width = Mathf.LerpUnclamped(startRect.width, endRect.width, lerp);
			float height = Mathf.LerpUnclamped(startRect.height, endRect.height, lerp);
			rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
			rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
		}

		/// <summary>
		/// Lerp safely between <see cref="RectTransform.pivot"/> with a clamped <paramref name="lerp"/>.
		/// </summary>
		public static void LerpPivot(this RectTransform rect, RectTransform start, RectTransform end, float lerp)
		{
			rect.LerpUnclampedPivot(start, end, Mathf.Clamp01(lerp));
		}

		/// <summary>
		/// Lerp safely between <see cref="RectTransform.pivot"/> between start and end.
		/// </summary>
		public static void LerpUnclampedPivot(this RectTransform rect, RectTransform start, RectTransform end, float lerp)
		{
			if (rect.IsNull() || start.IsNull() || end.IsNull()) return;
			Vector2 position = Vector2.LerpUnclamped(start.pivot, end.pivot, lerp);
			rect.pivot = position;
		}

		/// <summary>
		/// Lerp safely between the two values with a clamped <paramref name="lerp"/> value.
		/// </summary>
		public static Rect Lerp(this Rect start, Rect end, float lerp)
		{
			return start.LerpUnclamped(end, Mathf.Clamp01(lerp));
		}

		/// <summary>
		/// Lerp safely between the two values with a unclamped <paramref name="lerp"/> value.
		/// </summary>
		public static Rect LerpUnclamped(this Rect start, Rect end, float lerp)
		{
			return new Rect(
				Vector2.LerpUnclamped(start.position, end.position, lerp),
				Vector2.LerpUnclamped(start.size, end.size, lerp));
		}

		/// <summary>
		/// Serialize on <see cref="RectTransform"/>.
		/// </summary>
		public static RectTransformData Serialize(this RectTransform rect)
		{
			if (rect == null) return default;
			return new RectTransformData
			{
				LocalPosition = rect.localPosition,
				LocalRotation = rect.localRotation,
				LocalScale = rect.localScale,
				AnchorMin = rect.anchorMin,
				AnchorMax = rect.anchorMax,
				AnchoredPosition = rect.anchoredPosition,
				SizeDelta = rect.sizeDelta,
				Pivot = rect.pivot,
			};
		}

		/// <summary>
		/// Load a serialized <see cref="RectTransform"/>.
		/// </summary>
		public static void Load(this RectTransform rect, RectTransformData data)
		{
			if (rect == null) return;
			rect.localPosition = data.LocalPosition;
			rect.localRotation = data.LocalRotation;
			rect.localScale = data.LocalScale;
			rect.anchorMin = data.AnchorMin;
			rect.anchorMax = data.AnchorMax;
			rect.anchoredPosition = data.AnchoredPosition;
			rect.sizeDelta = data.SizeDelta;
			rect.pivot = data.Pivot;
		}
    }
}
