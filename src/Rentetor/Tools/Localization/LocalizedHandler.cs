/*
 * Untyped base, plus a typed base declaring how callbacks subscribe to value changes or
 * unsubscribe.
 */
using System;

namespace Rentetor.Tools.Localization
{
    public abstract class LocalizedHandler
    {
        
    }
    public abstract class LocalizedHandler<T> : LocalizedHandler
    {
        public abstract void RegisterOnChange(Action<T> callback, bool toggle);
    }
}
