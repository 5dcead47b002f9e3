/*
 * Finds the icon and label settings (SInputControlIcon) for an input control, an action or a raw
 * path string. For a control, ComputePath builds a path string from the control path plus optional
 * device and control segments. CheckControl then gates the table using the condition list and the
 * table regex. After that, the rule entries are tested in order against the path and the first
 * match wins. If no rule matches, each fallback table is asked in list order, and each fallback
 * applies its own gating and path format to the control. A debug section sorts the paths of an
 * action asset into those that find a helper and those that do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Rentetor;
using Rentetor.Attributes.Drawers;
using Rentetor.Tools.Localization;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.Pool;
using Debug = UnityEngine.Debug;

namespace Rentetor.Tools.Inputs
{
    [CreateAssetMenu(fileName = "InputControlHelperTable.inputControlHelperTable.asset",
        menuName = "Rentetor/Inputs/InputControlHelperTable")]
    public partial class InputControlHelperTable : RentetorScriptableObject
    {
        #region Serialized Fields

        /// <summary>
        /// When true, flips both the per-condition results and the table regex result in
        /// CheckControl.
        /// </summary>
        [SerializeField] private bool


            _exclude;

        /// <summary>
        /// Decides how conditions combine: false (OR) lets the first passing condition decide, and
        /// true (AND) lets the first failing one decide. The labels come from OrAndValueDropdown.
        /// </summary>
        [ShowIf(nameof(HasConditions))]
        [SerializeField]
        [HideLabel]
        [ValueDropdown(nameof(OrAndValueDropdown))]
        private bool _and;

        /// <summary>
        /// Evaluated in list order by CheckControl; null entries are skipped.
        /// </summary>
        [SerializeField] [ListDrawerSettings(Draggable = false, DefaultExpandedState = true)]
        private List<InputControlCondition> _conditions;

        /// <summary>
        /// Tried in list order, and the first entry whose regex matches the path supplies the
        /// helper, so order sets priority.
        /// </summary>
        [SerializeField]
        [ListDrawerSettings(Draggable = true, DefaultExpandedState = true, HideAddButton = false)]
        [ShowInInspector]
        private List<SInputControlHelperEntry> _rules;

        /// <summary>
        /// Consulted in list order, only after this table's own rules find nothing.
        /// </summary>
        [SerializeField]
        [ListDrawerSettings(Draggable = true, DefaultExpandedState = true, HideAddButton = false)]
        [Searchable]
        private List<InputControlHelperTable> _fallbacks;

        [SerializeField] private string _regexPattern = string.Empty;
        [SerializeField] private RegexOptions _regexOptions = RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase;
        /// <summary>
        /// Each include writes start, then its values joined by itemSeparator, then end. With these
        /// defaults, device aliases {a, b} become "aliases[a|b]" placed before the control path.
        /// </summary>
        [SerializeField] private SInputControlInclude _deviceAliases = new () { include = false, start = "aliases[", itemSeparator = "|", end = "]" };
        [SerializeField] private SInputControlInclude _deviceUsages = new () { include = false, start = "usages[", itemSeparator = "|", end = "]" };
        /// <summary>
        /// Control segments follow the control path: with include set and display name "Space",
        /// "/Keyboard/space" becomes "/Keyboard/space;name:Space".
        /// </summary>
        [SerializeField] private SInputControlInclude _controlName = new () { include = false, start = ";name:", itemSeparator = "|", end = string.Empty};
        [SerializeField] private SInputControlInclude _controlAliases = new () { include = false, start = ";aliases:", itemSeparator = "|", end = string.Empty };
        [SerializeField] private SInputControlInclude _controlUsages = new () { include = false, start = ";usages:", itemSeparator = "|", end = string.Empty };
        /// <summary>
        /// Passed to SafePoolControls when TryGetHelper gathers an action's controls.
        /// </summary>
        [SerializeField] private bool _includeDisconnectedDevices = true;
        #endregion

        #region Property

        /// <summary>
        /// Built on first access from _regexPattern and _regexOptions and kept in _regex. Later
        /// edits to either field have no effect until ClearRegex drops the cached instance.
        /// </summary>
        private Regex Regex
        {
            get
            {
                if (_regex is null)
                {
                    _regex = new Regex(_regexPattern, _regexOptions);
                }

                return _regex;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Walks the action's controls in order and returns the first one whose binding passes the
        /// mask and for which this table finds a helper. When the action is null or nothing
        /// matches, control stays null and helper stays default. The using block releases the
        /// pooled control list on every return path.
        /// </summary>
        public bool TryGetHelper(InputAction action, out InputControl control,
            out SInputControlIcon helper, SInputMask mask = default)
        {
            control = null;
            helper = default;
            if (action is null)
            {
                return false;
            }
            
            using (action.SafePoolControls(out var controls, _includeDisconnectedDevices))
            {
                foreach (var ctrl in controls)
                {
                    if (Match(action, ctrl, out var binding, mask) && TryGetHelper(ctrl, out helper))
                    {
                        control = ctrl;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Rules are checked only after CheckControl accepts the control. A control rejected by the
        /// gate returns false at once, without asking any fallback.
        /// </summary>
        public bool TryGetHelper(InputControl control, out SInputControlIcon helper)
        {
            if (!CheckControl(control, out var path))
            {
                helper = default;
                return false;
            }

            if (TryGetHelperInternal(path, out helper))
            {
                return true;
            }

            return TryGetFallbackHelper(control, out helper);
        }

        /// <summary>
        /// Only the table regex gates a raw path: conditions and _exclude are not applied, and
        /// fallbacks receive this same string instead of building their own path.
        /// </summary>
        public bool TryGetHelper(string path, out SInputControlIcon helper)
        {
            if (!CheckTableRegex(path))
            {
                helper = default;
                return false;
            }

            if (TryGetHelperInternal(path, out helper))
            {
                return true;
            }

            return TryGetFallbackHelper(path, out helper);
        }

        /// <summary>
        /// Appends segments in a fixed order (device aliases, device usages, control path, display
        /// name, control aliases, control usages), each only when enabled and non-empty. A null
        /// control gives an empty string.
        /// </summary>
        public string ComputePath(InputControl control)
        {
            if (control is null)
            {
                return string.Empty;
            }

            using (PoolableStringBuilder.Pool(out var sb))
            {
                var device = control.device;
                AppendInclude(sb, device.aliases, _deviceAliases);
                AppendInclude(sb, device.usages, _deviceUsages);
                sb.Append(control.path);
                AppendInclude(sb, control.displayName, _controlName);
                AppendInclude(sb, control.aliases, _controlAliases);
                AppendInclude(sb, control.usages, _controlUsages);
                return sb.ToString();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Conditions are read in order, each result XORed with _exclude. The first adjusted result
        /// that differs from _and decides alone: in OR mode a true result returns !_exclude, and in
        /// AND mode a false result returns _exclude. If no condition decides, or the list is null
        /// or empty, the table regex decides, inverted when _exclude is set. Example: OR mode,
        /// _exclude false, conditions giving false then true: the second returns true and the regex
        /// is never tried.
        /// </summary>
        private bool CheckControl(InputControl control, out string path)
        { 
            path = string.Empty;

            if (!_conditions.IsNullOrEmpty())
            {
                foreach (var condition in _conditions)
                {
                    if (condition.IsNull())
                    {
                        continue;
                    }

                    var check = condition.Evaluate(control) != _exclude;
                    if (check != _and)
                    {
                        // The path is filled in even on this early exit, because the caller uses
                        // it to test the rules.
                        path = ComputePath(control);
                        if (_and)
                        {
                            return _exclude;
                        }

                        return !_exclude;
                    }
                }
            }

            path = ComputePath(control);

            return CheckTableRegex(path) != _exclude;
        }
        
        private bool CheckTableRegex(string path)
        {
            return Regex.IsMatch(path);
        }

        /// <summary>
        /// The first rule that matches wins; later rules are not evaluated.
        /// </summary>
        private bool TryGetHelperInternal(string path, out SInputControlIcon helper)
        {
            foreach (var checker in _rules)
            {
                if (checker.TryGetHelper(path, out helper))
                {
                    return true;
                }
            }

            helper = default;
            return false;
        }

        /// <summary>
        /// Succeeds only when the action has a binding that resolves to this control and the mask
        /// accepts that binding.
        /// </summary>
        private bool Match(InputAction inputAction, InputControl control, out InputBinding binding,
            SInputMask mask = default)
        {
            return inputAction.TryGetBindingForControl(control, out binding, out var controlIndex) &&
                   mask.Matches(binding);
        }

        /// <summary>
        /// Each fallback runs the full control overload, so it applies its own gating, builds its
        /// own path and can in turn consult its own fallbacks.
        /// </summary>
        private bool TryGetFallbackHelper(InputControl control, out SInputControlIcon helper)
        {
            foreach (var fallback in _fallbacks)
            {
                if (fallback.TryGetHelper(control, out helper))
                {
                    return true;
                }
            }

            helper = default;
            return false;
        }

        /// <summary>
        /// Unlike the control version, every fallback tests the same path string, checked only
        /// against that fallback's table regex.
        /// </summary>
        private bool TryGetFallbackHelper(string path, out SInputControlIcon helper)
        {
            foreach (var fallback in _fallbacks)
            {
                if (fallback.TryGetHelper(path, out helper))
                {
                    return true;
                }
            }

            helper = default;
            return false;
        }

        /// <summary>
        /// Skips the whole segment when it is disabled or the text is empty, so no bare start or
        /// end markers appear in the path.
        /// </summary>
        private StringBuilder AppendInclude(StringBuilder sb, string text, SInputControlInclude include)
        {
            if (!include.include || text.IsNullOrEmpty())
            {
                return sb;
            }

            sb.Append(include.start);
            sb.Append(text);
            return sb.Append(include.end);
        }
        
        /// <summary>
        /// The first item is written without a separator and each later item is preceded by
        /// itemSeparator, so {a, b, c} gives "a|b|c" between start and end.
        /// </summary>
        private StringBuilder AppendInclude(StringBuilder sb, ReadOnlyArray<InternedString> strings,
            SInputControlInclude include)
        {
            if (!include.include || strings.IsNullOrEmpty())
            {
                return sb;
            }

            sb.Append(include.start);
            sb.Append((string)strings[0]);
            for (int i = 1; i < strings.Count; i++)
            {
                sb.Append(include.itemSeparator);
                sb.Append((string)strings[i]);
            }
            return sb.Append(include.end);
        }

        /// <summary>
        /// Forces the next Regex access to rebuild from the current pattern and options.
        /// </summary>
        private void ClearRegex()
        {
            _regex = null;
        }

        #endregion

        #region Debug
        
        #region Property

        /// <summary>
        /// The action asset whose controls DebugOnActionTestChange inspects; a null value leaves
        /// both debug lists empty.
        /// </summary>
        private InputActionAsset DebugActionTest { get; set; }
        /// <summary>
        /// Created on first access, like DebugNotSupportedPaths below.
        /// </summary>
        private List<DebugControlHelper> DebugFoundHelpers => _debugFoundHelpers ??= new List<DebugControlHelper>();
        private List<string> DebugNotSupportedPaths => _debugNotSupportedPaths ??= new List<string>();
        #endregion

        private string _debugRegex = string.Empty;

        /// <summary>
        /// Rebuilds both debug lists from scratch. For every control of every action in every map,
        /// the computed path is considered once. Only paths matching _debugRegex are looked up,
        /// through the full control overload of TryGetHelper.
        /// </summary>
        private void DebugOnActionTestChange()
        {
            DebugNotSupportedPaths.Clear();
            DebugFoundHelpers.Clear();
            if (DebugActionTest == null)
            {
                return;
            }

            // This uses the serialized options, as the table regex property does.
            Regex regex = new Regex(_debugRegex, _regexOptions);

            using (PoolableHashSet<string>.Pool(out var set))
            {
                foreach (var map in DebugActionTest.actionMaps)
                {
                    foreach (var action in map.actions)
                    {
                        foreach (var control in action.controls)
                        {
                            var path = ComputePath(control);
                            // set.Add runs first, so a repeated path is skipped even when its
                            // first occurrence failed the debug regex.
                            if (set.Add(path) && regex.IsMatch(path))
                            {
                                if (TryGetHelper(control, out var helper))
                                {
                                    DebugFoundHelpers.Add(new DebugControlHelper
                                    {
                                        controlPath = path,
                                        helper = helper
                                    });
                                }
                                else
                                {
                                    DebugNotSupportedPaths.AddNotNullNoDuplicate(path);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region UnderEditor

        /// <summary>
        /// Backing cache for the Regex property; it is reset only by ClearRegex.
        /// </summary>
        private Regex _regex;
        private List<DebugControlHelper> _debugFoundHelpers;
        private List<string> _debugNotSupportedPaths;
        private static readonly ValueDropdownList<bool> OrAndValueDropdown = new()
            { new ValueDropdownItem<bool>("OR", false), new ValueDropdownItem<bool>("AND", true) };

        /// <summary>
        /// The values mirror _exclude: false includes and true excludes.
        /// </summary>
        private static readonly ValueDropdownList<bool> IncludeExcludeValueDropdown = new()
            { new ValueDropdownItem<bool>("INCLUDE", false), new ValueDropdownItem<bool>("EXCLUDE", true) };

        #endregion

        /// <summary>
        /// Shares Regex instances between rule entries keyed by pattern and options, so identical
        /// rules reuse one object. Entries are never removed by this class.
        /// </summary>
        private static class RegexCache
        {
            private static Dictionary<(string, RegexOptions), Regex> _entries = new (100);
            
            public static Regex Get(string pattern, RegexOptions options)
            {
                if (!_entries.TryGetValue((pattern, options), out var regex))
                {
                    regex = new Regex(pattern, options);
                    _entries[(pattern, options)] = regex;
                }
                return regex;
            }
        }
        
        #region Struct
        
        #pragma warning disable CS0414
        
        /// <summary>
        /// Settings a rule returns on a match: a sprite reference, plus how to produce the text
        /// shown for the control.
        /// </summary>
        [Serializable]
        public struct SInputControlIcon
        {
            [SerializeField] private AssetReferenceAtlasedSprite _spriteRef;

            [SerializeField] private bool _overrideDisplayName;

            [SerializeField] private InputBinding.DisplayStringOptions _displayOption;

            [SerializeField] private string _text;
            [SerializeField] private LocalizedStringHandler _localized;

            
            /// <summary>
            /// Always hands out the stored reference, but reports success only when its runtime key
            /// is valid.
            /// </summary>
            public bool TryGetIcon(InputAction action, InputControl control, out AssetReferenceAtlasedSprite spriteRef)
            {
                spriteRef = _spriteRef;
                return _spriteRef.RuntimeKeyIsValid();
            }

            /// <summary>
            /// Starts from _text. With _overrideDisplayName set, a non-empty localized string
            /// replaces it; otherwise the control's display string for this binding replaces it.
            /// The result is true only when the final text is non-empty.
            /// </summary>
            public bool TryGetString(InputBinding binding, InputControl control, out string text)
            {
                text = _text;
                
                if (_overrideDisplayName)
                {
                    if (_localized != null && !_localized.IsEmpty)
                    {
                        text = _localized.GetLocalizedString(true);
                    }
                }
                else
                {
                    text = control.SafeGetBindingDisplayString(binding, _displayOption);
                }

                return !text.IsNullOrEmpty();
            }

            /// <summary>
            /// Same text rules as the binding overload, except the binding is found from the
            /// action; any exception during that lookup returns false.
            /// </summary>
            public bool TryGetString(InputAction action, InputControl control, out string text)
            {
                text = _text;
                if (_overrideDisplayName)
                {
                    if (_localized != null && !_localized.IsEmpty)
                    {
                        text = _localized.GetLocalizedString(true);
                    }
                }
                else
                {
                    try
                    {
                        var bindingIndex = action.GetBindingIndexForControl(control);
                        // A negative index means none of the action's bindings resolves to this
                        // control, so the action-wide display string is used instead.
                        if (bindingIndex < 0)
                        {
                            text = action.SafeGetBindingDisplayString(_displayOption);
                        }
                        else
                        {
                            text = action.SafeGetBindingDisplayString(bindingIndex, _displayOption);
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }

                return !text.IsNullOrEmpty();
            }
        }

        /// <summary>
        /// One rule of the table: a pattern, its options and the helper returned when the pattern
        /// matches a path.
        /// </summary>
        [Serializable]
        private struct SInputControlHelperEntry
        {
            [SerializeField] private string _regexPattern;
            [SerializeField] private RegexOptions _regexOptions;
            
            [SerializeField] private SInputControlIcon _helper;

            private Regex _regex;

            /// <summary>
            /// Fetched through RegexCache, so rules with the same pattern and options share one
            /// instance.
            /// </summary>
            private Regex Regex
            {
                get
                {
                    if (_regex is null)
                    {
                        _regex = RegexCache.Get(_regexPattern, _regexOptions);
                    }

                    return _regex;
                }
            }

            public bool TryGetHelper(string path, out SInputControlIcon helper)
            {
                if (Regex.IsMatch(path))
                {
                    helper = _helper;
                    return true;
                }

                helper = default;
                return false;
            }

            private void ClearRegex()
            {
                _regex = null;
            }
        }

        /// <summary>
        /// One row of the debug output, pairing a computed path with the helper it found.
        /// </summary>
        private struct DebugControlHelper
        {
            public string controlPath;
            public SInputControlIcon helper;
        }

        /// <summary>
        /// Describes one optional path segment for ComputePath and AppendInclude.
        /// </summary>
        [Serializable, DrawChildProperty("include")]
        private struct SInputControlInclude
        {
            [SerializeField] public bool include;
            [SerializeField] public string start;
            [SerializeField] public string itemSeparator;
            [SerializeField] public string end;
        }
        #pragma warning restore
        #endregion
    }
}
