/*
 * Fills a caller-given collection with outputs derived from an input.
 */
using System.Collections.Generic;

namespace Rentetor.Tools.Tables
{
    public interface ICollectionProvider<in TIn, TOut>
    {
        void Fill<T>(TIn input, T collection) where T : ICollection<TOut>;
    }
}
