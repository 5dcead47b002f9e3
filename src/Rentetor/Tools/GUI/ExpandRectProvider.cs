/*
 * Combines several rect providers into one rect by merging every rect they report with Expand, and
 * registers itself as a provider while enabled. Providers that fail are left out, and the call
 * returns false with Rect.zero when none of them succeeds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	[ExecuteAlways]
	public class ExpandRectProvider : ARegisterBehaviour, IRectProvider
	{
		[SerializeField] private List<RectProviderReference> _providers;
		[SerializeField] private RectProviderReference _providerReference;


		protected override void Register(bool register)
		{
			_providerReference.RegisterObject(this, register);
		}


		public bool TryGetWorldRect(out Rect rect)
		{
			rect = Rect.zero;

			if (_providers.IsNullOrEmpty())
			{
				return false;
			}

			int accumulate = 0;
			foreach (IRectProvider provider in _providers)
			{
				if (provider.TryGetWorldRect(out Rect r))
				{
					if (accumulate <= 0)
					{
						rect = r;
					}
					else
					{
						rect = rect.Expand(r);
					}
					accumulate++;
				}
			}

			return accumulate > 0;
		}
	}
}
