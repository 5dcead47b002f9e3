// Stand-in for UnityEngine.LayerMask (Unity core module): a 32-bit layer mask, with the layer names read from
// the stand-in's layer table (StandIn.Layers, filled with Unity's built-in layer names).
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct LayerMask
    {
        [SerializeField]
        private int m_Bits;

        public int value
        {
            get => m_Bits;
            set => m_Bits = value;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Bits;

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Bits = intVal;
            return mask;
        }

        public static string LayerToName(int layer) => StandIn.Layers.GetName(layer);

        public static int NameToLayer(string layerName) => StandIn.Layers.GetLayer(layerName);

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
            {
                throw new ArgumentNullException(nameof(layerNames));
            }
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}

namespace StandIn
{
    // Stand-in only: the project's layer table (Unity keeps it in the Tag Manager settings).
    public static class Layers
    {
        public const int Count = 32;

        private static readonly string[] _names = new string[Count];

        static Layers()
        {
            ResetToBuiltIn();
        }

        // Unity's built-in layers; every other layer is unnamed.
        public static void ResetToBuiltIn()
        {
            for (int i = 0; i < Count; i++)
            {
                _names[i] = string.Empty;
            }
            _names[0] = "Default";
            _names[1] = "TransparentFX";
            _names[2] = "Ignore Raycast";
            _names[4] = "Water";
            _names[5] = "UI";
        }

        public static void SetName(int layer, string name)
        {
            if (layer < 0 || layer >= Count)
            {
                throw new ArgumentOutOfRangeException(nameof(layer));
            }
            _names[layer] = name ?? string.Empty;
        }

        public static string GetName(int layer)
        {
            if (layer < 0 || layer >= Count)
            {
                return string.Empty;
            }
            return _names[layer];
        }

        public static int GetLayer(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return -1;
            }
            for (int i = 0; i < Count; i++)
            {
                if (_names[i] == name)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
