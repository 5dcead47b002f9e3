using System;

namespace Rentetor.Tools.Generic
{
    /// <summary>
    /// A serializable dictionary whose entries are plain pairs.
    /// </summary>
    [Serializable]
    public class SerializedDictionary<TKey, TValue> : SerializedDictionary<TKey, TValue, Pair<TKey, TValue>>
    {
    }

    /// <summary>
    /// Helpers for serialized data; the aliases of its users name it.
    /// </summary>
    public static class SHSerializationHelper
    {
    }
}
