/*
 * Abstract base for attributes that hold another attribute instance, which is fixed at
 * construction in a readonly public field.
 */
using System;

namespace Rentetor.Attributes.Drawers
{
	public abstract class UnityAttributeForPropertyAttribute : Attribute
	{
		public readonly Attribute unityAttribute;

		protected UnityAttributeForPropertyAttribute(Attribute unityAttribute)
		{
			this.unityAttribute = unityAttribute;
		}
	}
}
