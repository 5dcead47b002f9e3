/*
 * A value attribute carrying one path string, set by its constructor.
 */
namespace Rentetor.Attributes.Drawers
{
	public sealed class CloseScopeAttribute : ValueAttribute
	{
		public string Path { get; set; } = null;

		public CloseScopeAttribute(string path) 
		{
			Path = path;
		}
	}
}
