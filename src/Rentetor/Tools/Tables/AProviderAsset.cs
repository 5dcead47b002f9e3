/*
 * Abstract scriptable asset that supplies items of T by adding them into a collection the caller
 * passes in.
 */
using System.Collections.Generic;

namespace Rentetor.Tools.Tables
{
    public abstract class AProviderAsset<T> : RentetorScriptableObject, IProvider<T>
    {
        public abstract void Fill<TCollection>(TCollection collection) where TCollection : ICollection<T>;
    }
}
