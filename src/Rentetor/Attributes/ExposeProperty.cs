/*
 * A data-free marker attribute that may be placed only on properties.
 */
using System;

namespace Rentetor.Attributes
{
	[AttributeUsage(AttributeTargets.Property)]
	public class ExposeProperty : Attribute { }
}
