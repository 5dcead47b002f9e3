/*
 * A value attribute holding options: auto-create and hide flags that default to false, an asset
 * name, OnAfterCreation and OnBeforeDeletion strings, and a public field that defaults to true.
 */
using UnityEngine;

namespace Rentetor.Attributes.Drawers
{
	public sealed class SubassetDrawerAttribute : ValueAttribute
	{
		public bool AutoCreate { get; set; } = false;
		public bool HideIfNotNull { get; set; } = false;
		public string AssetName { get; set; } = null;
		public string OnAfterCreation { get; set; }
		public string OnBeforeDeletion { get; set; }
		public bool PrependWithMainAssetName = true;




		public SubassetDrawerAttribute()
		{
		}
	}
}
