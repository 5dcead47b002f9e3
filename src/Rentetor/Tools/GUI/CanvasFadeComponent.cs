/*
 * Base for components that react to a CanvasFade: ApplyFade passes the fade, its state and its
 * progress straight to the subclass's UpdateFade.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    public abstract class CanvasFadeComponent : MonoBehaviour
    {
        protected abstract void UpdateFade(CanvasFade canvasFade, CanvasFade.EState state, float progress);

        public void ApplyFade(CanvasFade canvasFade, CanvasFade.EState state, float progress)
        {
            UpdateFade(canvasFade, state, progress);
        }
    }
}
