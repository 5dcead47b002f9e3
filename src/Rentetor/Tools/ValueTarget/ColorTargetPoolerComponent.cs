/*
 * Binds the generic behaviour pooler component to ColorTarget and ColorTargetPooler and adds
 * nothing of its own.
 */
namespace Rentetor.Tools.ValueTarget{
	public class ColorTargetPoolerComponent : BehaviourPoolerComponent<ColorTarget, ColorTargetPooler>{ }
}
