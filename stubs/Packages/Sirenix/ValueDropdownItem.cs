// Stand-in for Odin Inspector's dropdown items (Sirenix.OdinInspector): ValueDropdownItem(<T>), their interface and
// ValueDropdownList<T>, a list of text/value pairs.
using System.Collections.Generic;

namespace Sirenix.OdinInspector
{
    public interface IValueDropdownItem
    {
        string GetText();

        object GetValue();
    }

    public struct ValueDropdownItem : IValueDropdownItem
    {
        public string Text;
        public object Value;

        public ValueDropdownItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public override string ToString() => Text ?? Value?.ToString() ?? string.Empty;

        string IValueDropdownItem.GetText() => Text;

        object IValueDropdownItem.GetValue() => Value;
    }

    public struct ValueDropdownItem<T> : IValueDropdownItem
    {
        public string Text;
        public T Value;

        public ValueDropdownItem(string text, T value)
        {
            Text = text;
            Value = value;
        }

        public override string ToString() => Text ?? Value?.ToString() ?? string.Empty;

        string IValueDropdownItem.GetText() => Text;

        object IValueDropdownItem.GetValue() => Value;
    }

    public class ValueDropdownList<T> : List<ValueDropdownItem<T>>
    {
        public void Add(string text, T value)
        {
            Add(new ValueDropdownItem<T>(text, value));
        }

        public void Add(T value)
        {
            Add(new ValueDropdownItem<T>(value?.ToString() ?? string.Empty, value));
        }
    }
}
