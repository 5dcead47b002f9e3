/*
 * Value asset type holding one InputControlSchemeRef, such as the scheme
 * InputControlSchemeActivation compares with the current one.
 */
using UnityEngine;
using Values;

namespace Rentetor.Tools.Inputs
{
    [CreateAssetMenu(fileName = "InputControlSchemeValue.inputControlScheme.value.asset", menuName = "Rentetor/Values/InputControlSchemeValue")]
    public class InputControlSchemeValue : Value<InputControlSchemeRef> {}
}
