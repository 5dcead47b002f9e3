// Stand-in for UnityEngine.InputSystem.InputControlPath (Unity's Input System package): parses and matches
// control paths such as "<Keyboard>/space", "/Gamepad/leftStick/x", "<Gamepad>/a" (aliases),
// "*/{Submit}" (usages), "<Pointer>/position" (layouts match derived layouts) and "*" wildcards.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine.InputSystem
{
    public static class InputControlPath
    {
        public const string Wildcard = "*";
        public const char Separator = '/';

        [Flags]
        public enum HumanReadableStringOptions
        {
            None = 0,
            OmitDevice = 1 << 1,
            UseShortNames = 1 << 2,
        }

        internal sealed class Component
        {
            public string layout;
            public readonly List<string> usages = new List<string>();
            public string name;
            public string displayName;

            public bool isWildcard => layout == null && usages.Count == 0 && displayName == null && (name == null || name == Wildcard);
        }

        public static InputControl TryFindControl(InputControl control, string path, int indexInPath = 0)
        {
            return TryFindControl<InputControl>(control, path, indexInPath);
        }

        public static TControl TryFindControl<TControl>(InputControl control, string path, int indexInPath = 0) where TControl : InputControl
        {
            // A null control gives null here. The package throws ArgumentNullException for a null
            // control and returns null only for a null or empty path.
            if (control == null || string.IsNullOrEmpty(path))
            {
                return null;
            }
            var components = Parse(path);
            if (indexInPath >= components.Count)
            {
                return null;
            }
            var found = new List<InputControl>();
            Collect(control, components, indexInPath, found, true);
            foreach (var match in found)
            {
                if (match is TControl typed)
                {
                    return typed;
                }
            }
            return null;
        }

        public static int TryFindControls<TControl>(InputControl control, string path, int indexInPath, ref InputControlList<TControl> matches) where TControl : InputControl
        {
            if (control == null || string.IsNullOrEmpty(path))
            {
                return 0;
            }
            var components = Parse(path);
            if (indexInPath >= components.Count)
            {
                return 0;
            }
            var found = new List<InputControl>();
            Collect(control, components, indexInPath, found, false);
            var count = 0;
            foreach (var match in found)
            {
                if (match is TControl typed)
                {
                    matches.Add(typed);
                    count++;
                }
            }
            return count;
        }

        public static int TryFindControls(InputControl control, string path, ref InputControlList<InputControl> matches, int indexInPath = 0)
        {
            return TryFindControls(control, path, indexInPath, ref matches);
        }

        public static InputControl[] TryFindControls(InputControl control, string path, int indexInPath = 0)
        {
            var list = new InputControlList<InputControl>(Unity.Collections.Allocator.Temp);
            TryFindControls(control, path, indexInPath, ref list);
            var result = list.ToArray();
            list.Dispose();
            return result;
        }

        // True if the path, matched from the device down, names exactly this control.
        public static bool Matches(string expected, InputControl control)
        {
            if (string.IsNullOrEmpty(expected) || control == null)
            {
                return false;
            }
            var components = Parse(expected);
            var chain = new List<InputControl>();
            for (var current = control; current != null; current = current.parent)
            {
                chain.Insert(0, current);
            }
            if (components.Count != chain.Count)
            {
                return false;
            }
            for (var i = 0; i < chain.Count; i++)
            {
                if (!MatchesComponent(components[i], chain[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public static string ToHumanReadableString(string path, HumanReadableStringOptions options = HumanReadableStringOptions.None, InputControl control = null)
        {
            return ToHumanReadableString(path, out _, out _, options, control);
        }

        public static string ToHumanReadableString(string path, out string deviceLayoutName, out string controlPath,
            HumanReadableStringOptions options = HumanReadableStringOptions.None, InputControl control = null)
        {
            deviceLayoutName = null;
            controlPath = null;
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            var components = Parse(path);
            if (components.Count == 0)
            {
                return string.Empty;
            }
            var useShortNames = (options & HumanReadableStringOptions.UseShortNames) != 0;
            var first = components[0];
            deviceLayoutName = first.layout ?? (first.isWildcard ? null : first.name);
            // The device part shows the layout name as written in the path. The package shows that
            // layout's display name instead, which can differ from its name.
            var deviceText = deviceLayoutName ?? (first.usages.Count > 0 ? "{" + string.Join("}{", first.usages) + "}" : "Any");
            string controlText = null;
            if (components.Count > 1)
            {
                var builder = new StringBuilder();
                for (var i = 1; i < components.Count; i++)
                {
                    if (builder.Length > 0)
                    {
                        builder.Append('/');
                    }
                    builder.Append(RawText(components[i]));
                }
                controlPath = builder.ToString();
                var shown = control != null && Matches(path, control) ? control : null;
                if (shown == null && deviceLayoutName != null)
                {
                    var template = InputSystem.GetLayoutTemplate(deviceLayoutName);
                    if (template != null)
                    {
                        shown = TryFindControl(template, path);
                    }
                }
                controlText = shown != null ? shown.GetDisplayPath(useShortNames) : controlPath;
            }
            if (controlText == null)
            {
                return deviceText;
            }
            if ((options & HumanReadableStringOptions.OmitDevice) != 0)
            {
                return controlText;
            }
            return $"{controlText} [{deviceText}]";
        }

        internal static InputControl TryFindChild(InputControl parent, string relativePath)
        {
            var components = Parse(relativePath);
            if (components.Count == 0)
            {
                return null;
            }
            var found = new List<InputControl>();
            foreach (var child in parent.m_Children)
            {
                Collect(child, components, 0, found, true);
                if (found.Count > 0)
                {
                    return found[0];
                }
            }
            return null;
        }

        internal static List<Component> Parse(string path)
        {
            var result = new List<Component>();
            var start = 0;
            var depth = 0;
            for (var i = 0; i <= path.Length; i++)
            {
                var c = i < path.Length ? path[i] : Separator;
                if (c == '<' || c == '{' || c == '(')
                {
                    depth++;
                }
                else if (c == '>' || c == '}' || c == ')')
                {
                    depth--;
                }
                else if (c == Separator && depth <= 0)
                {
                    if (i > start)
                    {
                        result.Add(ParseComponent(path.Substring(start, i - start)));
                    }
                    start = i + 1;
                }
            }
            return result;
        }

        internal static bool MatchesComponent(Component component, InputControl control)
        {
            // Layout checks go through IsLayoutBasedOn, which compares C# type names rather than
            // the package's chain of registered base layouts.
            if (component.layout != null && !InputSystem.IsLayoutBasedOn(control, component.layout))
            {
                return false;
            }
            foreach (var usage in component.usages)
            {
                var found = false;
                foreach (var controlUsage in control.m_Usages)
                {
                    if (string.Equals(controlUsage.ToString(), usage, StringComparison.OrdinalIgnoreCase))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
            if (component.displayName != null && !string.Equals(component.displayName, control.displayName, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (component.name != null && component.name != Wildcard)
            {
                if (component.name.IndexOf('*') >= 0)
                {
                    var pattern = "^" + Regex.Escape(component.name).Replace("\\*", ".*") + "$";
                    return Regex.IsMatch(control.name, pattern, RegexOptions.IgnoreCase);
                }
                if (string.Equals(component.name, control.name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                foreach (var alias in control.m_Aliases)
                {
                    if (string.Equals(alias.ToString(), component.name, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        private static void Collect(InputControl control, List<Component> components, int index, List<InputControl> found, bool firstOnly)
        {
            if (firstOnly && found.Count > 0)
            {
                return;
            }
            if (!MatchesComponent(components[index], control))
            {
                return;
            }
            if (index == components.Count - 1)
            {
                found.Add(control);
                return;
            }
            foreach (var child in control.m_Children)
            {
                Collect(child, components, index + 1, found, firstOnly);
            }
        }

        private static Component ParseComponent(string text)
        {
            var component = new Component();
            var i = 0;
            var name = new StringBuilder();
            while (i < text.Length)
            {
                var c = text[i];
                if (c == '<' || c == '{')
                {
                    var close = text.IndexOf(c == '<' ? '>' : '}', i + 1);
                    if (close < 0)
                    {
                        close = text.Length;
                    }
                    var inner = text.Substring(i + 1, close - i - 1);
                    if (c == '<')
                    {
                        component.layout = inner;
                    }
                    else
                    {
                        component.usages.Add(inner);
                    }
                    i = close + 1;
                }
                else if (c == '#' && i + 1 < text.Length && text[i + 1] == '(')
                {
                    var close = text.IndexOf(')', i + 2);
                    if (close < 0)
                    {
                        close = text.Length;
                    }
                    component.displayName = text.Substring(i + 2, close - i - 2);
                    i = close + 1;
                }
                else
                {
                    name.Append(c);
                    i++;
                }
            }
            if (name.Length > 0)
            {
                component.name = name.ToString();
            }
            return component;
        }

        private static string RawText(Component component)
        {
            if (component.name != null)
            {
                return component.name;
            }
            if (component.usages.Count > 0)
            {
                return string.Join("/", component.usages);
            }
            if (component.displayName != null)
            {
                return component.displayName;
            }
            return component.layout ?? Wildcard;
        }
    }
}
