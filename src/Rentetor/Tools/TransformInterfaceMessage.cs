/*
 * Gives a cached message function that calls OnTransformChanged on each handler reached by an
 * InterfaceMessage dispatch.
 */
using Rentetor.Tools.GUI;

namespace Rentetor.Tools
{
    public class TransformInterfaceMessage
    {
        /// <summary>
        /// Stored once as a static delegate, so each dispatch reuses the same instance instead of
        /// creating a new one.
        /// </summary>
        private static readonly InterfaceMessage.MessageFunction<ITransformChangedHandler> _transformChange = Execute;

        private static void Execute(ITransformChangedHandler handler)
        {
            handler.OnTransformChanged();
        }

        public static InterfaceMessage.MessageFunction<ITransformChangedHandler> TransformChangeHandler => _transformChange;
    }
}
