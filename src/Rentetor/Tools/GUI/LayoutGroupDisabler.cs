/*
 * Neutralises layout on its object while that object has no child taking part in layout.
 * CalculateLayoutInputHorizontal rebuilds the list of active RectTransform children that are not
 * fully ignored by layout, and that list decides every value the component reports. With such
 * children it reports -1 for all sizes and is not ignored, leaving layout to other components.
 * Without them it reports zero sizes and can ask its parent to ignore it. If both serialized flags
 * are also set, it drives its own size to zero. The drive tracker is cleared at each pass and on
 * disable, so the drive is released once conditions change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rentetor.Tools.GUI
{
	/// <summary>
	/// This class simply exists to remove the use of all layout in an object
	/// Vertical / horizontal / grid doesn't matter this term will disabled the use
	/// in the object
	/// It also allow to be Ignored by his parent, resulting in the ability to remove all
	/// layout possible
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class LayoutGroupDisabler : UIBehaviour, ILayoutElement, ILayoutGroup, ILayoutIgnorer
	{
		[SerializeField]
		private bool _layoutIgnorer;

		[SerializeField]
		private bool _setSizeToZero;

		#region Life cycle
		protected override void OnEnable()
		{
			base.OnEnable();
			LayoutUtilities.SafeRequestRebuildLayout(transform as RectTransform);
		}
		protected override void OnDisable()
		{
			_driven.Clear();
			LayoutUtilities.SafeRequestRebuildLayout(transform as RectTransform);
			base.OnDisable();
		}

		[SerializeField]
		private int _layoutPriority;

		#endregion
		#region Iterface
		public int LayoutPriority
		{
			get => _layoutPriority;
			set
			{
				_layoutPriority = value;
				UpdateLayout();
			}
		}
		/// <summary>
		/// HasLayoutChild reflects the last horizontal input pass; before the first pass the list
		/// is empty, so the element counts as having no layout child.
		/// </summary>
		public bool ignoreLayout => _layoutIgnorer && !HasLayoutChild;

		public float minWidth => HasLayoutChild ? -1 : 0;

		public float preferredWidth => HasLayoutChild ? -1 : 0;

		public float flexibleWidth => HasLayoutChild ? -1 : 0;

		public float minHeight => HasLayoutChild ? -1 : 0;

		public float preferredHeight => HasLayoutChild ? -1 : 0;

		public float flexibleHeight => HasLayoutChild ? -1 : 0;

		public int layoutPriority { get => LayoutPriority; set => LayoutPriority = value; }

		public void CalculateLayoutInputHorizontal()
		{
			_driven.Clear();

			List<RectTransform> children = Children;
			RectTransform tf = Rect;

			// The same list is reused across passes and emptied here, so children removed since
			// the last pass drop out.
			children.Clear();

			using (PoolableList<ILayoutIgnorer>.Pool(out var ignorers))
			{
				for (int i = 0; i < tf.childCount; i++)
				{
					if (tf.GetChild(i) is not RectTransform rectChild)
					{
						continue;
					}

					if (!rectChild.gameObject.activeInHierarchy)
					{
						continue;
					}

					rectChild.GetComponents(ignorers);

					// A child with no ILayoutIgnorer always counts; with several ignorers, one
					// that does not ignore layout is enough. Example: ignorers reporting true and
					// then false add the child once.
					if (ignorers.Count == 0)
					{
						children.Add(rectChild);
					}
					else
					{
						for (int c = 0; c < ignorers.Count; c++)
						{
							if (ignorers[c].ignoreLayout)
							{
								continue;
							}

							children.Add(rectChild);
							break;
						}

					}
				}
			}

			// Example: with _layoutIgnorer and _setSizeToZero set and every child inactive, the
			// rect is driven to 0 by 0; a single active ordinary child prevents the resize.
			if (HasLayoutChild)
			{
				return;
			}

			if (!_layoutIgnorer)
			{
				return;
			}

			if (!_setSizeToZero)
			{
				return;
			}


			// The drive is registered before the size is changed, so sizeDelta is marked as
			// controlled by this component.
			_driven.Add(this, tf, DrivenTransformProperties.SizeDelta);
			tf.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
			tf.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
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
		#region Life Time
		[System.NonSerialized]
		private RectTransform _rect;
		private DrivenRectTransformTracker _driven;

		private RectTransform Rect => _rect ??= GetComponent<RectTransform>();

		[System.NonSerialized]
		private List<RectTransform> _children;
		private List<RectTransform> Children => _children ??= new List<RectTransform>();

		private bool HasLayoutChild => !Children.IsNullOrEmpty();
		#endregion
		#region Private
		private void UpdateLayout()
		{
			LayoutUtilities.SafeRequestRebuildLayout(transform as RectTransform);
		}
		#endregion
	}
}
