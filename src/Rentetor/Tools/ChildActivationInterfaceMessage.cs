/*
 * Gives a cached message function that calls OnChildActivationChanged on each handler reached by
 * an InterfaceMessage dispatch.
 */
namespace Rentetor.Tools
{
    public class ChildActivationInterfaceMessage
    {
        /// <summary>
        /// Stored once as a static delegate, so each dispatch reuses the same instance instead of
        /// creating a new one.
        /// </summary>
        private static readonly InterfaceMessage.MessageFunction<IChildActivationChangedHandler> _childActivationChanged = Execute;

        private static void Execute(IChildActivationChangedHandler handler)
        {
            handler.OnChildActivationChanged();
        }

        public static InterfaceMessage.MessageFunction<IChildActivationChangedHandler> ChildActivationHandler => _childActivationChanged;
    }
}
