using System;

namespace Rentetor.Tools
{
	/// <summary>
	/// Goal of this attribute is to tell this object should not be used anymore.
	/// Following attributes like Obsolete, this one should not provide any functionnality.
	/// </summary>
	public class LObsoleteAttribute : Attribute
	{
		public readonly string message;

		public LObsoleteAttribute(string message)
		{
			this.message = message;
		}
	}

	/// <summary>
	/// This attribute has no members and only marks its target.
	/// </summary>
	public sealed class SafeInitializeOnLoadAttribute : Attribute
	{
	}
}
