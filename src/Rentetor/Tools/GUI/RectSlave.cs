/*
 * Snaps its RectTransform onto the master rect supplied by the ARectSlave base. Each UpdateSlave
 * applies that world rect and drives position, rotation, scale and size. When there is no master
 * rect, it releases the driven properties instead, as unregistering also does.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	[ExecuteAlways]
	[RequireComponent(typeof(RectTransform))]
	public class RectSlave : ARectSlave
	{
		private DrivenRectTransformTracker _tracker;


		protected override void AdditionalRegister(bool toggle)
		{
			base.AdditionalRegister(toggle);
			if (toggle)
			{
				return;
			}

			_tracker.Clear();
		}


		protected override void UpdateSlave()
		{
			if (TryGetMasterRect(out Rect worldRect) is false)
			{
				_tracker.Clear();
				return;
			}

			RectTransform slave = (RectTransform) transform;
			ApplyRect(slave, worldRect);
		}

		protected void ApplyRect(RectTransform slave, Rect worldRect)
		{
			_tracker.Add(this, slave, DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.Rotation
				| DrivenTransformProperties.Scale | DrivenTransformProperties.SizeDelta);
			slave.ApplyWorldRect(worldRect);
		}
	}
}
