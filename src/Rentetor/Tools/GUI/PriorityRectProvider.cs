/*
 * A serializable priority chain that is filled from code through Providers; the first provider in
 * list order that succeeds supplies the rect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	[Serializable]
	public class PriorityRectProvider : IRectProvider
	{
		private List<IRectProvider> _providers;

		public List<IRectProvider> Providers => _providers ??= new List<IRectProvider>();


		public bool TryGetWorldRect(out Rect rect)
		{
			// This reads the field rather than Providers, so until Providers is first accessed the
			// list is null and the call returns false.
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
