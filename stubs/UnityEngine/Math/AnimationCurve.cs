// Stand-in for UnityEngine.AnimationCurve (Unity core module): keys sorted by time, evaluated as cubic Hermite
// segments from the keys' tangents (weighted keys as the equivalent 2D Bezier), with pre/post wrap modes.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        [SerializeField]
        [JsonProperty("keys")]
        private List<Keyframe> m_Keys = new List<Keyframe>();
        [SerializeField]
        [JsonProperty("preWrapMode")]
        private WrapMode m_PreWrapMode = WrapMode.ClampForever;
        [SerializeField]
        [JsonProperty("postWrapMode")]
        private WrapMode m_PostWrapMode = WrapMode.ClampForever;

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set
            {
                m_Keys = new List<Keyframe>(value ?? Array.Empty<Keyframe>());
                SortKeys();
            }
        }

        public Keyframe this[int index] => m_Keys[index];

        public int length => m_Keys.Count;

        public WrapMode preWrapMode
        {
            get => m_PreWrapMode;
            set => m_PreWrapMode = value;
        }

        public WrapMode postWrapMode
        {
            get => m_PostWrapMode;
            set => m_PostWrapMode = value;
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return Linear(timeStart, value, timeEnd, value);
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, tangent, tangent), new Keyframe(timeEnd, valueEnd, tangent, tangent));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        private void SortKeys()
        {
            m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
        }

        private int IndexOfTime(float time)
        {
            for (int i = 0; i < m_Keys.Count; i++)
            {
                if (m_Keys[i].time == time)
                {
                    return i;
                }
            }
            return -1;
        }

        // Adds a key with smooth (auto) tangents; -1 when a key already sits at that time.
        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index >= 0)
            {
                SmoothTangents(index, 0f);
                if (index > 0)
                {
                    SmoothTangents(index - 1, 0f);
                }
                if (index < m_Keys.Count - 1)
                {
                    SmoothTangents(index + 1, 0f);
                }
            }
            return index;
        }

        public int AddKey(Keyframe key)
        {
            if (IndexOfTime(key.time) >= 0)
            {
                return -1;
            }
            int index = 0;
            while (index < m_Keys.Count && m_Keys[index].time < key.time)
            {
                index++;
            }
            m_Keys.Insert(index, key);
            return index;
        }

        public int MoveKey(int index, Keyframe key)
        {
            if (index < 0 || index >= m_Keys.Count)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            m_Keys.RemoveAt(index);
            int existing = IndexOfTime(key.time);
            if (existing >= 0)
            {
                m_Keys[existing] = key;
                return existing;
            }
            return AddKey(key);
        }

        public void RemoveKey(int index)
        {
            if (index < 0 || index >= m_Keys.Count)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            m_Keys.RemoveAt(index);
        }

        public void ClearKeys()
        {
            m_Keys.Clear();
        }

        public void CopyFrom(AnimationCurve other)
        {
            m_Keys = new List<Keyframe>(other.m_Keys);
            m_PreWrapMode = other.m_PreWrapMode;
            m_PostWrapMode = other.m_PostWrapMode;
        }

        // Interior keys get the slope between their neighbours (scaled down as weight goes to 1), end keys a flat slope.
        public void SmoothTangents(int index, float weight)
        {
            if (index < 0 || index >= m_Keys.Count)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            Keyframe key = m_Keys[index];
            float tangent = 0f;
            if (index > 0 && index < m_Keys.Count - 1)
            {
                Keyframe previous = m_Keys[index - 1];
                Keyframe next = m_Keys[index + 1];
                float dt = next.time - previous.time;
                tangent = dt != 0f ? (next.value - previous.value) / dt * (1f - Mathf.Clamp01(weight)) : 0f;
            }
            key.inTangent = tangent;
            key.outTangent = tangent;
            m_Keys[index] = key;
        }

        public float Evaluate(float time)
        {
            int count = m_Keys.Count;
            if (count == 0)
            {
                return 0f;
            }
            if (count == 1)
            {
                return m_Keys[0].value;
            }
            Keyframe first = m_Keys[0];
            Keyframe last = m_Keys[count - 1];
            float start = first.time;
            float end = last.time;
            float span = end - start;
            if (time < start)
            {
                if (span <= 0f || !IsRepeating(m_PreWrapMode))
                {
                    return first.value;
                }
                time = Wrap(time, start, span, m_PreWrapMode);
            }
            else if (time > end)
            {
                if (span <= 0f || !IsRepeating(m_PostWrapMode))
                {
                    return last.value;
                }
                time = Wrap(time, start, span, m_PostWrapMode);
            }
            int segment = 0;
            while (segment < count - 2 && time > m_Keys[segment + 1].time)
            {
                segment++;
            }
            return EvaluateSegment(m_Keys[segment], m_Keys[segment + 1], time);
        }

        private static bool IsRepeating(WrapMode mode) => mode == WrapMode.Loop || mode == WrapMode.PingPong;

        private static float Wrap(float time, float start, float span, WrapMode mode)
        {
            float local = mode == WrapMode.Loop ? Mathf.Repeat(time - start, span) : Mathf.PingPong(time - start, span);
            return start + local;
        }

        private static float EvaluateSegment(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            bool outWeighted = (k0.weightedMode & WeightedMode.Out) != 0;
            bool inWeighted = (k1.weightedMode & WeightedMode.In) != 0;
            if (outWeighted || inWeighted)
            {
                float w0 = outWeighted ? k0.outWeight : 1f / 3f;
                float w1 = inWeighted ? k1.inWeight : 1f / 3f;
                return EvaluateBezier(k0, k1, w0, w1, time);
            }
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float m0 = k0.outTangent * dt;
            float m1 = k1.inTangent * dt;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * m0 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * m1;
        }

        // Cubic Bezier through (t0, v0), (t0 + w0 dt, v0 + w0 dt m0), (t1 - w1 dt, v1 - w1 dt m1), (t1, v1); solved for time by bisection.
        private static float EvaluateBezier(Keyframe k0, Keyframe k1, float w0, float w1, float time)
        {
            float dt = k1.time - k0.time;
            float x1 = w0;
            float x2 = 1f - w1;
            float y0 = k0.value;
            float y1 = k0.value + w0 * dt * k0.outTangent;
            float y2 = k1.value - w1 * dt * k1.inTangent;
            float y3 = k1.value;
            float target = (time - k0.time) / dt;
            float lo = 0f;
            float hi = 1f;
            float u = target;
            for (int i = 0; i < 40; i++)
            {
                u = (lo + hi) * 0.5f;
                float x = Bezier(0f, x1, x2, 1f, u);
                if (x < target)
                {
                    lo = u;
                }
                else
                {
                    hi = u;
                }
            }
            return Bezier(y0, y1, y2, y3, u);
        }

        private static float Bezier(float p0, float p1, float p2, float p3, float u)
        {
            float v = 1f - u;
            return v * v * v * p0 + 3f * v * v * u * p1 + 3f * v * u * u * p2 + u * u * u * p3;
        }

        public bool Equals(AnimationCurve other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (m_PreWrapMode != other.m_PreWrapMode || m_PostWrapMode != other.m_PostWrapMode || m_Keys.Count != other.m_Keys.Count)
            {
                return false;
            }
            for (int i = 0; i < m_Keys.Count; i++)
            {
                if (!m_Keys[i].Equals(other.m_Keys[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object o) => o is AnimationCurve curve && Equals(curve);

        public override int GetHashCode()
        {
            // Hashes the key count, times and values, so curves that compare equal hash alike;
            // Unity hashes the curve's native handle instead, so equal curves held in separate
            // objects usually hash differently there.
            int hash = m_Keys.Count;
            foreach (Keyframe key in m_Keys)
            {
                hash = hash * 31 + key.time.GetHashCode() ^ key.value.GetHashCode();
            }
            return hash;
        }
    }
}
