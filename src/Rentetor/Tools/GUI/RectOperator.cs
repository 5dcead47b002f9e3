/*
 * Base for components that drive their own RectTransform from a combination of RectMaster rects.
 * While enabled it subscribes to change notifications from each referenced master and its
 * reference. On every change it gathers the world rects of the active masters and passes them to
 * the subclass's TryPerformRect. On success it drives position, rotation, scale and size through a
 * DrivenRectTransformTracker and applies the resulting world rect; disabling unsubscribes and
 * releases those properties.
 */
using System;
using System.Collections.Generic;
using Values;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.GUI
{
	[ExecuteAlways]
	[RequireComponent(typeof(RectTransform))]
	public abstract class RectOperator : UIBehaviour
	{
		[SerializeField] private List<RectMasterValueReference> _rects;

		/// <summary>
		/// Anchors are not in this set, so they stay editable while the other layout values are
		/// driven.
		/// </summary>
		private const DrivenTransformProperties LockTransformConfiguration =
			DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.Rotation
			| DrivenTransformProperties.Scale | DrivenTransformProperties.SizeDelta; // 12534

		private DrivenRectTransformTracker _tracker;
		private List<RectMasterReference> _registeredReferences;
		private List<RectMaster> _registeredRects;
		/// <summary>
		/// Cached so that one delegate instance is passed to every subscribe and unsubscribe call,
		/// instead of allocating a new delegate each time.
		/// </summary>
		private Action _onRectChangeCallback;
		private List<RectMasterReference> RegisteredReferences => _registeredReferences ??= new List<RectMasterReference>();
		private List<RectMaster> RegisteredRects => _registeredRects ??= new List<RectMaster>();
		protected Action OnRectChangeCallback => _onRectChangeCallback ??= OnRectChange;



		protected abstract bool TryPerformRect(List<Rect> rects, out Rect worldRect);
		protected virtual void AdditionnalRegister(bool toggle) { }



		protected void OnRectChange()
		{
			UpdateRectOperation();
		}



		protected override void OnEnable()
		{
			base.OnEnable();
			Register(true);
			UpdateRectOperation();
		}

		protected override void OnDisable()
		{
			Register(false);
			base.OnDisable();

			_tracker.Clear();
		}


		/// <summary>
		/// The previous lists are always unsubscribed and cleared before resubscribing. Repeated
		/// calls from OnEnable and every UpdateRectOperation therefore never stack subscriptions,
		/// and they pick up any change made to _rects.
		/// </summary>
		private void Register(bool toggle)
		{
			List<RectMasterReference> references = RegisteredReferences;
			List<RectMaster> values = RegisteredRects;

			if (toggle is false)
			{
				Register(references, false);
				Register(values, false);

				references.Clear();
				values.Clear();

				AdditionnalRegister(false);
				return;
			}

			Register(references, false);
			Register(values, false);
			references.Clear();
			values.Clear();

			_rects.FillReferences<RectMaster, RectMasterReference>(references);
			_rects.FillValues<RectMaster, RectMasterReference>(values);

			Register(references, true);
			Register(values, true);

			AdditionnalRegister(true);
		}

		private void Register(List<RectMasterReference> reference, bool toggle)
		{
			foreach (RectMasterReference r in reference)
			{
				r.Listen(this, OnRectChangeCallback, toggle);
			}
		}

		private void Register(List<RectMaster> masters, bool toggle)
		{
			foreach (RectMaster r in masters)
			{
				r.RegisterUpdateCallback(this, OnRectChangeCallback, toggle);
			}
		}


		private void UpdateRectOperation()
		{
			// Brings subscriptions in line with the current enabled state before doing any work; a
			// disabled component only unsubscribes.
			Register(isActiveAndEnabled);
			if (isActiveAndEnabled is false)
			{
				return;
			}

			using (PoolableList<Rect>.Pool(out List<Rect> worlds))
			{
				// With no usable masters the list stays empty, and TryPerformRect still decides
				// whether an empty input yields a rect.
				if (_rects.IsNullOrEmpty() is false)
				{
					foreach (RectMasterValueReference vref in _rects)
					{
						RectMaster master = vref.SafeGetOrDefault();
						RectTransform target = master?.Master;

						if (target.IsNull() || master.isActiveAndEnabled is false)
						{
							continue;
						}

						Rect masterRect = target.GetWorldRect();
						worlds.Add(masterRect);
					}
				}

				// A failed operation clears the tracker and leaves the transform untouched.
				if (TryPerformRect(worlds, out Rect screen) is false)
				{
					_tracker.Clear();
					return;
				}

				if (transform is RectTransform self)
				{
					// Clearing before Add keeps only the entry from this update in the tracker.
					_tracker.Clear();
					_tracker.Add(this, self, LockTransformConfiguration);
					self.ApplyWorldRect(screen);
				}
			}
		}
	}
}
