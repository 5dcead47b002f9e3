/*
 * A marker attribute derived from ValueAttribute that carries no data.
 */
namespace Rentetor.Attributes.Drawers
{
	public sealed class ChildAttribute : ValueAttribute
	{
		public ChildAttribute()
		{
		}
	}
}
