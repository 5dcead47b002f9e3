/*
 * A value attribute holding drawer options: five permission flags that default to true, a
 * hide-if-not-null flag, asset path and extension strings, and OnAfterCreation and
 * OnBeforeDeletion strings.
 */
using UnityEngine;

namespace Rentetor.Attributes.Drawers
{
	public sealed class SideAssetDrawerAttribute : ValueAttribute
	{
		public bool CanCreate { get; set; } = true;
		public bool CanDuplicate { get; set; } = true;
		public bool CanRemove { get; set; } = true;
		public bool CanMove { get; set; } = true;
		public bool CanLoad { get; set; } = true;
		public bool HideIfNotNull { get; set; } = false;
		public string AssetPath { get; set; } = null;
		public string AssetExtension { get; set; }

		public string OnAfterCreation { get; set; }
		public string OnBeforeDeletion { get; set; }
	}
}
