/*
 * Registers an ordered chain of rect providers as a single provider. List order is the priority:
 * the first provider that reports a rect wins, and later ones are not queried. The call fails only
 * when the list is empty or every provider fails.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	[ExecuteAlways]
	internal class PriorityProxyRectProvider : ARegisterBehaviour, IRectProvider
	{
		[SerializeField] private List<RectProviderReference> _providers;
		[SerializeField] private RectProviderReference _providerReference;


		protected override void Register(bool register)
		{
			_providerReference.RegisterObject(this, register);
		}


		public bool TryGetWorldRect(out Rect rect)
		{
			if (_providers.IsNullOrEmpty())
			{
				rect = default;
				return false;
			}

			foreach (IRectProvider rectProvider in _providers)
			{
				if (rectProvider.TryGetWorldRect(out rect))
				{
					return true;
				}
			}

			rect = default;
			return false;
		}
	}
}
