/*
 * Each frame, when the transform has changed, it resets hasChanged and messages this GameObject's
 * ITransformChangedHandler components.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	public class OnTransformChangedMessage : MonoBehaviour
	{
		private void Update()
		{
			if (transform.hasChanged)
			{
				transform.hasChanged = false;
				InterfaceMessage.Execute<ITransformChangedHandler>(gameObject, TransformInterfaceMessage.TransformChangeHandler);
			}
		}
	}
}
