/*
 * Builds override content for a popup from a whole Description rather than item by item. The
 * three-parameter pooler asks TryProcess for a context. On success it takes a UI item from its
 * pool, registers the item's transform as an override on the popup, sets the item up with the
 * context and returns true. The four-parameter variant implements TryProcess as a type check on
 * the description followed by reading its context. The two-parameter variant fixes the description
 * type to Description<T> and the pool to the plain BehaviourPooler.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups
{
    public abstract class DescriptionOverridePooler<T, U, P>
        : DescriptionOverrideProcessor
        where T : class
        where U : UIControllerItem<T>
        where P : BehaviourPooler<U>
    {
        [SerializeField] private P _pooler;

        public sealed override bool Process(DescriptionPopup popup, Description description)
        {
            if(!TryProcess(popup, description, out T context))
                return false;
            
            U item = _pooler.Get();
            popup.AddOverride(item.transform);
            item.Setup(context);
            return true;
        }

        public sealed override void Clear(DescriptionPopup popup)
        {
            for (int i = _pooler.UsedCount-1; i >= 0; i--)
            {
                U item = _pooler.GetUsed(i);
                // Only items that the popup reports as its own overrides go back to the pool,
                // scanning from the last used index down.
                if(!popup.IsOverride(item)) continue;
                _pooler.Free(item);
            }
        }

        protected virtual void Release(T context) { }
        
        protected abstract bool TryProcess(DescriptionPopup popup, Description description, out T context);
    }
    
    public abstract class DescriptionOverridePooler<T, TDescription, U, P> 
        : DescriptionOverridePooler<T, U, P>
        where T : class, IContextualizable
        where TDescription : Description<T>
        where U : UIControllerItem<T>
        where P : BehaviourPooler<U>
    {

        protected sealed override bool TryProcess(DescriptionPopup popup, Description description, out T context)
        {
            // A description of any other type yields a null context and false, so Process declines
            // it and nothing is taken from the pool.
            if(description is not TDescription typedDescription)
            {
                context = default;
                return false;
            }
            context = typedDescription.context;
            return true;
        }

        protected virtual bool Process(DescriptionPopup popup, TDescription description)
        {
            return true;
        }
    }
    
    public abstract class DescriptionOverridePooler<T, U>
        : DescriptionOverridePooler<T, Description<T>, U, BehaviourPooler<U>>
        where T : class, IContextualizable
        where U : UIControllerItem<T> { }

    public abstract class DescriptionOverrideProcessor : RentetorScriptableObject
    {
        public abstract bool Process(DescriptionPopup popup, Description description);
        public abstract void Clear(DescriptionPopup popup);
    }
}
