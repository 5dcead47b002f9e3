/*
 * An attribute naming one child property by string, with a collapsed-only flag that defaults to
 * true. Only one may be placed per target, and Odin does not pass it on to list elements.
 */
using System;
using Rentetor.Extensions;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rentetor.Attributes.Drawers
{
	[DontApplyToListElements]
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public sealed class DrawChildPropertyAttribute : Attribute
	{
		public string ChildProperty { get; private set; }
		public bool CollapsedOnly { get; private set; } = true;
		public bool UseChildLabelIfNull { get; private set; } = true;

		/// <summary>
		/// The one-argument constructor leaves CollapsedOnly true.
		/// </summary>
		public DrawChildPropertyAttribute(string childProperty) : this(childProperty, true)
		{
		}

		public DrawChildPropertyAttribute(string childProperty, bool collapsedOnly)
		{
			ChildProperty = childProperty;
			CollapsedOnly = collapsedOnly;
		}
	}
}
