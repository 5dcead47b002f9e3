/*
 * Color value targets and a serializable pool of them. ColorTargetCrossFade combines each incoming
 * color with a base color read from a getter, by multiplying or adding. It can keep the getter's
 * RGB or alpha, then writes the result to another ColorTarget either at once or by lerping in a
 * coroutine over the set duration. Each new value stops any fade that is still running before it
 * starts. While enabled it subscribes to the getter, and a getter change reruns the update through
 * OnValueChanged.
 */
using Rentetor.Helpers.Coroutines;
using Values;
using System;
using System.Collections;
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    public abstract class ColorTarget : ValueTarget<Color, Values.ColorValue, Values.ColorValueRef>
    {
        
    }

    [Serializable]
    public class ColorTargetPooler : BehaviourPooler<ColorTarget>
    {
        public ColorTargetPooler(int initialCount) : base(initialCount) { }
        
    }

    public class ColorTargetCrossFade : ColorTarget
    {
        [SerializeField] private Values.FloatValueRef _duration = new Values.FloatValueRef(0.2f);
        [SerializeField] private Values.BoolValueRef _blendAdditive = new Values.BoolValueRef(false);
        [SerializeField] private Values.FloatValueRef _colorMultiplier = new Values.FloatValueRef(1);

        [SerializeField] private Values.BoolValueRef _ignoreTimeScale = new Values.BoolValueRef(true);
        [SerializeField] private Values.BoolValueRef _useAlpha = new Values.BoolValueRef(true);
        [SerializeField] private Values.BoolValueRef _useRGB = new Values.BoolValueRef(true);

        [SerializeField] private ColorTargetGetter _color;
        [SerializeField] private ColorTarget _target;

        private Color _targetColor;
        /// <summary>
        /// Handle for the running fade, kept so the next update or a disable can stop it.
        /// </summary>
        private WaitForRentetorCoroutine _routine;

        /// <summary>
        /// Not serialized, so it only records which getter is subscribed at runtime.
        /// </summary>
        [NonSerialized]
        private ColorTargetGetter _registered;
        private Action<Color> _onColorChangeCallback;
        
        private Action<Color> OnColorChangeCallback => _onColorChangeCallback ?? (_onColorChangeCallback = OnColorChange);
        
        protected override void OnAfterOnEnable()
        {
            base.OnAfterOnEnable();
            Register(true);
        }
        protected override void OnBeforeOnDisable()
        {
            // A running fade is stopped so it no longer writes the target once disabled.
            _routine.SafeStopIfRunning(true);
            _routine = null;
            Register(false);
            base.OnBeforeOnDisable();
        }
        protected override void UpdateTarget(Color value)
        {
            _routine.SafeStopIfRunning(true);
            _routine = null;

            // Scales all four channels, alpha included: (1, 0.5, 0, 1) × 2 gives (2, 1, 0, 2).
            value *= _colorMultiplier;
            
            var duration = (float)_duration;
            var baseColor = _color.SafeGetValue(Color.white);
            // With a white base (1, 1, 1, 1) and a value of (0.5, 0.5, 0.5, 1), multiplying gives
            // (0.5, 0.5, 0.5, 1); adding gives (1.5, 1.5, 1.5, 2), which is not clamped here.
            var color = _blendAdditive ? baseColor + value : baseColor * value;
            // With RGB disabled, the base color's RGB is kept and only the computed alpha is
            // taken.
            if (!_useRGB)
                color = baseColor.SetAlpha(color.a);
            if (!_useAlpha)
                color.a = baseColor.a;
            
            // A zero duration applies the color immediately, with no coroutine.
            if (duration.Approximately(0))
            {
                SetColor(_targetColor = color);
                return;
            }

            // The fade starts from whatever the target holds now, or from the base color if it
            // cannot be read.
            var start = _target.SafeGetValue(baseColor);
            
            // Already at the goal, so only the bookkeeping is updated and no coroutine starts.
            if (start == color)
            {
                _targetColor = start;
                return;
            }

            _routine = CoroutineHelper.StartCoroutine(CrossFadeRoutine(duration, start, color));
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);

            tracked.Add(ValueTargetPropertyPaths.GetDrivenPropertySetValue(_target));
        }

        private void OnColorChange(Color color) => OnValueChanged();

        /// <summary>
        /// Disabling always unsubscribes and clears the record. Enabling does nothing if _color is
        /// already subscribed; otherwise it swaps the old getter for the new one.
        /// </summary>
        private void Register(bool toggle)
        {
            if (!toggle)
            {
                _registered.SafeRegister(this, OnColorChangeCallback, false);
                _registered = null;
                return;
            }

            if (_color == _registered)
                return;

            _registered.SafeRegister(this, OnColorChangeCallback, false);
            _registered = _color;
            _registered.SafeRegister(this, OnColorChangeCallback, true);
        }

        private void SetColor(Color targetColor) => _target.SafeSetValue(targetColor);

        private IEnumerator CrossFadeRoutine(float duration, Color start, Color target)
        {
            // Set on the first step of the coroutine, not when it is created.
            _targetColor = target;
            // Read once, so toggling the setting mid-fade does not change the current fade.
            var ignoreTimeScale = _ignoreTimeScale;

            var elapsedTime = 0f;
            
            // With a duration of 0.2 and 0.05 s frames, t goes 0.25, 0.5, 0.75, 1. The call after
            // the loop then writes the exact target even if the last step fell short.
            while (elapsedTime < duration)
            {
                elapsedTime += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                var t = Mathf.Clamp01(elapsedTime / duration);
                var color = Color.Lerp(start, target, t);
                SetColor(color);
                yield return null;
            }
            SetColor(target);
        }

        /// <summary>
        /// Does the same swap as Register when _color differs from the subscribed getter, then
        /// recomputes so the new base color takes effect.
        /// </summary>
        private void OnColorGetterChange()
        {
            if (_registered == _color)
                return;
            
            _registered.SafeRegister(this, OnColorChangeCallback, false);
            _registered = _color;
            _registered.SafeRegister(this, OnColorChangeCallback, true);
            
            OnValueChanged();
        }
    }
}
