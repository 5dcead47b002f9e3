/*
 * A serializable provider that always succeeds. It maps _rect.position into the current safe area
 * through GetPositionByPivot, then places _rect so that its _pivot point sits at the mapped
 * position.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	[Serializable]
	public class ScreenRectProvider : IRectProvider
	{
		[SerializeField] private Vector2 _pivot;
		[SerializeField] private Rect _rect;


		public Vector2 Pivot
		{
			get { return _pivot; }
			set { _pivot = value; }
		}
		public Rect Rect
		{
			get { return _rect; }
			set { _rect = value; }
		}


		public bool TryGetWorldRect(out Rect rect)
		{
			Rect screen = Screen.safeArea;
			rect = Rect.SetPositionByPivot(_pivot, screen.GetPositionByPivot(_rect.position));

			return true;
		}
	}
}
