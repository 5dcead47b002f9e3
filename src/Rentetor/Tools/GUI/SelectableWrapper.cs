/*
 * Serializable wrappers that present an item as an ISelectable, with no sprite or display name by
 * default. PoolableSelectable takes instances from StaticPooler<TSelectable> and sets their item.
 * It hands them back on Free or Dispose, and ResetElement clears the item.
 */
using UnityEngine;
using Rentetor.Attributes.Drawers;

namespace Rentetor.Tools.GUI
{
    [System.Serializable, DrawChildProperty("_item", true)]
    public abstract class SelectableWrapper<T> : ISelectable
    {
        [SerializeField] private T                  _item;

        public T  Item       { get => _item; protected set => _item = value; }
        public virtual Sprite Sprite      => null;
        public virtual string DisplayName => default;

        public abstract void RegisterUpdateCallback(System.Action callback, bool toggle);
    }

    public abstract class PoolableSelectable <T, TSelectable> : SelectableWrapper<T>, IPoolable where TSelectable : PoolableSelectable<T, TSelectable>, new()
    {
        /// <summary>
        /// Does nothing, so callbacks passed here are never invoked.
        /// </summary>
        public override void RegisterUpdateCallback(System.Action callback, bool toggle) { }

        public static TSelectable Get(T item, out TSelectable context) 
        { 
            context = StaticPooler<TSelectable>.Get(); 
            context.Item = item; 
            return context; 
        }

        public static TSelectable Get(T item) { return Get(item, out _); }

        /// <summary>
        /// Copies only the source's item into a new pooled instance; the caller owns that copy and
        /// must free it.
        /// </summary>
        public static TSelectable Pool(TSelectable source, out TSelectable context) 
        {  
            Get(source.Item, out context);
            return context;
        }

        public void Free      () { StaticPooler.Free(this as TSelectable); }
        public void Dispose   () { Free(); }
        public void ResetElement () { Item = default; }
        public void Prepare   () { }
    }
}
