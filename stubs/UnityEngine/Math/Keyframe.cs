// Stand-in for UnityEngine.Keyframe and WeightedMode (Unity core module): one key of an AnimationCurve.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum WeightedMode
    {
        None = 0,
        In = 1,
        Out = 2,
        Both = 3,
    }

    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct Keyframe
    {
        private const float DefaultWeight = 1f / 3f;

        [JsonProperty("time")]
        private float m_Time;
        [JsonProperty("value")]
        private float m_Value;
        [JsonProperty("inSlope")]
        private float m_InTangent;
        [JsonProperty("outSlope")]
        private float m_OutTangent;
        [JsonProperty("weightedMode")]
        private int m_WeightedMode;
        [JsonProperty("inWeight")]
        private float m_InWeight;
        [JsonProperty("outWeight")]
        private float m_OutWeight;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f, DefaultWeight, DefaultWeight)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
            : this(time, value, inTangent, outTangent, DefaultWeight, DefaultWeight)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent, float inWeight, float outWeight)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
            m_WeightedMode = 0;
            m_InWeight = inWeight;
            m_OutWeight = outWeight;
        }

        public float time
        {
            get => m_Time;
            set => m_Time = value;
        }

        public float value
        {
            get => m_Value;
            set => m_Value = value;
        }

        public float inTangent
        {
            get => m_InTangent;
            set => m_InTangent = value;
        }

        public float outTangent
        {
            get => m_OutTangent;
            set => m_OutTangent = value;
        }

        public float inWeight
        {
            get => m_InWeight;
            set => m_InWeight = value;
        }

        public float outWeight
        {
            get => m_OutWeight;
            set => m_OutWeight = value;
        }

        public WeightedMode weightedMode
        {
            get => (WeightedMode)m_WeightedMode;
            set => m_WeightedMode = (int)value;
        }
    }
}
