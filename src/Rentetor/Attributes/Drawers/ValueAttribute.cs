/*
 * Abstract base attribute with no members. Its subclasses may be repeated on classes, structs,
 * fields and properties.
 */
using System;
using Sirenix.OdinInspector;

namespace Rentetor.Attributes.Drawers
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
	public abstract class ValueAttribute : Attribute
	{
	}
}
