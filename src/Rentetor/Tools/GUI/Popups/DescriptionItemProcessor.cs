/*
 * Defines processors that turn individual description items into popup content. The generic pooler
 * checks each item's type, takes a module from its pool, parents the module under the popup's
 * layout, tags it with the popup and lets it render the item. Clearing returns only the modules
 * tagged with that popup.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups
{
    public abstract class DescriptionItemProcessor : RentetorScriptableObject
    {
        public abstract void Process(DescriptionPopup popup, DescriptionItem descriptionItem);
        public abstract void Clear(DescriptionPopup popup);
    }
    
    public abstract class DescriptionModulePooler<T, P> : DescriptionItemProcessor where T : DescriptionModule
                                                                                   where P : BehaviourPooler<T>
    {
        [SerializeField] private P _pooler;
        protected abstract bool Process(DescriptionItem descriptionItem);

        public override void Process(DescriptionPopup popup, DescriptionItem descriptionItem)
        {
            // Items of any other type are ignored, so several poolers can each be given the same
            // item.
            if(!Process(descriptionItem)) return;
            
            var displayItem = _pooler.Get();
            displayItem.popup = popup;
            displayItem.transform.SetParent(popup.Layout);
            displayItem.transform.ResetLocalRect();
            displayItem.Process(descriptionItem);
        }
        
        public override void Clear(DescriptionPopup popup)
        {
            // Scans from the last used index down. Modules owned by other popups, or already
            // destroyed, are skipped.
            for (int i = _pooler.UsedCount-1; i >= 0; i--)
            {
                T item = _pooler.GetUsed(i);
                if(item.IsNull() || item.popup != popup) continue;
                _pooler.Free(item);
            }
        }
    }
}
