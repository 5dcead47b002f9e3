/*
 * Scales a CanvasScaler's reference resolution by a shared float whenever that float changes,
 * listening for as long as the object exists.
 */
using UnityEngine;
using UnityEngine.UI;
using Values;

namespace Rentetor.Tools.GUI
{
    using System;

    internal class CanvasScalerSetResolution : MonoBehaviour
    {
        [SerializeField]
        private CanvasScaler _scaler = null;

        [SerializeField]
        private FloatValue _factor = null;
        
        [SerializeField]
        private bool _inverseFactor = false;

        [SerializeField]
        private Vector2 _referenceResolution = new Vector2(1920, 1080);

        private Action _onFactorChangedAction = null;
        private Action OnFactorChangedAction => _onFactorChangedAction ??= OnFactorChanged;

        private void Awake()
        {
            Register(true);
        }

        private void OnDestroy()
        {
            Register(false);
        }

        private void Register(bool toggle)
        {
            _factor.Listen(this, OnFactorChangedAction, toggle);
        }

        /// <summary>
        /// Example: with 1920x1080 and a factor of 2 the result is 3840x2160, or 960x540 when
        /// inverted.
        /// </summary>
        void OnFactorChanged()
        {
            float scale = _factor.GetValue;
            if (_inverseFactor)
            {
                // An inverted factor of 0 gives a scale of 0, and so a zero reference resolution,
                // instead of a division by zero.
                scale = _factor.GetValue == 0 ? 0 : 1 / scale;
            }

            _scaler.referenceResolution = _referenceResolution * scale;
        }
    }
}
