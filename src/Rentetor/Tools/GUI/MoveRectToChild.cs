/*
 * Slides this RectTransform so that a chosen direct child is brought to the anchor reference, by
 * setting anchoredPosition3D to the child's negated localPosition. Changes only mark the component
 * dirty; LateUpdate then performs the move, either as a jump or as a SmoothDamp approach that ends
 * within _smoothPrecision. While a move is pending, it reports ignoreLayout and can switch off
 * layout controllers under it. It re-enables them when the move ends or the component is disabled.
 * The list of active children is cached and rebuilt lazily, and listeners are called when children
 * are invalidated or the chosen child changes.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Values;
using Object = UnityEngine.Object;

namespace Rentetor.Tools.GUI
{
	[RequireComponent(typeof(RectTransform))]
	public class MoveRectToChild : UIBehaviour, ILayoutSelfController, ILayoutIgnorer, IPropertyDriverObject
	{
		[SerializeField] private SmoothDampValueRef _smoothDamp;
		[SerializeField] private FloatValueRef _smoothPrecision;
		[SerializeField, ValueDropdown(nameof(GetChilds))] private RectTransform _child;
		[SerializeField] private bool _instantMoveOnChildrenChanged = true;
		[SerializeField] private bool _disableLayoutDuringMove = true;

		/// <summary>
		/// Marks the anchored position as driven by this component, so Unity treats it as
		/// controlled. It is cleared on disable.
		/// </summary>
		private DrivenRectTransformTracker _tracker;
		/// <summary>
		/// _isChildrenDirty forces Children to rebuild on next access, _isDirty means a move is
		/// pending, and _isInstant makes that pending move a jump.
		/// </summary>
		private bool _isChildrenDirty;
		private bool _isDirty;
		private bool _isInstant;
		private Vector3 _positionVelocity = Vector3.zero;
		private Action _onChildsChangeCallback;

		/// <summary>
		/// Listener objects are stored alongside the callbacks in _onChildsChangeCallback and are
		/// only added or removed here.
		/// </summary>
		private List<Object> _listeners;
		private RectTransform _root;
		private List<RectTransform> _children;
		private List<MonoBehaviour> _disabledLayouts;

		private List<Object> Listeners => _listeners ?? (_listeners = new List<Object>());

		/// <summary>
		/// Re-caches whenever _root doesn't match transform, which includes the first access when
		/// it is still null.
		/// </summary>
		private RectTransform Root => _root == transform ? _root : _root = transform as RectTransform;

		private List<RectTransform> Children
		{
			get
			{
				// Rebuilds on first access or after SetChildrenDirty; otherwise it returns the
				// cached list.
				if (_children != null && !_isChildrenDirty)
					return _children;
				_isChildrenDirty = false;
				return _children = UpdateChildren(_children);
			}
		}

		private List<MonoBehaviour> DisabledLayout => _disabledLayouts ?? (_disabledLayouts = new List<MonoBehaviour>());

		protected override void OnEnable()
		{
			base.OnEnable();
			SetChildrenDirty();
			// With no chosen child there is nothing to move, so only the children cache is
			// invalidated.
			if (_child.IsNull())
				return;
			SetDirtyInstant();
		}

		protected override void OnDisable()
		{
			// Leaves a jump pending for when the component runs again. ReleaseLayout then
			// re-enables any layout controllers this component switched off.
			SetDirtyInstant();
			base.OnDisable();
			ReleaseLayout();

			_tracker.Clear();
		}

		private void OnTransformChildrenChanged()
		{
			// The flag chooses between snapping and smoothing when children are added, removed or
			// reordered.
			if (_instantMoveOnChildrenChanged)
			{
				SetDirtyInstant();
				return;
			}

			SetDirty();
		}

		private void LateUpdate()
		{
			if (!_isDirty)
				return;
			if (_isInstant)
				UpdateTargetInstant();
			else
				UpdateTarget();
		}

		/// <summary>
		/// Adds or removes a callback that runs whenever SetChildrenDirty is called or the chosen
		/// child is replaced.
		/// </summary>
		public void Listen(Object listener, Action callback, bool toggle)
		{
			if (toggle)
			{
				_onChildsChangeCallback += callback;
				Listeners.Add(listener);
			}
			else
			{
				Listeners.Remove(listener);
				_onChildsChangeCallback -= callback;
			}
		}

		public RectTransform Child
		{
			get => _child;
			set
			{
				// Assigning the same child does nothing, so listeners aren't notified without a
				// change.
				if (_child == value)
					return;

				SetTarget(value);
			}
		}

		public int ChildIndex
		{
			get => IndexOf(_child);
			// Setting an index goes through Child, so it triggers the same move and notifications.
			set => Child = Children.SafeGetWithDefault(value);
		}

		public int ChildCount => Children.Count;

		private int IndexOf(RectTransform child)
			=> Children.IndexOf(child);

		public bool IsChildOf(Transform child, out int childIndex)
		{
			// A transform that isn't a RectTransform, or isn't in the active children list, gives
			// -1 and false.
			childIndex = IndexOf(child as RectTransform);
			return childIndex >= 0;
		}

		public void FillChildren(List<Transform> children)
			=> children.AddRange(Children);

		/// <summary>
		/// While a move is pending, the parent layout is told to ignore this rect so it doesn't
		/// override the animated position.
		/// </summary>
		public bool ignoreLayout => _isDirty;
		/// <summary>
		/// Layout passes only invalidate the children cache and notify listeners; they never move
		/// the rect themselves.
		/// </summary>
		public void SetLayoutHorizontal() => SetChildrenDirty();
		public void SetLayoutVertical() => SetChildrenDirty();

		private List<RectTransform> UpdateChildren(List<RectTransform> children)
		{
			using (transform.Pool(out List<RectTransform> rects))
			{
				// Removes inactive entries, iterating backwards so RemoveAt doesn't skip items.
				// The cached list is then synchronized with what remains.
				for (var i = rects.Count - 1; i >= 0; i--)
				{
					var tmp = rects[i];
					if (!tmp.IsActiveAndEnabled())
						rects.RemoveAt(i);
				}

				return children.Synchronize(rects);
			}
		}


		private void SetChildrenDirty()
		{
			_isChildrenDirty = true;

			_onChildsChangeCallback?.Invoke();
		}

		private void SetDirty()
		{
			// If a move is already pending, SetDirty returns early, so layouts are disabled at
			// most once per move.
			if (!this.SafeCanExecute())
				return;

			if (_isDirty)
				return;

			_isDirty = true;

			// An inactive component gets no LateUpdate to end the move, so layouts are restored
			// now instead of being disabled.
			if (IsActive() == false)
				ReleaseLayout();
			else if (_disableLayoutDuringMove)
				DisableLayouts();
		}

		private void SetDirtyAll()
		{
			SetDirty();
			SetChildrenDirty();
		}

		private void SetDirtyInstant()
		{
			// _isInstant is set even when SetDirty returned early. A smooth move already in
			// progress therefore becomes a jump on the next LateUpdate.
			SetDirty();
			_isInstant = true;
		}

		private void ClearDirty()
		{
			_isDirty = false;
			_isInstant = false;

			ReleaseLayout();
		}

		private void DisableLayouts()
		{
			var disabled = DisabledLayout;
			using (gameObject.PoolComponentsInChildren(false, false, out List<ILayoutController> layouts))
			{
				foreach (var layout in layouts)
				{
					var mb = layout as MonoBehaviour;
					// Skips non-MonoBehaviours, controllers that are already disabled and ones
					// already tracked. Only controllers this component turned off are re-enabled
					// later.
					if (mb is null || mb.enabled == false || disabled.Contains(mb))
						continue;
					disabled.Add(mb);
				}
			}

			using (disabled.Pool(out List<MonoBehaviour> behaviours))
			{
				foreach (var behaviour in disabled)
					behaviour.SafeSetEnabled(false);
			}
		}

		private void ReleaseLayout()
		{
			if (_disabledLayouts.IsNullOrEmpty())
				return;

			// Takes a pooled copy and clears the tracked list before re-enabling each behaviour.
			using (_disabledLayouts.Pool(out List<MonoBehaviour> behaviours))
			{
				_disabledLayouts.Clear();
				foreach (var behaviour in behaviours)
					behaviour.SafeSetEnabled(true);
			}
		}

		private void SetTarget(RectTransform target)
		{
			// The first assignment also invalidates the children cache, which notifies listeners.
			// Later assignments notify directly, so both paths call the callback once.
			if (_child.IsNull())
			{
				_child = target;

				SetDirtyAll();
				return;
			}

			_child = target;
			SetDirty();

			_onChildsChangeCallback?.Invoke();
		}

		private void UpdateTarget()
		{
			// Ends the move without touching the position if the child is gone, is no longer a
			// direct child, or execution isn't allowed.
			if (_child.IsNull() || _child.parent != transform || !this.SafeCanExecute())
			{
				ClearDirty();
				return;
			}

			var rt = Root;
			_tracker.Clear();
			_tracker.Add(this, rt, DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.AnchoredPosition3D);
			var anchoredPosition = rt.anchoredPosition3D;
			// Example: a child at localPosition (200, -50, 0) gives a target of (-200, 50, 0),
			// offsetting this rect by the opposite of the child's offset.
			var target = -_child.localPosition;

			SSmoothDamp smoothDamp = _smoothDamp.SafeGetOrDefault();
			var dt = smoothDamp.DeltaTime;
			// A smoothing time shorter than one step, such as 0 against a 0.016 delta, jumps
			// straight to the target.
			if (smoothDamp.Time < dt)
			{
				rt.anchoredPosition3D = target;
				_positionVelocity = Vector3.zero;
				ClearDirty();
			}
			else if ((anchoredPosition - target).magnitude < _smoothPrecision && _positionVelocity.magnitude < _smoothPrecision)
			{
				rt.anchoredPosition3D = target;
				_positionVelocity = Vector3.zero;
				ClearDirty();
			}
			else
			{
				// Layout controllers are switched off again if none are currently tracked.
				if (_disableLayoutDuringMove && _disabledLayouts.IsNullOrEmpty())
					DisableLayouts();

				var position = anchoredPosition.SmoothDamp(target, ref _positionVelocity, smoothDamp);
				rt.anchoredPosition3D = position;
			}
		}

		/// <summary>
		/// Unlike UpdateTarget, this skips the SafeCanExecute check and the driven-property
		/// tracker.
		/// </summary>
		private void UpdateTargetInstant()
		{
			// Clears the dirty flag when the child is missing or reparented, since there is
			// nothing to move to.
			if (_child.IsNull() || _child.parent != transform)
			{
				ClearDirty();
				return;
			}

			var rt = Root;
			var target = -_child.localPosition;
			rt.anchoredPosition3D = target;
			ClearDirty();
		}

		/// <summary>
		/// These are the Odin dropdown entries: a null option labelled [-1], then each active child
		/// labelled "[index]name".
		/// </summary>
		private IEnumerable<ValueDropdownItem<RectTransform>> GetChilds()
		{
			yield return new ValueDropdownItem<RectTransform>("[-1]<null>", null);
			var children = Children;
			for (int i = 0; i < children.Count; i++)
			{
				var child = children[i];
				yield return new ValueDropdownItem<RectTransform>($"[{i}]{child.name}", child);
			}
		}

		/// <summary>
		/// Reports the enabled property of each layout controller that this component has switched
		/// off.
		/// </summary>
		public void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
		{
			foreach (var layout in DisabledLayout)
				tracked.Add((SDrivenProperty)(layout, UnityPropertyPaths.GetSetterPropertyPath("enabled")));
		}
	}
}
