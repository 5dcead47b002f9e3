/*
 * Tracks whether a UI element can be interacted with. This is true only when the canvas groups
 * above it allow interaction and its enclosing canvases are enabled. Unity's canvas-group and
 * canvas-hierarchy callbacks recompute two flags, and each flag's setter combines them into
 * AllowInteraction, which raises OnInteractionChanged only on an actual change.
 * BlockOnCanvasGroupChanged defers canvas-group recomputation for every instance until the
 * returned scope is disposed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rentetor.Tools.GUI
{
	[ExecuteAlways]
	[DisallowMultipleComponent]
	public class UIInteractable : UIBehaviour, IUpdateable<Action<bool>>
	{
		private bool _groupInteractable = true;
		private bool _rendered = true;
		private bool _allowInteraction = true;
		private Action<bool> _onInteractionChanged;

		/// <summary>
		/// Static, so one block and one queue cover every instance.
		/// </summary>
		private static bool Block { get; set; } = false;
		private static readonly HashSet<UIInteractable> Queue = new HashSet<UIInteractable>(128);

		private readonly List<CanvasGroup> m_CanvasGroupCache = new List<CanvasGroup>();
		private readonly List<Canvas> m_CanvasCache = new List<Canvas>();

		protected override void OnCanvasGroupChanged()
		{
			base.OnCanvasGroupChanged();
			if (Block)
			{
				// While blocked, the instance is queued. The HashSet keeps it once however many
				// changes arrive.
				Queue.AddNotNull(this);
				return;
			}

			bool parentGroupInteractable = true;
			// Walks up toward the root. A non-interactable group makes the result false and stops
			// the walk, and a group with ignoreParentGroups stops it after its own level. Example:
			// a non-interactable group two levels up gives false, unless an ignoreParentGroups
			// group sits between.
			for (Transform transform = base.transform; transform != null; transform = transform.parent)
			{
				transform.GetComponents<CanvasGroup>(m_CanvasGroupCache);

				bool shouldBreak = false;
				for (var i = 0; i < m_CanvasGroupCache.Count; i++)
				{
					if (!m_CanvasGroupCache[i].interactable)
					{
						parentGroupInteractable = false;
						shouldBreak = true;
					}

					if (m_CanvasGroupCache[i].ignoreParentGroups)
						shouldBreak = true;
				}

				if (shouldBreak)
					break;
			}

			GroupInteractable = parentGroupInteractable;
		}

		protected override void OnCanvasHierarchyChanged()
		{
			base.OnCanvasHierarchyChanged();
			var isRendered = true;
			// A disabled canvas means not rendered and ends the walk. A canvas with
			// overrideSorting also ends the walk at its level.
			for (Transform transform = base.transform; transform != null; transform = transform.parent)
			{
				transform.GetComponents(m_CanvasCache);

				bool shouldBreak = false;
				for (var i = 0; i < m_CanvasCache.Count; i++)
				{
					if (!m_CanvasCache[i].isActiveAndEnabled)
					{
						isRendered = false;
						shouldBreak = true;
					}

					if (m_CanvasCache[i].overrideSorting)
						shouldBreak = true;
				}

				if (shouldBreak)
					break;
			}

			Rendered = isRendered;
		}

		private bool GroupInteractable
		{
			get => _groupInteractable;
			set
			{
				_groupInteractable = value;
				// Example: GroupInteractable true with Rendered false gives AllowInteraction
				// false.
				AllowInteraction = value && Rendered;
			}
		}

		private bool Rendered
		{
			get => _rendered;
			set
			{
				_rendered = value;
				AllowInteraction = value && GroupInteractable;
			}
		}

		/// <summary>
		/// Meant for a using block. Returning default works because the scope has no fields and
		/// Dispose acts only on the static state.
		/// </summary>
		public static SBlockOnCanvasGroupChangedScope BlockOnCanvasGroupChanged()
		{
			Block = true;
			return default;
		}

		public bool AllowInteraction
		{
			get => _allowInteraction;
			private set
			{
				if (_allowInteraction == value)
					return;
				_allowInteraction = value;
				_onInteractionChanged?.Invoke(AllowInteraction);
			}
		}

		public event Action<bool> OnInteractionChanged
		{
			add => _onInteractionChanged += value;
			remove => _onInteractionChanged -= value;
		}

		public void RegisterUpdateCallback(Action<bool> callback, bool toggle)
		{
			if (toggle)
				OnInteractionChanged += callback;
			else
				OnInteractionChanged -= callback;
		}

		public struct SBlockOnCanvasGroupChangedScope : IDisposable
		{
			public void Dispose()
			{
				// Copies the queue into a pooled list, then clears it and lifts the block before
				// recomputing. Each queued instance then runs the full walk instead of being
				// queued again.
				using (Queue.Pool(out List<UIInteractable> interactables))
				{
					Queue.Clear();
					Block = false;
					foreach (var interactable in interactables)
						interactable.OnCanvasGroupChanged();
				}
			}
		}
	}

}
