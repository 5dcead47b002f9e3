/*
 * Adds previous/next buttons, a current-index output and optional pooled selector items to
 * MoveRectNavigableGroup, whose MoveRect holds the active children and chosen index. Each button
 * or selector press writes MoveRect.ChildIndex, then UpdateButtons refreshes the index output,
 * button interactability and selector items. Base navigation changes and child changes also lead
 * to UpdateButtons.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.ValueTarget;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using Values;

namespace Rentetor.Tools.GUI
{
	public class NavigateChildRect : MoveRectNavigableGroup
	{
		[SerializeField, SerializeSelector] private IntSelectorPooler _pooler;
		[SerializeField] private List<IntSelectorItem> _selectors;

		[SerializeField, Title("Interfaces")] private IntTarget _currentIndex;
		[SerializeField, SerializeSelector(typeof(GameObject), order = 0)] private LButton _prevButton;


		[SerializeField, SerializeSelector(typeof(GameObject), order = 0)] private LButton _nextButton;


		private System.Action _onPrevCallback;
		private System.Action _onNextCallback;
		private System.Action<IntSelectorItem> _onSelectionCallback;

		private System.Action OnPrevCallback => _onPrevCallback ?? (_onPrevCallback = OnPrev);
		private System.Action OnNextCallback => _onNextCallback ?? (_onNextCallback = OnNext);
		private System.Action<IntSelectorItem> OnSelectionCallback => _onSelectionCallback ?? (_onSelectionCallback = OnSelection);

		protected override void AdditionalRegister(bool toggle)
		{
			base.AdditionalRegister(toggle);
			_prevButton.Listen(OnPrevCallback, toggle);
			_nextButton.Listen(OnNextCallback, toggle);
		}

		public override void OnNavigationChange()
		{
			base.OnNavigationChange();
			UpdateButtons();
		}

		protected override void OnAdditionalChildChange()
		{
			base.OnAdditionalChildChange();
			UpdateButtons();
		}

		/// <summary>
		/// Selector items are used only when the pooler has a prefab assigned.
		/// </summary>
		private bool UseSelectors => _pooler.Prefab.IsNotNull();

		private int GetSelectedIndex()
		{
			var index = MoveRect.ChildIndex;
			// If no child is chosen but children exist, the first one is picked. Writing
			// ChildIndex also starts the move toward it.
			if (index < 0 && MoveRect.ChildCount > 0)
				return MoveRect.ChildIndex = 0;
			return index;
		}

		private void RegisterItems(bool toggle)
		{
			foreach (var selector in _selectors)
			{
				selector.ListenSelection(this, OnSelectionCallback, toggle);
			}
		}

		private void UpdateButtons()
		{
			var count = MoveRect.ChildCount;
			var index = GetSelectedIndex();
			_currentIndex.SafeSetValue(index);
			// Without looping, prev is off at index 0 and next at the last index. For example,
			// with 3 children at index 2, next becomes non-interactable.
			_prevButton.SafeSetInteractable(_loop || index > 0);
			_nextButton.SafeSetInteractable(_loop || index < count - 1);

			if (!UseSelectors)
				return;

			// Unsubscribes every item, resizes the pooled list to the child count and subscribes
			// again, so each item ends up listened to exactly once.
			RegisterItems(false);
			_pooler.FreeOrGetCount(_selectors, count);
			RegisterItems(true);
			for (var i = 0; i < _selectors.Count; i++)
			{
				IntSelectorItem item = _selectors[i];
				// Items are numbered 0 to count-1 to match child indices, and only the one at the
				// current index is marked selected.
				item.Value = i;
				item.IsSelected = i == index;
			}
		}

		private void OnSelection(IntSelectorItem item)
		{
			var index = item.Value;
			MoveRect.ChildIndex = index;
			UpdateButtons();
		}

		private void OnPrev()
		{
			// PositiveModulo wraps the index: going back from 0 with 3 children gives 2.
			var index = (MoveRect.ChildIndex - 1).PositiveModulo(MoveRect.ChildCount);
			MoveRect.ChildIndex = index;
			UpdateButtons();
		}

		private void OnNext()
		{
			var index = (MoveRect.ChildIndex + 1).PositiveModulo(MoveRect.ChildCount);
			MoveRect.ChildIndex = index;
			UpdateButtons();
		}

		private void FillSelectors()
		{
			if (!UseSelectors)
				return;

			// Refills _selectors from every item under the pooler root, including inactive ones.
			_pooler.Root.GetComponentsInChildren(true, _selectors);
		}
	}
}
