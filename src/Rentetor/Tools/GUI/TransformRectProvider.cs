/*
 * Registers itself as a rect provider and reports the world rect of the assigned transform,
 * failing with Rect.zero when no transform is assigned.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	[ExecuteAlways]
	public class TransformRectProvider : ARegisterBehaviour, IRectProvider
	{
		[SerializeField] private Transform _transform;
		[SerializeField] private RectProviderReference _providerReference;


		protected override void Register(bool register)
		{
			_providerReference.RegisterObject(this, register);
		}


		public bool TryGetWorldRect(out Rect rect)
		{
			if (_transform.IsNull())
			{
				rect = Rect.zero;
				return false;
			}

			rect = _transform.GetWorldRect();
			return true;
		}
	}
}
