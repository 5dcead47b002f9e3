/*
 * Fills a caller-given collection with its items.
 */
using System.Collections.Generic;

namespace Rentetor.Tools.Tables
{
    public interface IProvider<T>
    {
        void Fill<TCollection>(TCollection collection) where TCollection : ICollection<T>;
    }
}
