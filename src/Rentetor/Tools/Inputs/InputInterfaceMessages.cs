/*
 * Exposes, for each value type, one cached delegate that passes a value to an IInputValueHandler's
 * HandleInputValue and returns its bool result, in the form InterfaceMessage expects.
 */
namespace Rentetor.Tools.Inputs
{
    public static class InputInterfaceMessages<TValue> 
    {
        /// <summary>
        /// Built once for each closed TValue, so callers reuse it instead of creating a delegate
        /// for each message.
        /// </summary>
        private static readonly InterfaceMessage.MessageFunctionReturn<IInputValueHandler<TValue>, TValue, bool> _handleValue = Execute;

        private static bool Execute(IInputValueHandler<TValue> handler, TValue value)
        {
            return handler.HandleInputValue(value);
        }

        public static InterfaceMessage.MessageFunctionReturn<IInputValueHandler<TValue>, TValue, bool> HandleValue => _handleValue;
    }
}
