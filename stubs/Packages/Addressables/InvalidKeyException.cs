// Stand-in for UnityEngine.AddressableAssets.InvalidKeyException (Unity's Addressables package): the failure of a
// load whose key the catalog does not hold for the requested type.
using System;

namespace UnityEngine.AddressableAssets
{
    public class InvalidKeyException : Exception
    {
        public InvalidKeyException()
        {
        }

        public InvalidKeyException(object key) : this(key, typeof(object))
        {
        }

        public InvalidKeyException(object key, Type type) : base("No Location found for Key=" + key + ", Type=" + type)
        {
            Key = key;
            Type = type;
        }

        public InvalidKeyException(string message) : base(message)
        {
        }

        public InvalidKeyException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public object Key { get; private set; }

        public Type Type { get; private set; }
    }
}
