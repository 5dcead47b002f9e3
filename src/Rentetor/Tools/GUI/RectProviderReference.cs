/*
 * A reference asset that forwards TryGetWorldRect to whichever provider is currently registered in
 * it, and fails with Rect.zero when none is.
 */
using Rentetor.Tools.References;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	[CreateAssetMenu(fileName = "RectProvider.reference.asset", menuName = "Rentetor/References/RectProviderReference")]
	public class RectProviderReference : Reference<IRectProvider>, IRectProvider
	{
		public bool TryGetWorldRect(out Rect rect)
		{
			if (_object is null)
			{
				rect = Rect.zero;
				return false;
			}
			return _object.TryGetWorldRect(out rect);
		}
	}
}
