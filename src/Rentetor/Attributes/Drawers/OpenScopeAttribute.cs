/*
 * A value attribute naming a path, with regex and keep-attributes flags and an internal attribute
 * list that is created on first access.
 */
using System;
using System.Collections.Generic;
using Rentetor.Extensions;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rentetor.Attributes.Drawers
{
	public sealed class OpenScopeAttribute : ValueAttribute
	{
		private List<Attribute> _attributes;
		/// <summary>
		/// The list is created lazily, so an unused instance allocates none.
		/// </summary>
		internal List<Attribute> Attributes => _attributes ??= new List<Attribute>();

		public bool UseRegex { get; set; }
		public bool KeepAttributes { get; set; }
		public string Path { get; set; } = string.Empty;

		public OpenScopeAttribute(string path) 
		{
			Path = path;
		}
	}
}
