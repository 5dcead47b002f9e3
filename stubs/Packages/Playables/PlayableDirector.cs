// Stand-in for UnityEngine.Playables (Unity's Director module): PlayableDirector with its play state and time,
// PlayableAsset, and the enums the project names. The host advances every playing director's time after
// LateUpdate each frame by the game clock (or the unscaled one), unless its update mode is Manual; at the end
// the wrap mode holds, loops or stops it. There is no graph to evaluate: Evaluate applies the wrap mode at the
// current time.
using System;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused = 0,
        Playing = 1,
        [Obsolete("Delayed is obsolete; use a custom ScriptPlayable to implement this feature", false)]
        Delayed = 2,
    }

    public enum DirectorUpdateMode
    {
        DSPClock = 0,
        GameTime = 1,
        UnscaledGameTime = 2,
        Manual = 3,
    }

    public enum DirectorWrapMode
    {
        Hold = 0,
        Loop = 1,
        None = 2,
    }

    public interface IPlayableAsset
    {
        double duration { get; }
    }

    // An asset the director plays; its length is what subclasses give as duration.
    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        /// <summary>
        /// Unity's base PlayableAsset reports an infinite default duration; here it is zero, so a
        /// director whose asset does not override it is pulled back to time zero as soon as it
        /// advances, and with wrap mode None it also stops.
        /// </summary>
        public virtual double duration => 0d;
    }

    public class PlayableDirector : Behaviour
    {
        [SerializeField]
        private PlayableAsset m_PlayableAsset;
        [SerializeField]
        private DirectorUpdateMode m_TimeUpdateMode = DirectorUpdateMode.GameTime;
        [SerializeField]
        private DirectorWrapMode m_WrapMode = DirectorWrapMode.Hold;
        [SerializeField]
        private bool m_PlayOnAwake = true;
        [SerializeField]
        private double m_InitialTime;

        [NonSerialized]
        private double _time;
        [NonSerialized]
        private PlayState _state = PlayState.Paused;
        [NonSerialized]
        private bool _graphValid;

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        public PlayableAsset playableAsset
        {
            get => m_PlayableAsset;
            set
            {
                m_PlayableAsset = value;
                _graphValid = false;
            }
        }

        public PlayState state => _state;

        public DirectorUpdateMode timeUpdateMode
        {
            get => m_TimeUpdateMode;
            set => m_TimeUpdateMode = value;
        }

        public DirectorWrapMode extrapolationMode
        {
            get => m_WrapMode;
            set => m_WrapMode = value;
        }

        public bool playOnAwake
        {
            get => m_PlayOnAwake;
            set => m_PlayOnAwake = value;
        }

        public double initialTime
        {
            get => m_InitialTime;
            set => m_InitialTime = value;
        }

        public double time
        {
            get => _time;
            set => _time = value;
        }

        public double duration => m_PlayableAsset != null ? m_PlayableAsset.duration : 0d;

        private void Awake()
        {
            if (m_PlayOnAwake && m_PlayableAsset != null)
            {
                Play();
            }
        }

        // A director that is not running a graph (never played, or stopped) starts from initialTime.
        public void Play()
        {
            if (!_graphValid)
            {
                _graphValid = true;
                _time = m_InitialTime;
            }
            if (_state != PlayState.Playing)
            {
                _state = PlayState.Playing;
                played?.Invoke(this);
            }
        }

        public void Play(PlayableAsset asset)
        {
            playableAsset = asset;
            Play();
        }

        public void Play(PlayableAsset asset, DirectorWrapMode mode)
        {
            extrapolationMode = mode;
            Play(asset);
        }

        public void Pause()
        {
            if (_state == PlayState.Playing)
            {
                _state = PlayState.Paused;
                paused?.Invoke(this);
            }
        }

        public void Resume()
        {
            if (!_graphValid)
            {
                return;
            }
            if (_state != PlayState.Playing)
            {
                _state = PlayState.Playing;
                played?.Invoke(this);
            }
        }

        public void Stop()
        {
            bool wasRunning = _graphValid;
            _graphValid = false;
            _state = PlayState.Paused;
            if (wasRunning)
            {
                stopped?.Invoke(this);
            }
        }

        public void RebuildGraph()
        {
            _graphValid = true;
        }

        public void Evaluate()
        {
            ApplyWrap();
        }

        private void ApplyWrap()
        {
            double length = duration;
            if (_time < 0d)
            {
                _time = 0d;
            }
            if (_time <= length)
            {
                return;
            }
            switch (m_WrapMode)
            {
                case DirectorWrapMode.Loop:
                    _time = length > 0d ? _time % length : 0d;
                    break;
                case DirectorWrapMode.None:
                    _time = length;
                    if (_state == PlayState.Playing)
                    {
                        Stop();
                    }
                    break;
                default:
                    _time = length;
                    break;
            }
        }

        private void Advance()
        {
            if (_state != PlayState.Playing || m_TimeUpdateMode == DirectorUpdateMode.Manual || !isActiveAndEnabled)
            {
                return;
            }
            // DSPClock mode falls through to unscaled frame time here, while Unity drives it from
            // the audio DSP clock.
            float delta = m_TimeUpdateMode == DirectorUpdateMode.GameTime ? Time.deltaTime : Time.unscaledDeltaTime;
            _time += delta;
            ApplyWrap();
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            StandIn.Host.AfterLateUpdate += AdvanceAll;
        }

        private static void AdvanceAll()
        {
            foreach (PlayableDirector director in FindObjectsOfType<PlayableDirector>())
            {
                director.Advance();
            }
        }
    }
}

namespace StandIn
{
    // Stand-in only: a playable asset of a given length (a timeline's duration), for runs that play a director.
    public class TimedPlayableAsset : UnityEngine.Playables.PlayableAsset
    {
        [UnityEngine.SerializeField]
        private double _duration;

        public override double duration => _duration;

        public void SetDuration(double value) => _duration = value;
    }
}
