/*
 * An attribute naming a child property by string, with display options: label visibility, an
 * override label, an indent level that defaults to 1, and ShowIf and EnableIf strings.
 */
using System;
using Rentetor.Extensions;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rentetor.Attributes.Drawers
{
	[DontApplyToListElements]
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
	public class InlineChildPropertyAttribute  : Attribute
	{
		public string ChildProperty { get; private set; }
		public bool CollapsedOnly { get; private set; } = true;
		public bool ShowLabel { get; set; } = true;
		public string OverrideLabel { get; set; } = null;
		public int IndentLevel { get; set; } = 1;
		
		public string ShowIf { get; set; } = null;
		public string EnableIf { get; set; } = null;
		
		/// <summary>
		/// The one-argument form leaves CollapsedOnly true.
		/// </summary>
		public InlineChildPropertyAttribute(string childProperty) : this(childProperty, true)
		{
		}

		public InlineChildPropertyAttribute(string childProperty, bool collapsedOnly)
		{
			ChildProperty = childProperty;
			CollapsedOnly = collapsedOnly;
		}
	}
}
