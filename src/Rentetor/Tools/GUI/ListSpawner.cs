/*
 * Base for components that report a list of item root transforms. FillItemComponent collects the
 * roots into a pooled temporary list, then appends the T component found under each root to the
 * caller's list and skips roots that have none.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	public abstract class ListSpawner : MonoBehaviour
	{
		protected abstract void FillItemRoots(List<Transform> items);

		public void FillItems(List<Transform> items)
		{
			FillItemRoots(items);
		}

		public void FillItemComponent<T>(List<T> items)
		{
			using (PoolableList<Transform>.Pool(out List<Transform> temp))
			{
				FillItems(temp);

				foreach (Transform item in temp)
				{
					if (item.TryGetComponentInChildren(false, out T component))
					{
						items.Add(component);
					}
				}
			}
		}
	}

	public abstract class ListSpawner<T> : ListSpawner where T : Component
	{
		protected abstract void FillItemRoots(List<T> items);

		public void FillItems(List<T> items)
		{
			FillItemRoots(items);
		}
	}
}
