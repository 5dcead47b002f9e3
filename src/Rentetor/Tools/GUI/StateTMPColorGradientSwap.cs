/*
 * When its state turns on, puts a color gradient preset on a text component; turning the state off
 * changes nothing, so the gradient stays.
 */
using TMPro;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    [AddComponentMenu("Rentetor/GUI/" + "StateComponent/" + "StateTMPColorGradientSwap")]
    internal class StateTMPColorGradientSwap : StateComponent
    {
        [SerializeField] private TMP_ColorGradient _colorGradient;
        [SerializeField] private TMP_Text _target;

        protected override void StateInit()
        {
            
        }

        protected override void StateOn()
        {
            ApplyValue(_colorGradient);
        }

        protected override void StateOff()
        {
            
        }

        private void ApplyValue(TMP_ColorGradient _colorGradient)
        {
            if (_target)
            {
                // Unity's object-to-bool conversion turns the vertex gradient on only when a
                // preset is assigned; with none it is switched off and the preset is cleared.
                _target.enableVertexGradient = _colorGradient;
                _target.colorGradientPreset = _colorGradient;
            }
        }
    }
}
