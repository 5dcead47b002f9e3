// Stand-in for UnityEngine.InputSystem.InputControl and InputControl<TValue> (Unity's Input System package):
// a tree of named controls under a device; leaf controls hold their own value (no state memory).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal string m_Name;
        internal string m_DisplayName;
        internal string m_ShortDisplayName;
        internal string m_Layout;
        internal InputDevice m_Device;
        internal InputControl m_Parent;
        internal readonly List<InputControl> m_Children = new List<InputControl>();
        internal InternedString[] m_Aliases = Array.Empty<InternedString>();
        internal InternedString[] m_Usages = Array.Empty<InternedString>();
        internal bool m_Noisy;
        internal bool m_Synthetic;

        public string name => m_Name;

        public string displayName => m_DisplayName ?? m_Name;

        public string shortDisplayName => m_ShortDisplayName;

        public string layout => m_Layout;

        public InputDevice device => m_Device;

        public InputControl parent => m_Parent;

        public ReadOnlyArray<InputControl> children => m_Children.ToArray();

        public ReadOnlyArray<InternedString> aliases => m_Aliases;

        public ReadOnlyArray<InternedString> usages => m_Usages;

        public bool noisy => m_Noisy;

        public bool synthetic => m_Synthetic;

        // Absolute path from the root, e.g. "/Keyboard/space" or "/Gamepad/leftStick/x".
        public string path
        {
            get
            {
                if (m_Parent == null)
                {
                    return "/" + m_Name;
                }
                return m_Parent.path + "/" + m_Name;
            }
        }

        public abstract Type valueType { get; }

        public abstract object ReadValueAsObject();

        public object ReadDefaultValueAsObject() => valueType.IsValueType ? Activator.CreateInstance(valueType) : null;

        // How far the control is actuated, 0 at rest; -1 when the control has no magnitude.
        public virtual float EvaluateMagnitude() => -1f;

        public InputControl this[string path]
        {
            get
            {
                var control = TryGetChildControl(path);
                if (control == null)
                {
                    throw new KeyNotFoundException($"Cannot find control '{path}' as child of '{this}'");
                }
                return control;
            }
        }

        public InputControl TryGetChildControl(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (path[0] == '/')
            {
                return InputControlPath.TryFindControl(this, path);
            }
            return InputControlPath.TryFindChild(this, path);
        }

        public TControl TryGetChildControl<TControl>(string path) where TControl : InputControl => TryGetChildControl(path) as TControl;

        public TControl GetChildControl<TControl>(string path) where TControl : InputControl
        {
            var control = TryGetChildControl(path);
            if (control == null)
            {
                throw new ArgumentException($"Cannot find control '{path}' as child of '{this}'", nameof(path));
            }
            if (!(control is TControl typed))
            {
                throw new ArgumentException($"Control '{path}' is a '{control.GetType().Name}', not a '{typeof(TControl).Name}'", nameof(path));
            }
            return typed;
        }

        public override string ToString() => $"{m_Layout}:{path}";

        // Display text of this control below its device, e.g. "Left Stick/Up".
        internal string GetDisplayPath(bool useShortNames)
        {
            if (this is InputDevice)
            {
                return displayName;
            }
            var builder = new StringBuilder();
            for (var control = this; control != null && !(control is InputDevice); control = control.m_Parent)
            {
                var text = useShortNames && !string.IsNullOrEmpty(control.m_ShortDisplayName) ? control.m_ShortDisplayName : control.displayName;
                builder.Insert(0, builder.Length > 0 ? text + "/" : text);
            }
            return builder.ToString();
        }

        internal TControl AddChild<TControl>(string name, string displayName = null, string shortDisplayName = null,
            string[] usages = null, string[] aliases = null) where TControl : InputControl, new()
        {
            var control = new TControl();
            control.m_Name = name;
            control.m_DisplayName = displayName;
            control.m_ShortDisplayName = shortDisplayName;
            control.m_Parent = this;
            control.m_Device = m_Device;
            if (usages != null)
            {
                control.m_Usages = Array.ConvertAll(usages, u => new InternedString(u));
            }
            if (aliases != null)
            {
                control.m_Aliases = Array.ConvertAll(aliases, a => new InternedString(a));
            }
            m_Children.Add(control);
            m_Device?.InvalidateControlCache();
            control.FinishSetup();
            return control;
        }

        // Builds the control's own children once it is placed in the tree.
        internal virtual void FinishSetup()
        {
        }

        internal void CollectDescendants(List<InputControl> result)
        {
            foreach (var child in m_Children)
            {
                result.Add(child);
                child.CollectDescendants(result);
            }
        }

        // Puts the control back to its default value (leaf controls only hold values).
        internal virtual void ResetToDefault()
        {
            foreach (var child in m_Children)
            {
                child.ResetToDefault();
            }
        }

        internal abstract void WriteValueFromObject(object value);
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        public override Type valueType => typeof(TValue);

        public TValue value => ReadValue();

        public TValue ReadValue() => ReadStandInValue();

        /// <summary>
        /// This stub always gives default(TValue). Unity reads the value from the device's default
        /// state, which a layout can set to something other than zero.
        /// </summary>
        public TValue ReadDefaultValue() => default;

        /// <summary>
        /// This gives the same value as ReadValue, since this stub has no processors. In Unity,
        /// ReadValue applies the control's processors, such as dead zones or normalization, and
        /// ReadUnprocessedValue skips them.
        /// </summary>
        public TValue ReadUnprocessedValue() => ReadStandInValue();

        public override object ReadValueAsObject() => ReadValue();

        internal abstract TValue ReadStandInValue();

        internal abstract void WriteStandInValue(TValue value);

        internal override void WriteValueFromObject(object value)
        {
            if (value is TValue typed)
            {
                WriteStandInValue(typed);
                return;
            }
            if (value is IConvertible && typeof(TValue) == typeof(float))
            {
                WriteStandInValue((TValue)(object)Convert.ToSingle(value));
                return;
            }
            throw new ArgumentException($"Cannot write a '{value?.GetType().Name ?? "null"}' into control '{this}' of value type '{typeof(TValue).Name}'");
        }
    }

    public static class InputControlExtensions
    {
        public static bool IsActuated(this InputControl control, float threshold = 0)
        {
            var magnitude = control.EvaluateMagnitude();
            if (magnitude < 0)
            {
                return !Equals(control.ReadValueAsObject(), control.ReadDefaultValueAsObject());
            }
            return threshold <= 0 ? magnitude > 0 : magnitude >= threshold;
        }

        public static bool IsPressed(this InputControl control, float buttonPressPoint = 0)
        {
            if (buttonPressPoint <= 0)
            {
                buttonPressPoint = control is Controls.ButtonControl button ? button.pressPointOrDefault : InputSystem.settings.defaultButtonPressPoint;
            }
            return control.EvaluateMagnitude() >= buttonPressPoint;
        }

        public static TControl FindInParent<TControl>(this InputControl control) where TControl : InputControl
        {
            for (var current = control?.parent; current != null; current = current.parent)
            {
                if (current is TControl typed)
                {
                    return typed;
                }
            }
            return null;
        }
    }
}
