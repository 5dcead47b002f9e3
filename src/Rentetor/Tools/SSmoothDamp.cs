/*
 * Packs a SmoothDamp configuration into three floats: the smooth time, the max speed, and a
 * delta-time field that doubles as a mode selector. Special float values in that field, together
 * with the sign of the max speed, encode which clock Step passes to Mathf.SmoothDamp. Flags
 * decodes this encoding and its setter re-encodes it, while MaxSpeed and the constructors keep or
 * set it. ToDeltaTime and its shortcuts return copies that keep time and max speed but switch the
 * mode.
 */
using System;
using Rentetor.Tools.Extensions;
using UnityEngine;

namespace Rentetor.Tools {
    /// <summary>
    ///     Configuration for dynamically computing the Mathf.SmoothDamp deltaTime parameter
    /// </summary>
    [Serializable]
    public struct SSmoothDamp {
        private const int LabelWidth = 64;

        /// <summary>
        ///     The smooth time is roughly the time it takes to reach the target
        /// </summary>
        [SerializeField] private float _time;

        /// <summary>
        ///     The maximum speed of the SmoothDamp. A negative value marks unscaled time
        /// </summary>
        [SerializeField, HideInInspector] private float _maxSpeed;

        /// <summary>
        ///     The delta time used to update the time. If <see cref="float.NaN" />, <see cref="float.PositiveInfinity" />
        ///     or <see cref="float.NegativeInfinity" />, the smooth, regular or fixed delta time is used respectively
        /// </summary>
        [SerializeField, HideInInspector] private float _deltaTime;

        public float Time => _time;

        public float MaxSpeed {
            // Only the magnitude is exposed, because the sign is the unscaled marker.
            get => MathF.Abs(_maxSpeed);
            set {
                // The setter keeps the current sign, so assigning a speed never toggles unscaled
                // time. Example: stored -5, set 8, stored becomes -8 and reads back as 8.
                var isPositive = (_maxSpeed >= 0.0f);
                _maxSpeed = isPositive.ToSign() * MathF.Abs(value);
            }
        }

        public float DeltaTime {
            get => TimeUtilities.DeltaTime(Flags, _deltaTime);
            private set {
                // Non-finite values are ignored so this setter can't change the mode; finite steps
                // are stored as positive.
                if (!float.IsFinite(value))
                    return;

                _deltaTime = MathF.Abs(value);
            }
        }

        public EDeltaTime Flags {
            get {
                // NaN reads as SmoothTime alone, whatever the speed's sign.
                if (float.IsNaN(_deltaTime))
                    return EDeltaTime.SmoothTime;

                // Any finite value, including the zero of a default struct, reads as None, so the
                // unscaled sign is only reported for the two infinite modes.
                if (float.IsFinite(_deltaTime))
                    return EDeltaTime.None;

                EDeltaTime flags = EDeltaTime.None;
                if (_maxSpeed < 0.0f)
                    flags = flags.AddFlag(EDeltaTime.Unscaled);

                if (_deltaTime > 0.0f)
                    return flags.AddFlag(EDeltaTime.Time);

                return flags.AddFlag(EDeltaTime.FixedTime);
            }
            set {
                var currentFlags = Flags;

                // Only newly requested flags count, so asking for a mode that is already active
                // doesn't rewrite _deltaTime.
                var changed = (value & ~currentFlags);

                if (changed.HasFlag(EDeltaTime.SmoothTime)) {
                    _maxSpeed = MathF.Abs(_maxSpeed);
                    _deltaTime = float.NaN;
                    return;
                }

                var isPositive = !value.HasFlag(EDeltaTime.Unscaled);
                _maxSpeed = isPositive.ToSign() * MathF.Abs(_maxSpeed);

                if (changed.HasFlag(EDeltaTime.Time)) {
                    _deltaTime = float.PositiveInfinity;
                    return;
                }

                if (changed.HasFlag(EDeltaTime.FixedTime)) {
                    _deltaTime = float.NegativeInfinity;
                    return;
                }

                // Example: current mode is Time with max speed 10, and Time|Unscaled is set.
                // Unscaled makes the speed -10, Time isn't new, so the method returns and Flags
                // then read Unscaled|Time.
                if (value.HasAnyFlag(~EDeltaTime.Unscaled))
                    return;

                // Requesting no mode flag, or only Unscaled, switches to a custom finite step of
                // 0.
                _deltaTime = 0.0f;
            }
        }

        public SSmoothDamp(float time, float maxSpeed, float deltaTime) {
            this._time = time;
            this._maxSpeed = maxSpeed;
            this._deltaTime = deltaTime;
        }

        /// <summary>
        /// Defaults: with no delta time given, regular time is used (+infinity); with no speed
        /// given, the speed is unlimited and scaled.
        /// </summary>
        public SSmoothDamp(float time, float maxSpeed) : this(time, maxSpeed, float.PositiveInfinity) { }
        public SSmoothDamp(float time) : this(time, float.PositiveInfinity) { }

        public SSmoothDamp(SSmoothDamp source, float deltaTime) : this(source._time, source._maxSpeed, deltaTime) { }

        public readonly SSmoothDamp ToDeltaTime(float deltaTime) => new SSmoothDamp(this, deltaTime);

        public readonly SSmoothDamp TimeDeltaTime() => ToDeltaTime(float.PositiveInfinity);

        public readonly SSmoothDamp FixedDeltaTime() => ToDeltaTime(float.NegativeInfinity);

        public readonly SSmoothDamp SmoothDeltaTime() => ToDeltaTime(float.NaN);

        /// <summary>
        /// A bare float becomes the smooth time with the defaults above.
        /// </summary>
        public static implicit operator SSmoothDamp(float time) => new SSmoothDamp(time);

        public float Step(float value, float target, ref float velocity)
            => Mathf.SmoothDamp(value, target, ref velocity, Time, MaxSpeed, DeltaTime);
    }
}
