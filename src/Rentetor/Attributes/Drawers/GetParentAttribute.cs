/*
 * A data-free marker attribute for properties, fields, classes and structs, not inherited.
 */
using System;

namespace Rentetor.Attributes.Drawers
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Struct | AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
	public class GetParentAttribute : Attribute
	{
	}
}
