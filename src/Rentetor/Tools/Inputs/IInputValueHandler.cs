/*
 * An interface message handler for an input value; the bool result reports whether the value was
 * handled.
 */
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs
{
    public interface IInputValueHandler<TValue> : IInterfaceMessageHandler
    {
        bool HandleInputValue(TValue value);
    }
}
