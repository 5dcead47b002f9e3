/*
 * A ScriptableObject asset, creatable from the asset menu, that holds one InputActionMapReference.
 */
using Values;
using UnityEngine;

namespace Rentetor.Tools.Inputs
{
    [CreateAssetMenu(fileName = "InputActionMapValue.inputMap.asset", menuName = "Rentetor/Values/InputActionMapValue")]
    public class InputActionMapValue : Value<InputActionMapReference>
    {
    }
}
