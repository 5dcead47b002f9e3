/*
 * List controller whose items are popup description entries. Its data comes from a
 * contextualizable list asset, and its item instances come from a behaviour pooler. SetItems
 * accepts a list of any IContextualizable-derived type and forwards it through a pooled list to
 * OverrideItems.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups
{
    public class PopupDescriptionListController : ListUIController<IContextualizable, PopupDescriptionControllerItem>
    {
        [SerializeField]
        private ContextualizableList _list;

        [SerializeField]
        private PopupPooler _pooler;
        
        
        protected override Values.ListValue<IContextualizable> DataSource => _list;
        
        protected override Pooler<PopupDescriptionControllerItem> Pooler => _pooler;


        public void SetItems<T>(List<T> items) where T : IContextualizable
        {
            // A copy is needed because a List<T> cannot be passed where a List<IContextualizable>
            // is expected, even when T implements the interface.
            using (PoolableList<IContextualizable>.Pool(out var list))
            {
                foreach (T item in items)
                {
                    list.Add(item);
                }

                OverrideItems(list);
            }
        }
        
        
        /// <summary>
        /// The constructor's count is passed straight to the base pooler.
        /// </summary>
        [System.Serializable]
        internal class PopupPooler : BehaviourPooler<PopupDescriptionControllerItem>
        {
            public PopupPooler(int count) : base(count)
            {
            }
        }
    }
}
