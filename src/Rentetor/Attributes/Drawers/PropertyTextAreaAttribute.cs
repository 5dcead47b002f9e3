/*
 * Wraps a new Unity TextAreaAttribute in the base class, built either with default settings or
 * with the given minimum and maximum line counts.
 */
using System;
using UnityEngine;

namespace Rentetor.Attributes.Drawers
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
	public sealed class PropertyTextAreaAttribute : UnityAttributeForPropertyAttribute
	{
		public PropertyTextAreaAttribute() : base(new TextAreaAttribute())
		{
		}

		public PropertyTextAreaAttribute(int minLines, int maxLines) : base(new TextAreaAttribute(minLines, maxLines))
		{
		}
	}
}
