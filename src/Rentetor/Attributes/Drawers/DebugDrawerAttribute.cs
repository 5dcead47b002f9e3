/*
 * A value attribute whose only data is an optional Id string.
 */
using Rentetor.Extensions;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rentetor.Attributes.Drawers
{
	public sealed class DebugDrawerAttribute : ValueAttribute
	{
		public string Id { get; set; }
	}
}
