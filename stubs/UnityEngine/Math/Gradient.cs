// Stand-in for UnityEngine.Gradient, GradientColorKey, GradientAlphaKey and GradientMode (Unity core module):
// colour and alpha keys evaluated separately, blended, stepped, or blended in a perceptual (Oklab) space.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1,
        PerceptualBlend = 2,
    }

    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class Gradient : IEquatable<Gradient>
    {
        [SerializeField]
        [JsonProperty("colorKeys")]
        private GradientColorKey[] m_ColorKeys;
        [SerializeField]
        [JsonProperty("alphaKeys")]
        private GradientAlphaKey[] m_AlphaKeys;
        [SerializeField]
        [JsonProperty("mode")]
        private GradientMode m_Mode = GradientMode.Blend;

        // A new gradient goes from opaque white to opaque white.
        public Gradient()
        {
            m_ColorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
            m_AlphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        }

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set => m_ColorKeys = Sorted(value, k => k.time);
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set => m_AlphaKeys = Sorted(value, k => k.time);
        }

        public GradientMode mode
        {
            get => m_Mode;
            set => m_Mode = value;
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        private static T[] Sorted<T>(T[] keys, Func<T, float> time)
        {
            var list = new List<T>(keys ?? Array.Empty<T>());
            // Stable sort by time, so keys at the same time keep their order.
            var ordered = new List<KeyValuePair<int, T>>();
            for (int i = 0; i < list.Count; i++)
            {
                ordered.Add(new KeyValuePair<int, T>(i, list[i]));
            }
            ordered.Sort((a, b) =>
            {
                int byTime = time(a.Value).CompareTo(time(b.Value));
                return byTime != 0 ? byTime : a.Key.CompareTo(b.Key);
            });
            var result = new T[ordered.Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ordered[i].Value;
            }
            return result;
        }

        public Color Evaluate(float time)
        {
            Color color = EvaluateColor(time);
            color.a = EvaluateAlpha(time);
            return color;
        }

        private Color EvaluateColor(float time)
        {
            if (m_ColorKeys.Length == 0)
            {
                return Color.white;
            }
            if (!FindSegment(m_ColorKeys.Length, i => m_ColorKeys[i].time, time, out int from, out int to, out float t))
            {
                return m_ColorKeys[from].color;
            }
            Color a = m_ColorKeys[from].color;
            Color b = m_ColorKeys[to].color;
            switch (m_Mode)
            {
                case GradientMode.Fixed:
                    return b;
                case GradientMode.PerceptualBlend:
                    return OklabLerp(a, b, t);
                default:
                    return Color.LerpUnclamped(a, b, t);
            }
        }

        private float EvaluateAlpha(float time)
        {
            if (m_AlphaKeys.Length == 0)
            {
                return 1f;
            }
            if (!FindSegment(m_AlphaKeys.Length, i => m_AlphaKeys[i].time, time, out int from, out int to, out float t))
            {
                return m_AlphaKeys[from].alpha;
            }
            if (m_Mode == GradientMode.Fixed)
            {
                return m_AlphaKeys[to].alpha;
            }
            return Mathf.LerpUnclamped(m_AlphaKeys[from].alpha, m_AlphaKeys[to].alpha, t);
        }

        // False when time is outside the keys or on one key: `from` is then the key that gives the value.
        private static bool FindSegment(int count, Func<int, float> keyTime, float time, out int from, out int to, out float t)
        {
            to = 0;
            t = 0f;
            if (time <= keyTime(0))
            {
                from = 0;
                return false;
            }
            if (time >= keyTime(count - 1))
            {
                from = count - 1;
                return false;
            }
            from = 0;
            while (from < count - 2 && time > keyTime(from + 1))
            {
                from++;
            }
            to = from + 1;
            if (time == keyTime(to))
            {
                from = to;
                return false;
            }
            float span = keyTime(to) - keyTime(from);
            t = span > 0f ? (time - keyTime(from)) / span : 1f;
            return true;
        }

        private static Color OklabLerp(Color a, Color b, float t)
        {
            Vector3 la = ToOklab(a);
            Vector3 lb = ToOklab(b);
            Color result = FromOklab(Vector3.LerpUnclamped(la, lb, t));
            result.a = Mathf.LerpUnclamped(a.a, b.a, t);
            return result;
        }

        private static Vector3 ToOklab(Color c)
        {
            float r = Mathf.GammaToLinearSpace(c.r);
            float g = Mathf.GammaToLinearSpace(c.g);
            float b = Mathf.GammaToLinearSpace(c.b);
            float l = Cbrt(0.4122214708f * r + 0.5363325363f * g + 0.0514459929f * b);
            float m = Cbrt(0.2119034982f * r + 0.6806995451f * g + 0.1073969566f * b);
            float s = Cbrt(0.0883024619f * r + 0.2817188376f * g + 0.6299787005f * b);
            return new Vector3(
                0.2104542553f * l + 0.7936177850f * m - 0.0040720468f * s,
                1.9779984951f * l - 2.4285922050f * m + 0.4505937099f * s,
                0.0259040371f * l + 0.7827717662f * m - 0.8086757660f * s);
        }

        private static Color FromOklab(Vector3 lab)
        {
            float l = lab.x + 0.3963377774f * lab.y + 0.2158037573f * lab.z;
            float m = lab.x - 0.1055613458f * lab.y - 0.0638541728f * lab.z;
            float s = lab.x - 0.0894841775f * lab.y - 1.2914855480f * lab.z;
            l = l * l * l;
            m = m * m * m;
            s = s * s * s;
            float r = 4.0767416621f * l - 3.3077115913f * m + 0.2309699292f * s;
            float g = -1.2684380046f * l + 2.6097574011f * m - 0.3413193965f * s;
            float b = -0.0041960863f * l - 0.7034186147f * m + 1.7076147010f * s;
            return new Color(
                Mathf.LinearToGammaSpace(Mathf.Max(0f, r)),
                Mathf.LinearToGammaSpace(Mathf.Max(0f, g)),
                Mathf.LinearToGammaSpace(Mathf.Max(0f, b)),
                1f);
        }

        private static float Cbrt(float value) => value < 0f ? -Mathf.Pow(-value, 1f / 3f) : Mathf.Pow(value, 1f / 3f);

        public bool Equals(Gradient other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (m_Mode != other.m_Mode || m_ColorKeys.Length != other.m_ColorKeys.Length || m_AlphaKeys.Length != other.m_AlphaKeys.Length)
            {
                return false;
            }
            for (int i = 0; i < m_ColorKeys.Length; i++)
            {
                if (!m_ColorKeys[i].Equals(other.m_ColorKeys[i]))
                {
                    return false;
                }
            }
            for (int i = 0; i < m_AlphaKeys.Length; i++)
            {
                if (!m_AlphaKeys[i].Equals(other.m_AlphaKeys[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object o) => o is Gradient gradient && Equals(gradient);
        public override int GetHashCode() => m_ColorKeys.Length * 31 + m_AlphaKeys.Length;
    }
}
