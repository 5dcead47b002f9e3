using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;

namespace Rentetor.Tools
{
    /// <summary>
    /// Cache all the generic enums in one place to avoid:
    /// <list type="bullet">
    /// <item>Having to store enum Values, Names & structures at the root of the object that handles them</item>
    /// <item>Regenerating said enum structures in various nested objects</item>
    /// <item>Calling Enum.GetValues & Enum.GetNames and generating garbage at runtime</item>
    /// </list>
    /// </summary>
    public static class EnumCache<TEnum> where TEnum : Enum
    {
        private static List<TEnum> _values;
        private static List<string> _names;
        private static List<ValueDropdownItem<TEnum>> _valueItems;
        private static List<ValueDropdownItem<int>> _intItems;

        public static List<TEnum> Values
        {
            get
            {
                // Built once per closed enum type and then shared, so callers must not modify the
                // returned list; duplicate-valued members appear as repeated entries.
                return _values ?? (_values = new List<TEnum>(Enum.GetValues(typeof(TEnum)) as TEnum[]));
            }
        }
        public static List<string> Names
        {
            get
            {
                return _names ?? (_names = new List<string>(Enum.GetNames(typeof(TEnum))));
            }
        }
        public static List<ValueDropdownItem<TEnum>> ValueItems
        {
            get
            {
                // Filled lazily on first access and reused afterwards; the label is the enum
                // member's ToString text.
                if (_valueItems == null)
                {
                    _valueItems = new List<ValueDropdownItem<TEnum>>();
                    for (int i = 0; i < Values.Count; i++)
                        _valueItems.Add(new ValueDropdownItem<TEnum>(Values[i].ToString(), Values[i]));
                }

                return _valueItems;
            }
        }
        public static List<ValueDropdownItem<int>> IntItems
        {
            get
            {
                if (_intItems == null)
                {
                    _intItems = new List<ValueDropdownItem<int>>();
                    for (int i = 0; i < Values.Count; i++)
                        _intItems.Add(new ValueDropdownItem<int>(Values[i].ToString(), Convert.ToInt32(Values[i])));
                }

                return _intItems;
            }
        }
    }
}
