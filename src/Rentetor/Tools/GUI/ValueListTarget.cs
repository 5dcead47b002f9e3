/*
 * Value target for list values. When the reference is fixed and already holds a list, that list is
 * synchronized in place and a change is signalled only if the contents differ. In every other case
 * a new list is built from the items and assigned through the base SetValue.
 */
using System.Collections.Generic;
using Values;
using Rentetor.Tools.ValueTarget;

namespace Rentetor.Tools.GUI
{
    public abstract class ValueListTarget<T, TValue, TValueRef> : ValueTarget<List<T>, TValue, TValueRef>, IListController<T> 
        where TValue : ListValue<T> where TValueRef : SerializedValueReference<List<T>,TValue>
    {
        public override void SetValue(List<T> value)
        {
            SetItems(value);
        }

        public void SetItems(List<T> items) 
        {
            var list = _valueRef.SafeGetOrDefault<List<T>>(null);
            // A missing list or any non-fixed reference gets a fresh list with capacity 16 holding
            // the items. Null or empty items give an empty list.
            if (list is null || _valueRef.RefType != ValueReference.ERefType.Fixed)
            {
                list = new List<T>(16);
                if(!items.IsNullOrEmpty())
                {
                    list.AddRange(items);
                }
                base.SetValue(list);
                return;
            }
        
            // Contents that already match in the same order skip both the synchronization and the
            // change notification.
            if(list.IdenticalInOrder(items))
            {
                return;
            }
            
            list.Synchronize(items);
            OnValueChanged();
        }

        public void ClearItems()
        {
            // Clearing goes through the same path with null, so the result is an empty list.
            SetItems(null);
        }
    }
}
