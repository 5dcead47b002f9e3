// Stand-in for UnityEngine.Localization.LocalizedReference and LocalizedString (Unity's Localization
// package): a reference to a table entry that gives its text for the selected (or overriding) locale,
// with format arguments and local variables. While StringChanged or ValueChanged has listeners, the
// string follows locale changes and the variables it read, and tells its listeners the new text.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Core.Formatting;
using UnityEngine.Localization.SmartFormat.Extensions;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization
{
    [Serializable]
    public abstract class LocalizedReference
    {
        [SerializeField] private TableReference _tableReference;
        [SerializeField] private TableEntryReference _tableEntryReference;
        [SerializeField] private FallbackBehavior _fallbackState = FallbackBehavior.UseProjectSettings;
        [SerializeField] private bool _waitForCompletion;
        private Locale _localeOverride;

        public TableReference TableReference
        {
            get => _tableReference;
            set
            {
                if (_tableReference == value)
                {
                    return;
                }

                _tableReference = value;
                ForceUpdate();
            }
        }

        public TableEntryReference TableEntryReference
        {
            get => _tableEntryReference;
            set
            {
                if (_tableEntryReference == value)
                {
                    return;
                }

                _tableEntryReference = value;
                ForceUpdate();
            }
        }

        public FallbackBehavior FallbackState
        {
            get => _fallbackState;
            set => _fallbackState = value;
        }

        /// <summary>Kept for the API: every operation of the stand-in completes at once.</summary>
        public virtual bool WaitForCompletion
        {
            get => _waitForCompletion;
            set => _waitForCompletion = value;
        }

        /// <summary>A locale used instead of the selected one; null follows the selected locale.</summary>
        public Locale LocaleOverride
        {
            get => _localeOverride;
            set
            {
                if (_localeOverride == value)
                {
                    return;
                }

                _localeOverride = value;
                ForceUpdate();
            }
        }

        public bool IsEmpty => _tableReference.ReferenceType == TableReference.Type.Empty
            || _tableEntryReference.ReferenceType == TableEntryReference.Type.Empty;

        public void SetReference(TableReference table, TableEntryReference entry)
        {
            bool changed = _tableReference != table || _tableEntryReference != entry;
            _tableReference = table;
            _tableEntryReference = entry;
            if (changed)
            {
                ForceUpdate();
            }
        }

        protected Locale UsedLocale => _localeOverride != null ? _localeOverride : LocalizationSettings.SelectedLocale;

        /// <summary>Called when the reference or the locale override changes.</summary>
        protected internal abstract void ForceUpdate();

        public override string ToString() => $"[{_tableReference}]{_tableEntryReference}";
    }

    [Serializable]
    public class LocalizedString : LocalizedReference, IVariableGroup, IDictionary<string, IVariable>, IVariableValueChanged, IDisposable
    {
        public delegate void ChangeHandler(string value);

        [Serializable]
        private class NamedVariable
        {
            [SerializeField] public string Name;
            [SerializeReference] public IVariable Variable;
        }

        [SerializeField] private List<NamedVariable> _localVariables = new List<NamedVariable>();
        private readonly List<IVariableValueChanged> _triggers = new List<IVariableValueChanged>();
        private ChangeHandler _stringChanged;
        private Action<IVariable> _valueChanged;
        private Action<IVariable> _onVariableChanged;
        private Action _onBatchEnded;
        private bool _listening;
        private bool _refreshPending;
        private string _currentString;
        private bool _hasCurrentString;

        public LocalizedString()
        {
        }

        public LocalizedString(TableReference tableReference, TableEntryReference entryReference)
        {
            SetReference(tableReference, entryReference);
        }

        /// <summary>Arguments for the entry's format ("{0}" is the first).</summary>
        public IList<object> Arguments { get; set; }

        /// <summary>
        /// Raised with the new text. The first listener starts the string following locale and
        /// variable changes; every listener gets the text at once (nothing for an empty reference).
        /// </summary>
        public event ChangeHandler StringChanged
        {
            add
            {
                if (value == null)
                {
                    return;
                }

                _stringChanged += value;
                bool started = StartListening();
                if (IsEmpty)
                {
                    return;
                }

                if (started || !_hasCurrentString)
                {
                    RefreshString();
                }
                else
                {
                    value(_currentString);
                }
            }
            remove
            {
                _stringChanged -= value;
                StopListeningIfUnused();
            }
        }

        /// <summary>Raised (with this string) when the text changes while someone listens.</summary>
        public event Action<IVariable> ValueChanged
        {
            add
            {
                _valueChanged += value;
                if (StartListening() && !IsEmpty)
                {
                    Generate(true);
                }
            }
            remove
            {
                _valueChanged -= value;
                StopListeningIfUnused();
            }
        }

        /// <summary>Generates the text again and tells the listeners; false when nothing listens.</summary>
        public bool RefreshString()
        {
            if (!_listening)
            {
                return false;
            }

            if (IsEmpty)
            {
                ClearTriggers();
                return false;
            }

            var previous = _hasCurrentString ? _currentString : null;
            var text = Generate(true);
            _stringChanged?.Invoke(text);
            if (previous != text)
            {
                _valueChanged?.Invoke(this);
            }

            return true;
        }

        public string GetLocalizedString() => Generate(_listening);

        public string GetLocalizedString(params object[] arguments)
        {
            Arguments = arguments;
            return GetLocalizedString();
        }

        public string GetLocalizedString(IList<object> arguments)
        {
            Arguments = arguments;
            return GetLocalizedString();
        }

        /// <summary>
        /// The handle wraps text that has already been generated, so it is complete when it is
        /// returned, and the arguments overloads set Arguments just as the synchronous ones do.
        /// Unity's own LocalizedString loads its tables through Addressables, so the operation it
        /// returns may still be running.
        /// </summary>
        public AsyncOperationHandle<string> GetLocalizedStringAsync() => LocalizationSettings.Completed(GetLocalizedString());

        public AsyncOperationHandle<string> GetLocalizedStringAsync(params object[] arguments) => LocalizationSettings.Completed(GetLocalizedString(arguments));

        public AsyncOperationHandle<string> GetLocalizedStringAsync(IList<object> arguments) => LocalizationSettings.Completed(GetLocalizedString(arguments));

        /// <summary>As a variable, the string gives its localized text.</summary>
        public object GetSourceValue(ISelectorInfo selector) => GetLocalizedString();

        protected internal override void ForceUpdate()
        {
            if (_listening)
            {
                RefreshString();
            }
        }

        public void Dispose()
        {
            _stringChanged = null;
            _valueChanged = null;
            StopListeningIfUnused();
        }

        // Formats the entry with this string's variables; while listening, the variables it read become
        // the triggers that refresh it.
        private string Generate(bool trackTriggers)
        {
            var cache = new FormatCache { LocalVariables = this };
            var database = LocalizationSettings.StringDatabase;
            var text = database.GetLocalizedString(TableReference, TableEntryReference, Arguments, UsedLocale, FallbackState, cache);

            if (trackTriggers)
            {
                SetTriggers(cache.VariableTriggers);
                _currentString = text;
                _hasCurrentString = true;
            }

            return text;
        }

        private bool StartListening()
        {
            if (_listening)
            {
                return false;
            }

            _listening = true;
            LocalizationSettings.SelectedLocaleChanged += OnSelectedLocaleChanged;
            return true;
        }

        private void StopListeningIfUnused()
        {
            if (!_listening || _stringChanged != null || _valueChanged != null)
            {
                return;
            }

            _listening = false;
            _hasCurrentString = false;
            _currentString = null;
            LocalizationSettings.SelectedLocaleChanged -= OnSelectedLocaleChanged;
            ClearTriggers();
            if (_refreshPending)
            {
                _refreshPending = false;
                PersistentVariablesSource.EndUpdate -= OnBatchEnded;
            }
        }

        private void OnSelectedLocaleChanged(Locale locale)
        {
            if (LocaleOverride == null)
            {
                RefreshString();
            }
        }

        private Action<IVariable> OnVariableChangedCallback => _onVariableChanged ??= OnVariableChanged;

        private Action OnBatchEnded => _onBatchEnded ??= RefreshAfterBatch;

        private void OnVariableChanged(IVariable variable)
        {
            if (!PersistentVariablesSource.IsUpdating)
            {
                RefreshString();
                return;
            }

            if (!_refreshPending)
            {
                _refreshPending = true;
                PersistentVariablesSource.EndUpdate += OnBatchEnded;
            }
        }

        private void RefreshAfterBatch()
        {
            _refreshPending = false;
            RefreshString();
        }

        private void SetTriggers(List<IVariableValueChanged> triggers)
        {
            ClearTriggers();
            foreach (var trigger in triggers)
            {
                if (trigger == null || ReferenceEquals(trigger, this) || _triggers.Contains(trigger))
                {
                    continue;
                }

                _triggers.Add(trigger);
                trigger.ValueChanged += OnVariableChangedCallback;
            }
        }

        private void ClearTriggers()
        {
            if (_triggers.Count == 0)
            {
                return;
            }

            var old = _triggers.ToArray();
            _triggers.Clear();
            foreach (var trigger in old)
            {
                trigger.ValueChanged -= OnVariableChangedCallback;
            }
        }

        #region Local variables

        private int IndexOf(string name)
        {
            for (int i = 0; i < _localVariables.Count; i++)
            {
                if (_localVariables[i].Name == name)
                {
                    return i;
                }
            }

            return -1;
        }

        public IVariable this[string name]
        {
            get
            {
                int index = IndexOf(name);
                if (index < 0)
                {
                    throw new KeyNotFoundException($"No variable named \"{name}\".");
                }

                return _localVariables[index].Variable;
            }
            set
            {
                int index = IndexOf(name);
                if (index < 0)
                {
                    Add(name, value);
                }
                else
                {
                    _localVariables[index].Variable = value;
                }
            }
        }

        public ICollection<string> Keys => _localVariables.ConvertAll(pair => pair.Name);

        public ICollection<IVariable> Values => _localVariables.ConvertAll(pair => pair.Variable);

        public int Count => _localVariables.Count;

        public bool IsReadOnly => false;

        public void Add(string name, IVariable variable)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("A variable needs a name.", nameof(name));
            }

            if (IndexOf(name) >= 0)
            {
                throw new ArgumentException($"A variable named \"{name}\" already exists.", nameof(name));
            }

            _localVariables.Add(new NamedVariable { Name = name, Variable = variable });
        }

        public void Add(KeyValuePair<string, IVariable> item) => Add(item.Key, item.Value);

        public bool Remove(string name)
        {
            int index = IndexOf(name);
            if (index < 0)
            {
                return false;
            }

            _localVariables.RemoveAt(index);
            return true;
        }

        public bool Remove(KeyValuePair<string, IVariable> item) => Contains(item) && Remove(item.Key);

        public bool ContainsKey(string name) => IndexOf(name) >= 0;

        public bool Contains(KeyValuePair<string, IVariable> item)
        {
            int index = IndexOf(item.Key);
            return index >= 0 && _localVariables[index].Variable == item.Value;
        }

        public bool TryGetValue(string name, out IVariable value)
        {
            int index = IndexOf(name);
            value = index >= 0 ? _localVariables[index].Variable : null;
            return index >= 0;
        }

        public void Clear() => _localVariables.Clear();

        public void CopyTo(KeyValuePair<string, IVariable>[] array, int arrayIndex)
        {
            foreach (var pair in _localVariables)
            {
                array[arrayIndex++] = new KeyValuePair<string, IVariable>(pair.Name, pair.Variable);
            }
        }

        public IEnumerator<KeyValuePair<string, IVariable>> GetEnumerator()
        {
            foreach (var pair in _localVariables.ToArray())
            {
                yield return new KeyValuePair<string, IVariable>(pair.Name, pair.Variable);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        #endregion
    }
}
