using System;
using System.Collections.Generic;
using System.Reflection;
using Rentetor.Tools;
using Rentetor.Tools.Localization;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using Xunit;

namespace Rentetor.Tests
{
    /// <summary>
    /// Localization, keywords and progress reporting (src/Rentetor/Tools/Localization,
    /// ContextualizedText, Reporting) on the stand-in host: locales and string tables set in code,
    /// the project's sources and formatters placed in the string database's SmartFormatter as the
    /// settings asset would hold them.
    /// </summary>
    public class LocalizationTests : HostTest
    {
        private readonly List<string> _errors = new List<string>();
        private readonly LocalizationSettings _settings;

        public LocalizationTests()
        {
            Application.logMessageReceived += OnLog;
            _settings = LocalizationSetup.CreateSettings("en", "fr");
            LocalizationSetup.AddString("UI", "en", "greet", "Hello");
            LocalizationSetup.AddString("UI", "fr", "greet", "Bonjour");
        }

        public override void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            base.Dispose();
        }

        private void OnLog(string message, string stack, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception)
                _errors.Add(message);
        }

        // ---- building the scene ----

        private static T Set<T>(T target, params (string field, object value)[] fields)
        {
            foreach (var (name, value) in fields)
            {
                FieldInfo info = null;
                for (var type = target.GetType(); info == null && type != null; type = type.BaseType)
                    info = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                Assert.True(info != null, $"{target.GetType().Name} has no field {name}");
                info.SetValue(target, value);
            }
            return target;
        }

        // Adds a component with its fields set before it wakes, as a loaded scene does.
        private static T Add<T>(GameObject go, params (string, object)[] fields) where T : Component
        {
            bool active = go.activeSelf;
            go.SetActive(false);
            var component = Set(go.AddComponent<T>(), fields);
            go.SetActive(active);
            return component;
        }

        private static Locale Locale(string code) => LocalizationSettings.AvailableLocales.GetLocale(code);

        private static SmartFormatter Smart => LocalizationSettings.StringDatabase.SmartFormatter;

        // ---- 1. localized text on components ----

        [Fact]
        public void LocalizeTMP_ShowsTheEntryAndFollowsTheSelectedLocale()
        {
            var go = new GameObject("Label");
            var tmp = go.AddComponent<TextMeshProUGUI>();
            Add<LocalizeTMP>(go, ("_tmp", tmp), ("_stringHandler", new LocalizedStringHandler("UI", "greet")));
            Frames(1);
            Assert.Equal("Hello", tmp.text);

            LocalizationSettings.SelectedLocale = Locale("fr");
            Assert.Equal("Bonjour", tmp.text);
            Assert.Empty(_errors);
        }

        [Fact]
        public void LocalizeTMP_EmptyEntryWithIgnoreKeepsTheTextAndRaisesTheEmptyFlag()
        {
            LocalizationSetup.AddString("UI", "en", "blank", "");
            var _ = LocalizationSettings.StringDatabase.MissingTranslationState = 0;
            var go = new GameObject("Label");
            var tmp = go.AddComponent<TextMeshProUGUI>();
            var empty = Add<Rentetor.Tools.ValueTarget.BoolTargetGameObject>(new GameObject("Empty"), ("_valueRef", new Values.BoolValueRef(false)));
            var target = Add<LocalizeTMP>(go, ("_tmp", tmp), ("_stringHandler", new LocalizedStringHandler("UI", "greet")),
                ("_isNullOrEmpty", empty), ("_ignoreNullOrEmpty", new Values.BoolValueRef(true)));
            Frames(1);
            Assert.Equal("Hello", tmp.text);
            Assert.False(empty.GetValue());

            target.SetValue(new LocalizedStringHandler("UI", "blank"));
            Assert.Equal("Hello", tmp.text);
            Assert.True(empty.GetValue());
        }

        // ---- 2. the string handler and its redirects ----

        private static UnityEngine.Localization.Tables.SharedTableData.SharedTableEntry Shared(string key) =>
            LocalizationSetup.GetOrCreateSharedTableData("UI").GetEntry(key);

        [Fact]
        public void Handler_HardRedirectReturnsTheTargetText()
        {
            LocalizationSetup.AddString("UI", "en", "title", "Title A");
            LocalizationSetup.AddString("UI", "en", "title_v2", "Title B");
            Shared("title").Metadata.AddMetadata(new HardOverrideEntry("UI", "title_v2"));

            var handler = new LocalizedStringHandler("UI", "title") { SupportOverrides = true };
            Assert.Equal("Title B", handler.GetLocalizedString(false));
            Assert.Equal("Title A", new LocalizedStringHandler("UI", "title").GetLocalizedString(false));
        }

        [Fact]
        public void Handler_LocaleOverrideEntryForcesItsLocaleFromTheFirstCall()
        {
            Shared("greet").Metadata.AddMetadata(new LocaleOverrideEntry("fr"));
            // As loaded from a scene: the flag is serialized, not set through its property.
            var handler = Set(new LocalizedStringHandler("UI", "greet"), ("_supportOverrides", true));
            Assert.Equal("Bonjour", handler.GetLocalizedString(false));
            Assert.Equal("Bonjour", handler.GetLocalizedString(false));
        }

        [Fact]
        public void Handler_OverrideLocaleAndRegisterOnChange()
        {
            var handler = new LocalizedStringHandler("UI", "greet");
            var seen = new List<string>();
            handler.RegisterOnChange(seen.Add, true);
            Assert.Equal("Hello", seen[seen.Count - 1]);

            handler.OverrideLocale = Locale("fr");
            Assert.Equal("Bonjour", handler.GetLocalizedString(false));
            Assert.Equal("Bonjour", seen[seen.Count - 1]);

            handler.RegisterOnChange(seen.Add, false);
            int count = seen.Count;
            handler.OverrideLocale = null;
            Assert.Equal(count, seen.Count);
        }

        [Fact]
        public void Handler_StringWithoutRedirectKeepsItsArguments()
        {
            var handler = new LocalizedStringHandler("UI", "greet");
            handler.GetLocalizedString(false);
            Assert.Null(handler.LocalizedString.Arguments);
        }

        [Fact]
        public void Handler_RedirectsByVariableValueWhenThatEntryExists()
        {
            LocalizationSetup.AddString("UI", "en", "attack", "Attack");
            LocalizationSetup.AddString("UI", "en", "attack_sword", "Slash");
            var weapon = ScriptableObject.CreateInstance<LocalizeVariableDescription>();
            weapon.SmartKey = "weapon";
            Shared("attack").Metadata.AddMetadata(new VariableValueOverrideEntry(weapon, "{key}_{weapon}", "key"));

            var handler = new LocalizedStringHandler("UI", "attack") { SupportOverrides = true };
            var value = new UnityEngine.Localization.SmartFormat.PersistentVariables.StringVariable { Value = "sword" };
            handler.Add("weapon", value);
            Assert.Equal("Slash", handler.GetLocalizedString(false));

            var other = new LocalizedStringHandler("UI", "attack") { SupportOverrides = true };
            other.Add("weapon", new UnityEngine.Localization.SmartFormat.PersistentVariables.StringVariable { Value = "axe" });
            Assert.Equal("Attack", other.GetLocalizedString(false));
        }

        [Fact]
        public void Handler_FormatErrorGivesARichTextErrorNamingTheEntry()
        {
            LocalizationSetup.AddString("UI", "en", "broken", "{nope}");
            var handler = new LocalizedStringHandler("UI", "broken");
            var text = handler.GetLocalizedString(false);
            Assert.Contains("FormattingException", text);
            Assert.Contains("\"UI[broken]\"", text);
            Assert.Contains("<noparse>", text);
            Assert.NotEmpty(_errors);
        }

        // ---- 3. smart-string variables ----

        [Fact]
        public void Variables_IntTargetDrivesTheStringThroughItsVariableComponent()
        {
            LocalizationSetup.AddString("UI", "en", "items", "{n} items");
            var go = new GameObject("Label");
            var tmp = go.AddComponent<TextMeshProUGUI>();
            var variable = Add<LocalizeStringVariable>(new GameObject("n"), ("_key", "n"));
            var count = Add<IntTargetLocalizeVariable>(variable.gameObject, ("_variable", variable), ("_valueRef", new Values.IntValueRef(3)));
            Add<LocalizeTMP>(go, ("_tmp", tmp), ("_stringHandler", new LocalizedStringHandler("UI", "items")),
                ("_arguments", new List<LocalizeStringVariable> { variable }));
            Frames(1);
            Assert.Equal("3 items", tmp.text);

            count.SetValue(4);
            Assert.Equal("4 items", tmp.text);
            Assert.Empty(_errors);
        }

        [Fact]
        public void Variables_SwappingAPooledValueUnsubscribesFromIt()
        {
            var variable = Add<LocalizeStringVariable>(new GameObject("n"), ("_key", "n"));
            int changes = 0;
            variable.ValueChanged += _ => changes++;
            variable.SetValue(3);
            var pooled = (UnityEngine.Localization.SmartFormat.PersistentVariables.Variable<int>)variable.Variable;
            variable.SetPersistentVariable(new UnityEngine.Localization.SmartFormat.PersistentVariables.IntVariable());
            changes = 0;
            pooled.Value = 9;
            Assert.Equal(0, changes);
        }

        // ---- 4. the project's formatters ----

        private static void AddFormatters(params IFormatter[] formatters) => Smart.FormatterExtensions.InsertRange(0, formatters);

        [Fact]
        public void Formatters_UpperOnAnEntryArgument()
        {
            AddFormatters(new UpperStringFormatter());
            LocalizationSetup.AddString("UI", "en", "shout", "{0:upper}!");
            Assert.Equal("ABC!", new LocalizedString("UI", "shout").GetLocalizedString("abc"));
        }

        [Fact]
        public void Formatters_CaseAndIdFormatters()
        {
            AddFormatters(new LowerStringFormatter(), new TitleStringFormatter(), new IdFormatter());
            Assert.Equal("abc", "{0:low}".LFormatSmart((object)"AbC"));
            Assert.Equal("Hello World", "{0:title}".LFormatSmart((object)"HELLO WORLD"));
            Assert.Equal("HttpServer", "{0:id}".LFormatSmart((object)"HTTP server"));
            Assert.Equal("HTTPServer", "{0:id(u)}".LFormatSmart((object)"HTTP server"));
        }

        [Fact]
        public void Formatters_RomanWritesLowercaseAndLeavesOtherTypes()
        {
            AddFormatters(new RomanIntegerFormatter());
            Assert.Equal("mcmxciv", "{0:roman}".LFormatSmart((object)1994));
            Assert.Equal("", "{0:r}".LFormatSmart((object)0));
            Assert.Throws<UnityEngine.Localization.SmartFormat.Core.Formatting.FormattingException>(() => "{0:r}".LFormatSmart((object)5L));
        }

        [Fact]
        public void Formatters_RemoveAndRegexReplace()
        {
            AddFormatters(new RemoveStringFormatter(), new RegexReplaceFormatter());
            Assert.Equal("c", "{0:rm(a|b)}".LFormatSmart((object)"abcab"));
            Assert.Equal("xy", "{0:regex(a||b):x|y}".LFormatSmart((object)"ab"));
        }

        [Fact]
        public void Formatters_LinkStyleAndLocalizableWrappers()
        {
            AddFormatters(new TMPLinkableFormatter(), new TMPStyleFormatter(), new WrapperLocalizable());
            var fire = new Linkable { Link = "fire", Item = "Fire" };
            Assert.Equal("<nobr><link=fire>Fire</link></nobr>", "{0:link}".LFormatSmart((object)fire));
            Assert.Equal("<style=Title><nobr><link=fire>Fire</link></nobr></style>",
                "{0}".LFormatSmart((object)new Stylisable { StyleName = "Title", Item = fire }));
        }

        // ---- 5. the project's sources ----

        private static void AddSources(params ISource[] sources) => Smart.SourceExtensions.InsertRange(0, sources);

        private static LocalizeVariableDescription Key(string smartKey)
        {
            var description = ScriptableObject.CreateInstance<LocalizeVariableDescription>();
            description.SmartKey = smartKey;
            return description;
        }

        [Fact]
        public void Sources_KeySourceReadsAnotherEntryThroughItsRemappedTable()
        {
            var source = Set(new LocalizationKeySource(), ("_selectors", new List<string> { "loc" }),
                ("_tableOverrides", new Rentetor.Tools.Generic.SerializedDictionary<string, string> { ["ui"] = "UI" }));
            AddSources(source);
            LocalizationSetup.AddString("UI", "en", "welcome", "{loc.ui.greet} Bob");
            var welcome = new LocalizedString("UI", "welcome");
            Assert.Equal("Hello Bob", welcome.GetLocalizedString());
            Assert.Equal("Hello", "{loc.UI.greet}".LFormatSmart());
        }

        [Fact]
        public void Sources_PlatformSourceAndTheSkippedConsoleSelector()
        {
            AddSources(new SkipSelector(), Set(new LocalizationPlatformSource(), ("_selector", Key("platform")), ("_console", Key("console"))));
            Assert.Equal(Application.platform.ToString(), "{platform}".LFormatSmart());
            Assert.Equal("False", "{platform.console}".LFormatSmart());
        }

        [Fact]
        public void Sources_ReferenceTableSourceResolvesAReferencedObject()
        {
            var hero = ScriptableObject.CreateInstance<Rentetor.Tools.References.GameObjectReference>();
            hero.SetObject(new GameObject("Bob"));
            var entries = NewEntries(typeof(LocalizationReferenceTableSource), ("item", hero));
            AddSources(Set(new LocalizationReferenceTableSource(), ("_entries", entries)));
            LocalizationSetup.AddString("UI", "en", "hello", "Hello {item.name}");
            Assert.Equal("Hello Bob", new LocalizedString("UI", "hello").GetLocalizedString());
        }

        // The source's private SEntry list, filled as the inspector would.
        private static object NewEntries(Type owner, params (string key, Rentetor.Tools.References.Reference reference)[] items)
        {
            var entryType = owner.GetNestedType("SEntry", BindingFlags.NonPublic);
            var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(entryType));
            foreach (var (key, reference) in items)
            {
                object entry = Activator.CreateInstance(entryType);
                entryType.GetField("Key").SetValue(entry, Key(key));
                entryType.GetField("Reference").SetValue(entry, reference);
                list.Add(entry);
            }
            return list;
        }

        [Fact]
        public void Sources_SourceAssetTriesItsSourcesInOrder()
        {
            var first = ScriptableObject.CreateInstance<Rentetor.Tools.References.GameObjectReference>();
            first.SetObject(new GameObject("First"));
            var second = ScriptableObject.CreateInstance<Rentetor.Tools.References.GameObjectReference>();
            second.SetObject(new GameObject("Second"));
            var asset = ScriptableObject.CreateInstance<LocalizationSourceAsset>();
            Set(asset, ("_sources", new List<ISource>
            {
                Set(new LocalizationReferenceTableSource(), ("_entries", NewEntries(typeof(LocalizationReferenceTableSource), ("item", first)))),
                Set(new LocalizationReferenceTableSource(), ("_entries", NewEntries(typeof(LocalizationReferenceTableSource), ("item", second), ("other", second)))),
            }));
            AddSources(asset);
            Assert.Equal("First Second", "{item.name} {other.name}".LFormatSmart());
        }

        [Fact]
        public void Sources_FallbackSourceWrapsWhatALaterSourceResolves()
        {
            var weapon = ScriptableObject.CreateInstance<Rentetor.Tools.References.Reference<string>>();
            weapon.SetObject("Sword");
            var hero = ScriptableObject.CreateInstance<Rentetor.Tools.References.GameObjectReference>();
            hero.SetObject(new GameObject("Bob"));
            AddSources(Set(new FallbackSource(), ("_format", new SFormat(true, "kw"))),
                Set(new LocalizationReferenceTableSource(), ("_entries", NewEntries(typeof(LocalizationReferenceTableSource), ("hero", hero), ("weapon", weapon)))));
            AddFormatters(new TMPLinkableFormatter(), new TMPStyleFormatter(), new WrapperLocalizable());
            Assert.Equal("<style=kw><nobr><link=.weapon>Sword</link></nobr></style>", "{hero.weapon}".LFormatSmart());
        }

        // ---- 12. keyword glossary, link tooltips and keyword views ----

        private static Rentetor.Tools.ContextualizedText.KeywordsTable Keywords(params Rentetor.Tools.ContextualizedText.ContextualizableKeyword[] keywords) =>
            Set(ScriptableObject.CreateInstance<Rentetor.Tools.ContextualizedText.KeywordsTable>(),
                ("_keywords", new List<Rentetor.Tools.ContextualizedText.ContextualizableKeyword>(keywords)));

        private static Formatter NewFormatter(Rentetor.Tools.ContextualizedText.KeywordsTable table) =>
            Set(ScriptableObject.CreateInstance<Formatter>(), ("_keywords", table), ("_keywordFormat", new SFormat(true, "kw")));

        private static readonly Rentetor.Tools.ContextualizedText.ContextualizableKeyword Burn =
            new Rentetor.Tools.ContextualizedText.ContextualizableKeyword("Burn", "Burn", "Deals [Fire] damage each turn.");

        private static readonly Rentetor.Tools.ContextualizedText.ContextualizableKeyword Fire =
            new Rentetor.Tools.ContextualizedText.ContextualizableKeyword("Fire", "Fire", "Hot.");

        [Fact]
        public void Keywords_ExpandKeywordsWrapsKnownKeywordsAndLeavesOthers()
        {
            var formatter = NewFormatter(Keywords(Burn, Fire));
            Assert.Equal("Deal <style=\"kw\"><nobr><link=\"Burn\">Burn</link></nobr></style> and [Foo]",
                formatter.ExpandKeywords("Deal [Burn] and [Foo]"));
            Assert.Same(Burn, Keywords(Burn).Get("Burn"));
            Assert.Null(Keywords(Burn).Get("burn"));
        }

        [Fact]
        public void Keywords_LinkResolverBuildsTheTooltipDescription()
        {
            var table = Keywords(Burn, Fire);
            var resolver = Set(ScriptableObject.CreateInstance<Rentetor.Tools.ContextualizedText.KeywordLinkResolver>(),
                ("_table", table), ("_formatter", NewFormatter(table)), ("_titleFormat", new SFormat(false, "title")));

            Assert.True(resolver.TryGetValue("Burn", out Description description));
            Assert.Equal("Deals <style=\"kw\"><nobr><link=\"Fire\">Fire</link></nobr></style> damage each turn.", description.description);
            Assert.Equal(new[] { EItemType.Text, EItemType.Separator }, description.items.ConvertAll(i => i.type));
            Assert.Equal("<style=\"title\">Burn</style>", description.items[0].content);
            Assert.False(resolver.TryGetValue("Foo", out _));
        }

        [Fact]
        public void Keywords_AKeywordArgumentWritesItsDisplayNameThroughTheLocalizableFormatter()
        {
            AddFormatters(new LocalizableFormatter());
            LocalizationSetup.AddString("UI", "en", "status", "{0} applied");
            Assert.Equal("Burn applied", new LocalizedString("UI", "status").GetLocalizedString(Burn));
        }
    }
}
