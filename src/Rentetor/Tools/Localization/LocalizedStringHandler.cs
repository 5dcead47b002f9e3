/*
 * Wraps a configured LocalizedString for callers that pull its text on demand or subscribe to
 * changes. With overrides enabled, TryOverride follows the AOverrideEntry metadata chain from the
 * configured string to a target kept in UsedLocalizedString. Whenever that target changes, the
 * StringChanged subscription, the locale and the configured-string argument move from the old
 * target to the new. RefreshString, GetLocalizedString and Variable re-resolve first, and each
 * StringChanged update re-resolves afterwards. Failures are logged and the log message is used in
 * place of the text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Rentetor.Extensions.StringExt;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;
using Debug = UnityEngine.Debug;
using Rentetor.Tools.Extensions;
using UnityEngine.Localization.Metadata;

namespace Rentetor.Tools.Localization
{
    [Serializable]
    public class LocalizedStringHandler : LocalizedHandler<string>, INestedVariable 
    {
        [SerializeField] private LocalizedString _localizedString;
        [SerializeField] private LocaleIdentifier _overrideLocale;
        [SerializeField] private bool _supportOverrides;

        private Action<string> _onChangeCallback;
        /// <summary>
        /// Last text delivered or fetched; new subscribers and a non-waiting GetLocalizedString
        /// receive it, so it may be null or stale.
        /// </summary>
        [NonSerialized] private string _lastUpdatedString;
        private const string ErrorTypeToken = "ErrorType";
        private const string EntryToken = "Entry";
        private const string ExceptionToken = "Exception";
        private static readonly Color errorColor = Color.red;
        /// <summary>
        /// LogException fills the ErrorType, Entry and Exception placeholders with the exception
        /// type name, the table entry and the exception.
        /// </summary>
        private static readonly string ErrorSmartFormat = $"{"{ErrorType}".DebugColor(errorColor)} on \"{{Entry.Table.TableCollectionName}}[{{Entry.Entry.Key}}]\"\t{"{Exception.Message}".Expand("noparse").DebugColor(errorColor).Expand("size", 14)}";
        
        public LocalizedStringHandler() : this(new LocalizedString())
        {
            
        }

        public LocalizedStringHandler(TableReference tableReference, TableEntryReference entryReference) : this(new LocalizedString(tableReference, entryReference)) {}

        internal LocalizedStringHandler(LocalizedString localizedString)
        {
            _localizedString = localizedString;
        }

        public bool IsEmpty => _localizedString?.IsEmpty ?? true;

        /// <summary>
        /// Check for override 
        /// </summary>
        public bool SupportOverrides
        {
            get => _supportOverrides;
            set
            {
                // Setting the same value does nothing; a change refreshes, and RefreshString
                // re-resolves so override entries are applied or dropped.
                if (value == _supportOverrides) return;
                _supportOverrides = value;
                RefreshString();
            }
        }
        
        public override void RegisterOnChange(Action<string> callback, bool toggle)
        {
            if (callback is null) return;

            if (toggle)
            {
                // Only the first subscriber attaches to the target. TryOverride runs while no
                // callback is stored, so it does not subscribe, and the += below is the only
                // subscription.
                if (_onChangeCallback == null)
                {
                    TryOverride(out var source);
                    // An empty target sets the cached value to empty, so the new callback gets
                    // empty text, not null.
                    if (source.IsEmpty) OnLocalizeStringChange(string.Empty);
                    try
                    {
                        source.StringChanged += OnLocalizeStringChange;
                    }
                    catch (Exception e)
                    {
                        // A failed subscription is logged, and its message becomes the value the
                        // callback receives.
                        var res = LogException(source, e);
                        OnLocalizeStringChange(res);
                    }
                }

                _onChangeCallback += callback;
                // Each new callback gets the cached value at once, which is null if nothing has
                // arrived yet.
                callback.Invoke(_lastUpdatedString);
            }
            else
            {
                _onChangeCallback -= callback;
                // When the last callback leaves, the target is unsubscribed; removing a callback
                // that was never added changes nothing.
                if (_onChangeCallback == null && UsedLocalizedString != null)
                {
                    UsedLocalizedString.StringChanged -= OnLocalizeStringChange;
                }
            }
        }
        
        public void RefreshString()
        {
            TryOverride(out var source);
            try
            {
                source?.RefreshString();
            }
            catch (Exception e)
            {
                var res = LogException(source, e);
                OnLocalizeStringChange(res);
            }
        }
        
        public string GetLocalizedString(bool dontWait)
        {
            TryOverride(out var source);
            if (source == null || source.IsEmpty) return null;
            try
            {
                // The waiting path blocks until the text is ready and caches it.
                if (!dontWait)
                {
                    return _lastUpdatedString = source.GetLocalizedString();
                }
                
                // Without waiting, a finished handle gives its result; an invalid handle starts a
                // refresh, and meanwhile the cached value is returned, possibly null or from an
                // earlier lookup.
                var handle = source.GetLocalizedStringAsync();
                if (handle.IsDone) return _lastUpdatedString = handle.Result;
                if (!handle.IsValid()) source.RefreshString();
                return _lastUpdatedString;
            }
            catch (Exception e)
            {
                return LogException(source, e);
            }
        }

        /// <summary>
        /// The indexer and dictionary members act on the configured string, not the resolved
        /// target.
        /// </summary>
        public IVariable this[string name]
        {
            get => LocalizedString[name];
            set => LocalizedString[name] = value;
        }

        public bool TryGetValue(string name, out IVariable value) => LocalizedString.TryGetValue(name, out value);
        public void Add(string name, IVariable variable) => LocalizedString.Add(name, variable);
        public void Add(KeyValuePair<string, IVariable> item) => Add(item.Key, item.Value);
        public bool Remove(string name) => LocalizedString.Remove(name);
        public bool Remove(KeyValuePair<string, IVariable> item) => Remove(item.Key);

        public Locale OverrideLocale
        {
            get
            {
                // No locale is forced while the identifier is default. Otherwise the target's
                // current override is reused if its identifier matches, else a fresh lookup runs,
                // giving null when the locale is not available.
                if (_overrideLocale.IsDefault()) return null;
                
                var source = UsedLocalizedString;
                var overrideLocale = source?.LocaleOverride.Safe<Locale>();
                if (!overrideLocale.IsNull() && overrideLocale.Identifier == _overrideLocale) return overrideLocale;

                if (!_overrideLocale.TryGetLocale(out overrideLocale)) return null;
                return overrideLocale;
            }
            set
            {
                // Null clears the identifier. The locale goes straight onto the current target
                // without re-resolving; TryOverride applies it again to any later target.
                _overrideLocale = value?.Identifier ?? default;
                if (UsedLocalizedString != null) UsedLocalizedString.LocaleOverride = value;
            }
        }

        internal LocalizedString LocalizedString
        {
            get => _localizedString;
            set
            {
                _localizedString = value;
                // Re-resolving right away moves the subscription and argument to the new target.
                TryOverride(out var source);
            }
        }

        internal LocalizedString UsedLocalizedString { get; private set; }
        
        [Conditional("UNITY_EDITOR")]
        internal void CallRefreshMetadata()
        {
        }

#region UnityCallbacks

        private void OnOverrideLocaleChange()
        {
            if (UsedLocalizedString == null) return;
            if (!_overrideLocale.TryGetLocale(out var locale)) locale = null;
            UsedLocalizedString.LocaleOverride = locale;
        }
        
        private void OnLocalizeStringChange(string value)
        {
            _lastUpdatedString = value;
            CallStringChange(value);
    
            // Re-resolving after each update lets an override that reads changed variables pick
            // another target, whose StringChanged the handler then follows.
            TryOverride(out var source);
        }

        private void CallStringChange(string value)
        {
            _onChangeCallback?.Invoke(value);
        }

#endregion

#region Search Override

        private bool TryOverride(out LocalizedString output)
        {
            var found = false;
            output = _localizedString;
            if (_supportOverrides)
            {
                // Overrides chain: each result is checked for its own override entries until none
                // applies. If configured A has an entry pointing to B and B has none, output is B
                // and found is true.
                while(TryOverride(output, out var o))
                {
                    found = true;
                    output = o;
                }
            }

            if (UsedLocalizedString == output) return found;
            // The old target loses the subscription, its forced locale and the configured string
            // added to its arguments.
            if (UsedLocalizedString != null)
            {
                if (_onChangeCallback != null)
                {
                    UsedLocalizedString.StringChanged -= OnLocalizeStringChange;
                }

                UsedLocalizedString.LocaleOverride = null;
                _ = UsedLocalizedString.Arguments?.Remove(_localizedString);
            }

            UsedLocalizedString = output;

            if (output == null) return found;

            // The new target gets the handler's locale (when it has one, else it keeps the locale
            // an override entry set) and, when it is another string, the configured string as an
            // argument, so its formatting can read the original's variables.
            UsedLocalizedString.LocaleOverride = OverrideLocale ?? UsedLocalizedString.LocaleOverride;
            if (output.Arguments == null && output != _localizedString)
            {
                output.Arguments = new List<object>()
                {
                    _localizedString
                };
            }
            else if (output != _localizedString)
            {
                output.Arguments.Add(_localizedString);
            }

            if (_onChangeCallback != null)
            {
                output.StringChanged += OnLocalizeStringChange;
            }

            return found;
        }
        
        private bool TryOverride(LocalizedString source, out LocalizedString output)
        {
            using (PoolableList<AOverrideEntry>.Pool(out var pool))
            {
                // Entries are tried in the order FillAllEntryMetadata yields them; the first that
                // overrides wins.
                source.FillAllEntryMetadata(pool);
                foreach (var entry in pool)
                {
                    if (entry.TryOverrideLocalization(source, out output)) return true;
                }
            }
            output = source;
            return false;
        }
#endregion
        
        
        #region Exceptions

        [HideInCallstack]
        private string LogException(LocalizedString localizedString, Exception exception)
        {
            // Without a table entry to name, only the raw exception is logged and its message is
            // returned.
            if (localizedString == null || !localizedString.TryGetTableEntry(out var result))
            {
                Debug.LogException(exception);
                return exception.Message;
            }
            var exceptionType = exception.GetType().Name;
            var message = ErrorSmartFormat.LFormatSmart<object>(
                ErrorTypeToken, exceptionType,
                EntryToken, result,
                ExceptionToken, exception);
            // With an entry, the formatted message and the exception are logged against the
            // entry's table, so the Unity console can point at that table.
            Debug.LogError(message, result.Table);
            Debug.LogException(exception, result.Table);
            return message;
        }

#endregion

        /// <summary>
        /// Nested smart-string use evaluates the resolved target, so overrides apply there too;
        /// reading this can move subscriptions.
        /// </summary>
        public IVariable Variable
        {
            get
            {
                TryOverride(out var source);
                return source;
            }
        }
    }
}
