/*
 * Reports a preferred width and height equal to the rect size of a master RectTransform, so layout
 * groups size this element after another object. The master comes from a RectMasterValueReference
 * and falls back to the parent RectTransform when the reference or its value is null. While
 * enabled, the component listens to the shared reference, so it can re-register when the reference
 * changes. It also listens to the RectMaster's update callback and requests a rebuild of its own
 * layout when the master rect changes. Minimum and flexible sizes are reported as -1 on both axes.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Values;

namespace Rentetor.Tools.GUI
{
	/// <summary>
	/// Basically a copy paste of the layout element
	/// You just need to set an object to master and his size will be used instead of this layout value
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class LayoutElementSlave : UIBehaviour, ILayoutElement, ILayoutIgnorer
	{
		[SerializeField]
		private RectMasterValueReference _master;

		private RectMasterReference _registerMasterReference;
		private RectMaster     _registerMaster;

		#region Clean Code
		/// <summary>
		/// Both callbacks are cached so that the same delegate instance is passed when registering
		/// and when unregistering.
		/// </summary>
		private Action     _onReferenceChangedCallback;
		private Action     OnReferenceChangedCallback      => _onReferenceChangedCallback ??= OnReferenceValueChanged;

		private Action     _onMasterRectChangeCallback;
		private Action     OnMasterRectChangeCallback      => _onMasterRectChangeCallback ??= () => OnMasterRectChange();
		#endregion

		private bool _isDirty;
		private int _lastUpdateFrameCount;
		#region MonoBehaviour
		protected override void OnEnable()
		{
			base.OnEnable();

			Register(true);
			LayoutUtilities.SafeRequestRebuildLayout(transform);
		}

		protected override void OnDisable()
		{
			Register(false);
			LayoutUtilities.SafeRequestRebuildLayout(transform);

			base.OnDisable();
		}
		#endregion
		#region Interface

		[SerializeField]
		private int _layoutPriority;

		public int LayoutPriority
		{
			get => _layoutPriority;
			set
			{
				_layoutPriority = value;
				UpdateLayout();
			}
		}
		#endregion
		#region Life time	
		private RectTransform Master
		{
			get
			{
				if (_master == null)
				{
					return transform.parent as RectTransform;
				}

				RectMaster master = _master.GetValue;
				return master == null ? transform.parent as RectTransform : master.Master;
			}
		}

		/// <summary>
		/// With no master, every field is -1, so preferredWidth and preferredHeight also report -1.
		/// </summary>
		private Rect MasterRect => Master?.rect ?? new Rect(-1, -1, -1, -1);
		#endregion
		#region ILayoutElement
		public float minWidth => -1;

		public float flexibleWidth => -1;

		public float preferredWidth => MasterRect.width;

		public float minHeight => -1;

		public float flexibleHeight => -1;

		public float preferredHeight => MasterRect.height;

		public int layoutPriority
		{
			get => LayoutPriority;
			set => LayoutPriority = value;
		}

		public bool ignoreLayout
		{
			get
			{
				// Whether this element is ignored by layout follows the master's ignore state
				// rather than a setting of its own.
				return LayoutUtilities.IsIgnoreLayout(Master, out var _);
			}
		}

		public void CalculateLayoutInputHorizontal()
		{

		}

		public void CalculateLayoutInputVertical()
		{

		}

		public void SetLayoutHorizontal()
		{

		}

		public void SetLayoutVertical()
		{

		}
		#endregion
		#region Private
		private void UpdateLayout()
		{
			LayoutUtilities.SafeRequestRebuildLayout(transform);
		}

		private void Register(bool toggle)
		{
			// Earlier registrations are always released first, so calling Register again with true
			// never leaves a listener on an old reference or master.
			if (_registerMasterReference != null)
			{
				_registerMasterReference.Listen(this, OnReferenceChangedCallback, false);
				_registerMasterReference = null;
			}

			if (_registerMaster != null)
			{
				_registerMaster.RegisterUpdateCallback(this, OnMasterRectChangeCallback, false);
				_registerMaster = null;
			}

			if (!toggle)
			{
				return;
			}

			// Listening on the shared reference lets OnReferenceValueChanged re-run Register when
			// the reference points to another RectMaster.
			if (_master?.TryGetSharedValue(out _registerMasterReference) ?? false)
			{
				_registerMasterReference.Listen(this, OnReferenceChangedCallback, true);
			}

			// Without a RectMaster value, only the reference listener stays in place and the size
			// falls back to the parent.
			RectMaster master = _master.SafeGetOrDefault<RectMaster>();
			if (master == null)
			{
				return;
			}

			_registerMaster = master;

			_registerMaster.RegisterUpdateCallback(this, OnMasterRectChangeCallback, true);
		}

		private void OnReferenceChanged()
		{
			Register(isActiveAndEnabled);
			OnMasterRectChange();
		}

		private void OnReferenceValueChanged()
		{
			// Passing isActiveAndEnabled means that a change arriving while disabled only drops
			// listeners instead of adding them.
			Register(isActiveAndEnabled);
			OnMasterRectChange();
		}

		private void OnMasterRectChange()
		{
			// Rebuild requests are skipped while inactive; OnEnable requests one when the
			// component comes back.
			if (!isActiveAndEnabled)
			{
				return;
			}

			UpdateLayout();
		}
		#endregion
	}
}
