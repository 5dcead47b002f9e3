// Stand-in for Sirenix.OdinInspector (Odin Inspector's attributes): plain attribute classes with the constructors
// and properties the project uses. They only guide Odin's inspector drawing, which does not exist here.
using System;

namespace Sirenix.OdinInspector
{
    public enum InfoMessageType
    {
        None = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
    }

    public enum ButtonSizes
    {
        Small = 0,
        Medium = 22,
        Large = 31,
        Gigantic = 62,
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class ShowInInspectorAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class HideLabelAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class HideReferenceObjectPickerAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class SearchableAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class DontApplyToListElementsAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute()
        {
        }

        public PropertyOrderAttribute(float order)
        {
            Order = order;
        }

        public float Order;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class ValueDropdownAttribute : Attribute
    {
        public ValueDropdownAttribute(string valuesGetter)
        {
            ValuesGetter = valuesGetter;
        }

        public string ValuesGetter;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class ValidateInputAttribute : Attribute
    {
        public ValidateInputAttribute(string condition, string defaultMessage = null, InfoMessageType messageType = InfoMessageType.Error)
        {
            Condition = condition;
            DefaultMessage = defaultMessage;
            MessageType = messageType;
        }

        public string Condition;
        public string DefaultMessage;
        public InfoMessageType MessageType;
    }

    /// <summary>
    /// Odin's ButtonAttribute carries more settings than the name and height given here, such as a
    /// style and an expanded state.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute()
        {
        }

        public ButtonAttribute(string name)
        {
            Name = name;
        }

        public ButtonAttribute(ButtonSizes size)
        {
            ButtonHeight = (int)size;
        }

        public ButtonAttribute(string name, ButtonSizes buttonSize)
        {
            Name = name;
            ButtonHeight = (int)buttonSize;
        }

        public string Name;
        public int ButtonHeight;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class ButtonGroupAttribute : Attribute
    {
        public ButtonGroupAttribute(string group = "_DefaultGroup", float order = 0f)
        {
            GroupId = group;
            Order = order;
        }

        public string GroupId;
        public float Order;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition, bool animate = true)
        {
            Condition = condition;
            Animate = animate;
        }

        public ShowIfAttribute(string condition, object optionalValue, bool animate = true)
        {
            Condition = condition;
            Value = optionalValue;
            Animate = animate;
        }

        public string Condition;
        public object Value;
        public bool Animate;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition, bool animate = true)
        {
            Condition = condition;
            Animate = animate;
        }

        public HideIfAttribute(string condition, object optionalValue, bool animate = true)
        {
            Condition = condition;
            Value = optionalValue;
            Animate = animate;
        }

        public string Condition;
        public object Value;
        public bool Animate;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class EnableIfAttribute : Attribute
    {
        public EnableIfAttribute(string condition)
        {
            Condition = condition;
        }

        public EnableIfAttribute(string condition, object optionalValue)
        {
            Condition = condition;
            Value = optionalValue;
        }

        public string Condition;
        public object Value;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class DisableIfAttribute : Attribute
    {
        public DisableIfAttribute(string condition)
        {
            Condition = condition;
        }

        public DisableIfAttribute(string condition, object optionalValue)
        {
            Condition = condition;
            Value = optionalValue;
        }

        public string Condition;
        public object Value;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class ShowIfGroupAttribute : Attribute
    {
        public ShowIfGroupAttribute(string path, bool animate = true)
        {
            GroupId = path;
            Animate = animate;
        }

        public string GroupId;
        public bool Animate;
    }

    /// <summary>
    /// Only four of Odin's list drawer options are given here; others, such as paging or index
    /// labels, are not defined.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class ListDrawerSettingsAttribute : Attribute
    {
        public bool DefaultExpandedState;
        public bool Expanded;
        public bool Draggable = true;
        public bool HideAddButton;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class TitleAttribute : Attribute
    {
        /// <summary>
        /// Odin's constructor takes a title alignment after subtitle and puts horizontalLine before
        /// bold, so positional arguments after subtitle do not line up with it, while named
        /// arguments do.
        /// </summary>
        public TitleAttribute(string title, string subtitle = null, bool bold = true, bool horizontalLine = true)
        {
            Title = title;
            Subtitle = subtitle;
            Bold = bold;
            HorizontalLine = horizontalLine;
        }

        public string Title;
        public string Subtitle;
        public bool Bold;
        public bool HorizontalLine;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class InlineButtonAttribute : Attribute
    {
        public InlineButtonAttribute(string action, string label = null)
        {
            Action = action;
            Label = label;
        }

        public string Action;
        public string Label;
    }
}
