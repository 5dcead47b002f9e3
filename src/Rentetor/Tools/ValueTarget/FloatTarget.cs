/*
 * Fixes the generic value target to float, using FloatValue and FloatValueRef as its value types.
 */
using Values;

namespace Rentetor.Tools.ValueTarget{
	public abstract class FloatTarget : ValueTarget<float, FloatValue, FloatValueRef>{ }
}
