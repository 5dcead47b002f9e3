/*
 * A data-free marker attribute, allowed once per target and not applied to list elements.
 */
using System;
using Sirenix.OdinInspector;

namespace Rentetor.Attributes.Drawers
{
	[DontApplyToListElements]
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public class ParentLabelAttribute : Attribute
	{
		public ParentLabelAttribute()
		{
		}
	}
}
