/*
 * Joins its priority list while enabled and leaves it when disabled.
 */
namespace Rentetor.Tools
{
	public abstract class PriorityActivation : PriorityComponent
	{
		protected void OnEnable()
		{
			Activate();
		}

		protected void OnDisable()
		{
			Deactivate();
		}
	}
}
