/*
 * Applies a Vector2 as a Slider's range and reports the slider's range fields as driven
 * properties.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;
using UnityEngine.UI;
using static Rentetor.Tools.PropertyDriver.UnityPropertyPaths;
using Object = UnityEngine.Object;

namespace Rentetor.Tools.ValueTarget
{
    public class Vector2TargetSliderRange : Vector2Target
    {
        [SerializeField] private Slider _slider;

        /// <summary>
        /// The components are sorted, so (5, 2) gives min 2 and max 5; a null slider is skipped.
        /// </summary>
        protected override void UpdateTarget(Vector2 value)
        {
            if (_slider.IsNull()) { return; }
            _slider.minValue = Mathf.Min(value.x, value.y);
            _slider.maxValue = Mathf.Max(value.x, value.y);
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            // GetSetterPropertyPath turns "minValue" into "m_MinValue", and the tuple becomes an
            // SDrivenProperty with RegisterToUnity set to true.
            tracked.Add((_slider, GetSetterPropertyPath(nameof(Slider.minValue))));
            tracked.Add((_slider, GetSetterPropertyPath(nameof(Slider.maxValue))));
        }
    }
}
