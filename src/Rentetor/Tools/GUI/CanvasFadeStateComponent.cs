/*
 * Writes into a bool target, on each fade update, whether the CanvasFade's visibility matches the
 * wanted value.
 */
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using Values;

namespace Rentetor.Tools.GUI
{
    internal class CanvasFadeStateComponent : CanvasFadeComponent
    {
        [SerializeField] private bool _visible = true;
        [SerializeField] private bool _mustBeIdle;
        [SerializeField] private BoolTarget _target;

        protected override void UpdateFade(CanvasFade canvasFade, CanvasFade.EState state, float progress)
        {
            // With _mustBeIdle set, any running fade writes false. For example, _visible false
            // with _mustBeIdle gives true only when settled and hidden.
            if (_mustBeIdle && state != CanvasFade.EState.Idle)
            {
                _target.SafeSetValue(false);
                return;
            }

            _target.SafeSetValueIfChange(canvasFade.Visible == _visible);
        }
    }
}
