/*
 * A value attribute naming a child path, with a regex flag and an internal list of attributes.
 */
using System;
using System.Collections.Generic;
using Rentetor.Extensions;
using Sirenix.OdinInspector;

namespace Rentetor.Attributes.Drawers
{
	public sealed class DirectChildPropertyAttribute : ValueAttribute
	{
		private List<Attribute> _attributes;
		/// <summary>
		/// The list is created on first read, so an instance that is never given entries allocates
		/// none.
		/// </summary>
		internal List<Attribute> Attributes => _attributes ??= new List<Attribute>();

		public bool UseRegex { get; set; }
		public string Path { get; set; } = string.Empty;

		public DirectChildPropertyAttribute(string path) 
		{
			Path = path;
		}
	}
}
