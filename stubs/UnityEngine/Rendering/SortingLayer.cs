// Stand-in for UnityEngine.SortingLayer (Unity's core module): the project's sorting layers, in drawing
// order (later layers draw on top). Unity reads them from the project settings; here the table starts with
// "Default" (id 0) and the stand-in-only SortingLayer.AddLayer appends more.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct SortingLayer
    {
        private static readonly List<KeyValuePair<int, string>> s_layers = new List<KeyValuePair<int, string>>
        {
            new KeyValuePair<int, string>(0, "Default")
        };

        private static int s_nextId = 1;

        private readonly int _id;

        private SortingLayer(int id)
        {
            _id = id;
        }

        public int id => _id;

        public string name => IDToName(_id);

        public int value => GetLayerValueFromID(_id);

        public static SortingLayer[] layers
        {
            get
            {
                var result = new SortingLayer[s_layers.Count];
                for (int i = 0; i < s_layers.Count; i++)
                {
                    result[i] = new SortingLayer(s_layers[i].Key);
                }
                return result;
            }
        }

        // Stand-in only: appends a layer drawn above the existing ones (or returns the one with that name).
        public static SortingLayer AddLayer(string layerName)
        {
            int existing = IndexOfName(layerName);
            if (existing >= 0)
            {
                return new SortingLayer(s_layers[existing].Key);
            }
            int newId = s_nextId++;
            s_layers.Add(new KeyValuePair<int, string>(newId, layerName));
            return new SortingLayer(newId);
        }

        // The layer's place in the drawing order, 0 for unknown ids.
        public static int GetLayerValueFromID(int id)
        {
            int index = IndexOfId(id);
            return index >= 0 ? index : 0;
        }

        public static int GetLayerValueFromName(string name)
        {
            int index = IndexOfName(name);
            return index >= 0 ? index : 0;
        }

        // 0 (the Default layer's id) for unknown names.
        public static int NameToID(string name)
        {
            int index = IndexOfName(name);
            return index >= 0 ? s_layers[index].Key : 0;
        }

        // Empty for unknown ids.
        public static string IDToName(int id)
        {
            int index = IndexOfId(id);
            return index >= 0 ? s_layers[index].Value : string.Empty;
        }

        public static bool IsValid(int id) => IndexOfId(id) >= 0;

        private static int IndexOfId(int id) => s_layers.FindIndex(layer => layer.Key == id);

        private static int IndexOfName(string name) => s_layers.FindIndex(layer => layer.Value == name);
    }
}
