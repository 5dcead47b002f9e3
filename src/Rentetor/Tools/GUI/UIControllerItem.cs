/*
 * Links pooled list-item components to updateable data objects and keeps callback subscriptions in
 * step with whatever object or list is currently held. UIControllerItem subscribes to its item's
 * update callback and pushes the item into its view on Setup and on every update. The Listen
 * overloads share one pattern: unsubscribe whatever a ref field records, replace the record, then
 * subscribe the new value. This keeps callbacks off targets that have been swapped out.
 */
namespace Rentetor.Tools.GUI
{
    using Rentetor.Tools.Extensions;
    using Rentetor.Tools.References;
    using UnityEngine;

    public abstract class UIControllerItem<T> : MonoBehaviour, IPoolable
    {
        public abstract void Setup(T item);
        public abstract void Prepare();
        public abstract void ResetElement();

    }

    public class UIControllerItem<T, TReference, TUiElement, TView> : UIControllerItem<T>
        where T : class, IUpdateable
        where TReference : Reference<T>
        where TUiElement : SelectableUiElement<T>
        where TView : SelectableUI<T, TReference, TUiElement>
    {
        [SerializeField] private TView _view = default;

        private T _item = default;

        private System.Action _onItemUpdatedAction = default;

        /// <summary>
        /// Builds the delegate once and reuses it, so registration and removal get the same
        /// instance and no delegate is allocated per call.
        /// </summary>
        private System.Action OnItemUpdatedAction => _onItemUpdatedAction ??= OnItemUpdated;

        /// <summary>
        /// The previous item is unsubscribed before the field changes, or it would keep calling
        /// back into this element. A null item clears the subscription and passes null to the view.
        /// </summary>
        public override void Setup(T item)
        {
            _item?.RegisterUpdateCallback(OnItemUpdatedAction, false);
            _item = item;
            item?.RegisterUpdateCallback(OnItemUpdatedAction, true);
            _view.SetInstance(item);
        }

        private void OnItemUpdated()
        {
            _view.SetInstance(_item);
        }

        public override void Prepare()
        {
        }

        /// <summary>
        /// Only the view is cleared; the stored item and its subscription remain until the next
        /// Setup.
        /// </summary>
        public override void ResetElement()
        {
            _view.SetInstance(null);
        }
    }

    public static class UpdateableExtensions
    {
        /// <summary>
        /// Moves the callback from registered to updateable. If toggle is false or updateable is
        /// null, it only unsubscribes and clears registered.
        /// </summary>
        public static void Listen<T, TDelegate>(this T updateable, ref T registered, TDelegate callback, bool toggle)
            where T : IUpdateable<TDelegate>
            where TDelegate : System.Delegate
        {
            if (toggle == false || updateable == null)
            {
                registered?.RegisterUpdateCallback(callback, false);
                registered = default;
                return;
            }
            // An already-registered value is left alone, so the callback is never added twice to
            // the same object.
            if (updateable.SafeEquals(registered))
                return;

            registered?.RegisterUpdateCallback(callback, false);
            registered = updateable;
            registered?.RegisterUpdateCallback(callback, true);
        }

        /// <summary>
        /// Mirrors source into registered and subscribes each element. If listen is false or source
        /// is null or empty, every recorded element is unsubscribed and the list is emptied.
        /// </summary>
        public static void Listen<T, TDelegate, U>(this System.Collections.Generic.List<T> source, ref System.Collections.Generic.List<U> registered, TDelegate callback, bool listen)
            where TDelegate : System.Delegate
            where U : IUpdateable<TDelegate>
        {
            if (listen == false || source.IsNullOrEmpty())
            {
                if (registered.IsNullOrEmpty() == false)
                {
                    registered.Listen(callback, false);
                    registered.Clear();
                }
                return;
            }

            // Existing entries are unsubscribed and replaced even when source holds the same
            // elements, so a call always ends with one subscription per element.
            if (registered == null)
                registered = new System.Collections.Generic.List<U>();
            else
            {
                registered.Listen(callback, false);
                registered.Clear();
            }

            // registered is filled from source before subscribing, so the subscribe pass covers
            // exactly the new contents.
            registered.AddRangeCast(source);

            registered.Listen(callback, true);
        }

        public static void Listen<T, TDelegate>(this System.Collections.Generic.List<T> enumerable, TDelegate callback, bool listen)
            where T : IUpdateable<TDelegate>
            where TDelegate : System.Delegate
        {
            // A null list is ignored; otherwise the callback is added or removed on every element.
            if (enumerable == null)
                return;

            foreach (var item in enumerable)
                item.RegisterUpdateCallback(callback, listen);
        }

        /// <summary>
        /// Object-bound variant of the list overload above. Unlike that one, a non-null empty
        /// source still goes through the rebuild, which leaves registered empty.
        /// </summary>
        public static void Listen<T, TDelegate, U>(this System.Collections.Generic.List<T> source, ref System.Collections.Generic.List<U> registered, Object listener, TDelegate callback, bool listen)
            where TDelegate : System.Delegate
            where U : IUpdateableObject<TDelegate>
        {
            if (listen == false || source == null)
            {
                if (registered.IsNullOrEmpty() == false)
                {
                    registered.Listen(listener, callback, false);
                    registered.Clear();
                }
                return;
            }

            if (registered == null)
                registered = new System.Collections.Generic.List<U>();
            else
            {
                registered.Listen(listener, callback, false);
                registered.Clear();
            }

            registered.AddRangeCast(source);

            registered.Listen(listener, callback, true);
        }

        public static void Listen<T, TDelegate>(this System.Collections.Generic.List<T> enumerable, Object listener, TDelegate callback, bool listen)
            where T : IUpdateableObject<TDelegate>
            where TDelegate : System.Delegate
        {
            if (enumerable == null)
                return;

            foreach (var item in enumerable)
                item.RegisterUpdateCallback(listener, callback, listen);
        }

        /// <summary>
        /// Null-tolerant single registration; it does not record what was registered.
        /// </summary>
        public static void Listen<TDelegate>(this IUpdateableObject<TDelegate> value, Object listener, TDelegate callback, bool listen)
            where TDelegate : System.Delegate
        {
            if (value == null)
                return;

            value.RegisterUpdateCallback(listener, callback, listen);
        }

        /// <summary>
        /// Returns true when the subscription changed, either by clearing a recorded value or by
        /// switching to a different one. It returns false when there was nothing to clear or value
        /// equals registered.
        /// </summary>
        public static bool Listen<TDelegate, TUpdateable>(this TUpdateable value, ref TUpdateable registered, Object listener, TDelegate callback, bool listen)
            where TDelegate : System.Delegate
            where TUpdateable : IUpdateableObject<TDelegate>
        {
            if (value == null || listen == false)
            {
                if (registered == null)
                    return false;
                registered.RegisterUpdateCallback(listener, callback, false);
                registered = default;
                return true;
            }

            if (value.SafeEquals(registered))
                return false;

            registered?.RegisterUpdateCallback(listener, callback, false);
            registered = value;
            registered.RegisterUpdateCallback(listener, callback, true);
            return true;
        }
    }
}
