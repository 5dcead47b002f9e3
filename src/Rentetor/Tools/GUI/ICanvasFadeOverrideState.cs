/*
 * Lets an object override a CanvasFade state at a given progression through a ref value.
 */
namespace Rentetor.Tools.GUI
{
    public interface ICanvasFadeOverrideState
    {
        bool TryOverride(CanvasFade canvasFade, float progression, ref SOverrideValue<CanvasFade.EState> state);
    }
}
