using System;
using System.Collections.Generic;
using System.Reflection;
using Rentetor.Tools;
using Rentetor.Tools.ContextualizedText;
using Rentetor.Tools.Localization;
using Rentetor.Tools.References;
using Rentetor.Tools.Reporting;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Core.Formatting;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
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
        /// <summary>
        /// Kept only for the admin window test, which hands these settings to the window so it can
        /// list their locales.
        /// </summary>
        private readonly LocalizationSettings _settings;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own settings and the
        /// greet entry in both locales. Entries, sources and formatters added by one test do not
        /// carry over to the next.
        /// </summary>
        public LocalizationTests()
        {
            // Starts collecting errors into _errors before any setup runs, so assertions on that
            // list also see problems raised while the settings are built.
            CaptureErrors();
            // English is listed first, and the tests expect it to be the selected locale until one
            // of them changes it (Helpers asserts that en is selected at the start).
            _settings = LocalizationSetup.CreateSettings("en", "fr");
            LocalizationSetup.AddString("UI", "en", "greet", "Hello");
            LocalizationSetup.AddString("UI", "fr", "greet", "Bonjour");
        }

        // ---- building the scene ----

        private static Locale Locale(string code) => LocalizationSettings.AvailableLocales.GetLocale(code);

        /// <summary>
        /// The formatter that the string database itself uses, so the sources and formatters
        /// inserted here apply both to table entries and to LFormatSmart calls.
        /// </summary>
        private static SmartFormatter Smart => LocalizationSettings.StringDatabase.SmartFormatter;

        // ---- localized text on components ----

        [Fact]
        public void LocalizeTMP_ShowsTheEntryAndFollowsTheSelectedLocale()
        {
            // The label is resolved only after a frame has passed. The locale switch afterwards is
            // expected to update the text at once, with no further frame.
            var go = new GameObject("Label");
            var tmp = go.AddComponent<TextMeshProUGUI>();
            Add<LocalizeTMP>(go, ("_tmp", tmp), ("_stringHandler", new LocalizedStringHandler("UI", "greet")));
            Frames(1);
            Assert.Equal("Hello", tmp.text);

            LocalizationSettings.SelectedLocale = Locale("fr");
            Assert.Equal("Bonjour", tmp.text);
            Assert.Empty(_errors);
        }

        /// <summary>
        /// Checks the fallback path: when _ignoreNullOrEmpty is true and the new entry resolves to
        /// empty, the old text stays and the bool target attached through _isNullOrEmpty turns
        /// true.
        /// </summary>
        [Fact]
        public void LocalizeTMP_EmptyEntryWithIgnoreKeepsTheTextAndRaisesTheEmptyFlag()
        {
            LocalizationSetup.AddString("UI", "en", "blank", "");
            // The missing-translation state is cleared so that the blank entry resolves to an
            // empty string and not to a missing-translation message. This is the empty case the
            // flag is meant to catch.
            LocalizationSettings.StringDatabase.MissingTranslationState = 0;
            var go = new GameObject("Label");
            var tmp = go.AddComponent<TextMeshProUGUI>();
            // The empty flag starts false, and the first assertion after the frame confirms that a
            // non-empty entry leaves it false.
            var empty = Add<Rentetor.Tools.ValueTarget.BoolTargetGameObject>(new GameObject("Empty"), ("_valueRef", new Values.BoolValueRef(false)));
            var target = Add<LocalizeTMP>(go, ("_tmp", tmp), ("_stringHandler", new LocalizedStringHandler("UI", "greet")),
                ("_isNullOrEmpty", empty), ("_ignoreNullOrEmpty", new Values.BoolValueRef(true)));
            Frames(1);
            Assert.Equal("Hello", tmp.text);
            Assert.False(empty.GetValue());

            // Swapping the handler at runtime re-resolves the text. Because "blank" is empty and
            // ignoring is on, tmp keeps "Hello" while the flag flips to true.
            target.SetValue(new LocalizedStringHandler("UI", "blank"));
            Assert.Equal("Hello", tmp.text);
            Assert.True(empty.GetValue());
        }

        // ---- the string handler and its redirects ----

        private static UnityEngine.Localization.Tables.SharedTableData.SharedTableEntry Shared(string key) =>
            LocalizationSetup.GetOrCreateSharedTableData("UI").GetEntry(key);

        /// <summary>
        /// A HardOverrideEntry on title sends the lookup to title_v2, but only for a handler with
        /// SupportOverrides on. A plain handler on the same key still reads "Title A".
        /// </summary>
        [Fact]
        public void Handler_HardRedirectReturnsTheTargetText()
        {
            LocalizationSetup.AddString("UI", "en", "title", "Title A");
            LocalizationSetup.AddString("UI", "en", "title_v2", "Title B");
            // The metadata goes on the shared entry, so the redirect holds for the key whatever
            // the locale.
            Shared("title").Metadata.AddMetadata(new HardOverrideEntry("UI", "title_v2"));

            var handler = new LocalizedStringHandler("UI", "title") { SupportOverrides = true };
            Assert.Equal("Title B", handler.GetLocalizedString(false));
            Assert.Equal("Title A", new LocalizedStringHandler("UI", "title").GetLocalizedString(false));
        }

        /// <summary>
        /// The locale override is expected to apply from the very first GetLocalizedString. The
        /// second identical call checks that the forced locale stays in place and is not lost after
        /// first use.
        /// </summary>
        [Fact]
        public void Handler_LocaleOverrideEntryForcesItsLocaleFromTheFirstCall()
        {
            Shared("greet").Metadata.AddMetadata(new LocaleOverrideEntry("fr"));
            // As loaded from a scene: the flag is serialized, not set through its property.
            var handler = Set(new LocalizedStringHandler("UI", "greet"), ("_supportOverrides", true));
            Assert.Equal("Bonjour", handler.GetLocalizedString(false));
            Assert.Equal("Bonjour", handler.GetLocalizedString(false));
        }

        /// <summary>
        /// RegisterOnChange with true calls back at once with the current text. The handler's
        /// OverrideLocale then re-evaluates and notifies without changing the global selected
        /// locale.
        /// </summary>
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

            // After this call with false, the test expects no more callbacks: clearing
            // OverrideLocale back to null leaves the count of seen strings unchanged.
            handler.RegisterOnChange(seen.Add, false);
            int count = seen.Count;
            handler.OverrideLocale = null;
            Assert.Equal(count, seen.Count);
        }

        /// <summary>
        /// A handler that follows no redirect leaves its LocalizedString's Arguments null, so no
        /// argument list is set on it along the way.
        /// </summary>
        [Fact]
        public void Handler_StringWithoutRedirectKeepsItsArguments()
        {
            var handler = new LocalizedStringHandler("UI", "greet");
            handler.GetLocalizedString(false);
            Assert.Null(handler.LocalizedString.Arguments);
        }

        /// <summary>
        /// VariableValueOverrideEntry builds a candidate key from the pattern, with the entry key
        /// under "key" and the handler's weapon variable under "weapon". With weapon "sword" the
        /// candidate is attack_sword, which exists, so the result is "Slash". With "axe" the
        /// candidate attack_axe does not exist, so the original "Attack" is kept.
        /// </summary>
        [Fact]
        public void Handler_RedirectsByVariableValueWhenThatEntryExists()
        {
            LocalizationSetup.AddString("UI", "en", "attack", "Attack");
            LocalizationSetup.AddString("UI", "en", "attack_sword", "Slash");
            var weapon = ScriptableObject.CreateInstance<LocalizeVariableDescription>();
            // The SmartKey ties this description to the "weapon" name used both in the pattern and
            // in handler.Add below.
            weapon.SmartKey = "weapon";
            Shared("attack").Metadata.AddMetadata(new VariableValueOverrideEntry(weapon, "{key}_{weapon}", "key"));

            var handler = new LocalizedStringHandler("UI", "attack") { SupportOverrides = true };
            var value = new StringVariable { Value = "sword" };
            handler.Add("weapon", value);
            Assert.Equal("Slash", handler.GetLocalizedString(false));

            var other = new LocalizedStringHandler("UI", "attack") { SupportOverrides = true };
            other.Add("weapon", new StringVariable { Value = "axe" });
            Assert.Equal("Attack", other.GetLocalizedString(false));
        }

        /// <summary>
        /// "{nope}" names a variable that nothing supplies, so formatting fails. The handler still
        /// returns text rather than throwing: the exception type, the quoted table[key] and a
        /// noparse tag so the message shows literally, and the failure is also logged into _errors.
        /// </summary>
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

        // ---- smart-string variables ----

        [Fact]
        public void Variables_IntTargetDrivesTheStringThroughItsVariableComponent()
        {
            // The entry's {n} is filled by a LocalizeStringVariable whose key is n. An
            // IntTargetLocalizeVariable writes 3 into it, and LocalizeTMP takes that variable
            // through its _arguments list.
            LocalizationSetup.AddString("UI", "en", "items", "{n} items");
            var go = new GameObject("Label");
            var tmp = go.AddComponent<TextMeshProUGUI>();
            var variable = Add<LocalizeStringVariable>(new GameObject("n"), ("_key", "n"));
            var count = Add<IntTargetLocalizeVariable>(variable.gameObject, ("_variable", variable), ("_valueRef", new Values.IntValueRef(3)));
            Add<LocalizeTMP>(go, ("_tmp", tmp), ("_stringHandler", new LocalizedStringHandler("UI", "items")),
                ("_arguments", new List<LocalizeStringVariable> { variable }));
            Frames(1);
            Assert.Equal("3 items", tmp.text);

            // Writing 4 through the int target is expected to refresh tmp right away, with no
            // frame in between, so changes travel variable to handler to text synchronously.
            count.SetValue(4);
            Assert.Equal("4 items", tmp.text);
            Assert.Empty(_errors);
        }

        /// <summary>
        /// The variable's format and SetStyle wrap whatever value it holds. An int gets only the
        /// style tag, while a keyword value such as Burn also gets the nobr and link wrapping,
        /// nested inside the style.
        /// </summary>
        [Fact]
        public void Variables_StyleAndLinkOfTheVariableComponentWrapItsValue()
        {
            // Inserted at index 0, these formatters are tried ahead of the database's existing
            // ones, and they produce the style, link and wrapper tags asserted below.
            AddFormatters(new TMPLinkableFormatter(), new TMPStyleFormatter(), new WrapperLocalizable(), new LocalizableFormatter());
            var variable = Add<LocalizeStringVariable>(new GameObject("n"), ("_key", "n"), ("_format", new SFormat(true, null)));
            variable.SetValue(3);
            variable.SetStyle("Title");
            var handler = new LocalizedStringHandler("UI", "count");
            // The entry is added after the handler is built. That is fine because the table is
            // read only when GetLocalizedString runs.
            LocalizationSetup.AddString("UI", "en", "count", "x{n}");
            handler.Add(variable.Key, variable);
            Assert.Equal("x<style=Title>3</style>", handler.GetLocalizedString(false));

            // Burn is the static keyword declared near the end of the class. Its id "Burn" becomes
            // the link target and its display name becomes the link text.
            variable.SetValue(Burn);
            Assert.Equal("x<style=Title><nobr><link=Burn>Burn</link></nobr></style>", handler.GetLocalizedString(false));

            // As an argument of a LocalizeTMP, the variable is nested in another and still wraps.
            variable.SetValue(3);
            // Same variable, now reached through a LocalizeTMP argument list rather than
            // handler.Add. The style wrapping is expected to survive that extra level of nesting.
            var go = new GameObject("Label");
            var tmp = go.AddComponent<TextMeshProUGUI>();
            Add<LocalizeTMP>(go, ("_tmp", tmp), ("_stringHandler", new LocalizedStringHandler("UI", "count")),
                ("_arguments", new List<LocalizeStringVariable> { variable }));
            Frames(1);
            Assert.Equal("x<style=Title>3</style>", tmp.text);
        }

        /// <summary>
        /// SetValue(3) gives the variable an int Variable. Replacing it with SetPersistentVariable
        /// must drop the subscription to the old one, so later writes to the old object raise no
        /// ValueChanged.
        /// </summary>
        [Fact]
        public void Variables_SwappingAPooledValueUnsubscribesFromIt()
        {
            var variable = Add<LocalizeStringVariable>(new GameObject("n"), ("_key", "n"));
            int changes = 0;
            variable.ValueChanged += _ => changes++;
            variable.SetValue(3);
            // The cast captures the Variable created by SetValue before it is swapped out, so the
            // test can write to it afterwards.
            var pooled = (Variable<int>)variable.Variable;
            variable.SetPersistentVariable(new IntVariable());
            // The reset discards any change events from the SetValue and the swap itself, so the
            // count reflects only the write to the old variable.
            changes = 0;
            pooled.Value = 9;
            Assert.Equal(0, changes);
        }

        // ---- the project's formatters ----

        private static void AddFormatters(params IFormatter[] formatters) => Smart.FormatterExtensions.InsertRange(0, formatters);

        /// <summary>
        /// The upper formatter is applied to a positional argument inside a table entry, not only
        /// to a direct LFormatSmart string.
        /// </summary>
        [Fact]
        public void Formatters_UpperOnAnEntryArgument()
        {
            AddFormatters(new UpperStringFormatter());
            LocalizationSetup.AddString("UI", "en", "shout", "{0:upper}!");
            Assert.Equal("ABC!", new LocalizedString("UI", "shout").GetLocalizedString("abc"));
        }

        /// <summary>
        /// The id formatter collapses words into one identifier. "HTTP server" becomes "HttpServer"
        /// by default, while the (u) option keeps the all-caps word, giving "HTTPServer".
        /// </summary>
        [Fact]
        public void Formatters_CaseAndIdFormatters()
        {
            AddFormatters(new LowerStringFormatter(), new TitleStringFormatter(), new IdFormatter());
            Assert.Equal("abc", "{0:low}".LFormatSmart((object)"AbC"));
            Assert.Equal("Hello World", "{0:title}".LFormatSmart((object)"HELLO WORLD"));
            Assert.Equal("HttpServer", "{0:id}".LFormatSmart((object)"HTTP server"));
            Assert.Equal("HTTPServer", "{0:id(u)}".LFormatSmart((object)"HTTP server"));
        }

        /// <summary>
        /// 1994 is written as lowercase roman numerals (m cm xc iv), and 0 gives an empty string. A
        /// long under the same name is expected to end in a FormattingException.
        /// </summary>
        [Fact]
        public void Formatters_RomanWritesLowercaseAndLeavesOtherTypes()
        {
            AddFormatters(new RomanIntegerFormatter());
            Assert.Equal("mcmxciv", "{0:roman}".LFormatSmart((object)1994));
            Assert.Equal("", "{0:r}".LFormatSmart((object)0));
            Assert.Throws<FormattingException>(() => "{0:r}".LFormatSmart((object)5L));
        }

        /// <summary>
        /// Both the single and the double bar option lists remove every a and b from "abcab",
        /// leaving "c". For regex the options are the patterns, and the formats after the colon are
        /// the matching replacements, so a becomes x and b becomes y in "ab".
        /// </summary>
        [Fact]
        public void Formatters_RemoveAndRegexReplace()
        {
            AddFormatters(new RemoveStringFormatter(), new RegexReplaceFormatter());
            Assert.Equal("c", "{0:rm(a|b)}".LFormatSmart((object)"abcab"));
            Assert.Equal("c", "{0:rm(a||b)}".LFormatSmart((object)"abcab"));
            Assert.Equal("xy", "{0:regex(a||b):x|y}".LFormatSmart((object)"ab"));
        }

        /// <summary>
        /// A Linkable becomes a nobr-wrapped link. A Stylisable around it adds an outer style tag,
        /// so wrappers compose from the outside in.
        /// </summary>
        [Fact]
        public void Formatters_LinkStyleAndLocalizableWrappers()
        {
            AddFormatters(new TMPLinkableFormatter(), new TMPStyleFormatter(), new WrapperLocalizable());
            var fire = new Linkable { Link = "fire", Item = "Fire" };
            Assert.Equal("<nobr><link=fire>Fire</link></nobr>", "{0}".LFormatSmart((object)fire));
            Assert.Equal("<style=Title><nobr><link=fire>Fire</link></nobr></style>",
                "{0}".LFormatSmart((object)new Stylisable { StyleName = "Title", Item = fire }));
        }

        /// <summary>
        /// The asset answers to the name "case" and tries its formatters in list order. The roman
        /// formatter answers only to "other", so it is passed over. The nameless wrapper may take a
        /// Linkable whatever the name. Upper comes before lower, so "abc" gives "ABC" and lower is
        /// never reached. An empty string is expected to end in a FormattingException.
        /// </summary>
        [Fact]
        public void Formatters_FormatterAssetTriesItsFormattersInOrderAndNamelessOnesForAnyName()
        {
            var asset = ScriptableObject.CreateInstance<LocalizationFormatterAsset>();
            Set(asset, ("_names", new[] { "case" }), ("_formatters", new List<IFormatter>
            {
                new RomanIntegerFormatter { Names = new[] { "other" } },
                new WrapperLocalizable(),
                new UpperStringFormatter { Names = new[] { "case" } },
                new LowerStringFormatter { Names = new[] { "case" } },
            }));
            string guid = StandIn.AddressablesCatalog.NewGuid();
            StandIn.AddressablesCatalog.Add(guid, asset);
            Smart.FormatterExtensions.Add(Set(new LocalizationFormatterAssetReference(),
                ("_assetRef", new UnityEngine.AddressableAssets.AssetReferenceT<LocalizationFormatterAsset>(guid))));

            Assert.Equal("ABC", "{0:case}".LFormatSmart((object)"abc"));
            // The Linkable carries no link here, and the result is plain "ABC": the nameless
            // wrapper passes its item on to the upper formatter.
            Assert.Equal("ABC", "{0:case}".LFormatSmart((object)new Linkable { Item = "abc" }));
            Assert.Throws<FormattingException>(() => "{0:case}".LFormatSmart((object)""));
        }

        // ---- the project's sources ----

        private static void AddSources(params ISource[] sources) => Smart.SourceExtensions.InsertRange(0, sources);

        /// <summary>
        /// Builds an unsaved description whose SmartKey is the given selector name. The sources and
        /// reference tables below use these as their keys.
        /// </summary>
        private static LocalizeVariableDescription Key(string smartKey)
        {
            var description = ScriptableObject.CreateInstance<LocalizeVariableDescription>();
            description.SmartKey = smartKey;
            return description;
        }

        /// <summary>
        /// The source answers to the "loc" selector, then takes a table name and an entry key.
        /// _tableOverrides maps the lower-case "ui" onto the real UI table, while "UI" written
        /// directly resolves as well.
        /// </summary>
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
            // On this host "{platform}" matches Application.platform's name, and the console
            // selector reads "False".
            AddSources(new SkipSelector(), Set(new LocalizationPlatformSource(), ("_selector", Key("platform")), ("_console", Key("console"))));
            Assert.Equal(Application.platform.ToString(), "{platform}".LFormatSmart());
            Assert.Equal("False", "{platform.console}".LFormatSmart());
        }

        [Fact]
        public void Sources_ReferenceTableSourceResolvesAReferencedObject()
        {
            // The reference holds a GameObject named Bob. "{item.name}" reads the object's name
            // once the source has resolved the item key.
            var hero = ScriptableObject.CreateInstance<GameObjectReference>();
            hero.SetObject(new GameObject("Bob"));
            var entries = NewEntries(typeof(LocalizationReferenceTableSource), ("item", hero));
            AddSources(Set(new LocalizationReferenceTableSource(), ("_entries", entries)));
            LocalizationSetup.AddString("UI", "en", "hello", "Hello {item.name}");
            Assert.Equal("Hello Bob", new LocalizedString("UI", "hello").GetLocalizedString());
        }

        // The source's private SEntry list, filled as the inspector would.
        private static object NewEntries(Type owner, params (string key, Reference reference)[] items)
        {
            // SEntry is a private nested type of the given source. Reflection builds a List of it
            // and sets its public Key and Reference fields, the same data the inspector would
            // store.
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

        /// <summary>
        /// The two inner sources both define hero. The first one wins, so hero is Bob, while friend
        /// exists only in the second source and resolves to Ann.
        /// </summary>
        [Fact]
        public void Sources_SourceAssetLoadedThroughItsReferenceTriesItsSourcesInOrder()
        {
            var first = ScriptableObject.CreateInstance<Reference<string>>();
            first.SetObject("Bob");
            var second = ScriptableObject.CreateInstance<Reference<string>>();
            second.SetObject("Ann");
            var asset = Set(ScriptableObject.CreateInstance<LocalizationSourceAsset>(), ("_sources", new List<ISource>
            {
                Set(new LocalizationReferenceTableSource(), ("_entries", NewEntries(typeof(LocalizationReferenceTableSource), ("hero", first)))),
                Set(new LocalizationReferenceTableSource(), ("_entries", NewEntries(typeof(LocalizationReferenceTableSource), ("hero", second), ("friend", second)))),
            }));
            // As with the formatter asset, the source asset is reached only through its
            // Addressables GUID, so the reference source has to load it before any lookup.
            string guid = StandIn.AddressablesCatalog.NewGuid();
            StandIn.AddressablesCatalog.Add(guid, asset);
            AddSources(Set(new LocalizationSourceAssetReference(), ("_assetRef", new UnityEngine.AddressableAssets.AssetReferenceT<LocalizationSourceAsset>(guid))));
            Assert.Equal("Hi Bob and Ann", "Hi {hero} and {friend}".LFormatSmart());
        }

        /// <summary>
        /// hero resolves to the GameObject Bob, which has no weapon member. The FallbackSource
        /// placed first then lets the later reference table resolve "weapon" to Sword and wraps the
        /// result with its kw format. The asserted link target is ".weapon".
        /// </summary>
        [Fact]
        public void Sources_FallbackSourceWrapsWhatALaterSourceResolves()
        {
            var weapon = ScriptableObject.CreateInstance<Reference<string>>();
            weapon.SetObject("Sword");
            var hero = ScriptableObject.CreateInstance<GameObjectReference>();
            hero.SetObject(new GameObject("Bob"));
            AddSources(Set(new FallbackSource(), ("_format", new SFormat(true, "kw"))),
                Set(new LocalizationReferenceTableSource(), ("_entries", NewEntries(typeof(LocalizationReferenceTableSource), ("hero", hero), ("weapon", weapon)))));
            AddFormatters(new TMPLinkableFormatter(), new TMPStyleFormatter(), new WrapperLocalizable());
            Assert.Equal("<style=kw><nobr><link=.weapon>Sword</link></nobr></style>", "{hero.weapon}".LFormatSmart());
        }

        // A keyword text source over name and description tables of keyword assets.
        private KeywordsTextSource KeywordTextSource(List<string> prefixes, List<string> suffixes, params string[] ids)
        {
            // Each id gets a keyword whose display name is its upper-case form, a KeywordAsset
            // pointing at the shared table, and name and description entries in the Keywords
            // table. Name handlers form the default text table, and description handlers are
            // reached through the "desc" selector.
            var keywords = new List<ContextualizableKeyword>();
            var names = new Rentetor.Tools.Generic.SerializedDictionary<KeywordAsset, LocalizedStringHandler>();
            var descriptions = new Rentetor.Tools.Generic.SerializedDictionary<KeywordAsset, LocalizedStringHandler>();
            var table = Set(ScriptableObject.CreateInstance<KeywordsTable>(), ("_keywords", keywords));
            foreach (var id in ids)
            {
                keywords.Add(new ContextualizableKeyword(id, id.ToUpperInvariant(), null));
                var asset = Set(ScriptableObject.CreateInstance<KeywordAsset>(), ("_table", table), ("_uniqueId", id));
                LocalizationSetup.AddString("Keywords", "en", id + "/name", "Name of " + id);
                LocalizationSetup.AddString("Keywords", "en", id + "/desc", "Text of " + id);
                names[asset] = new LocalizedStringHandler("Keywords", id + "/name");
                descriptions[asset] = new LocalizedStringHandler("Keywords", id + "/desc");
            }
            var nameTable = Set(ScriptableObject.CreateInstance<KeywordsTextTable>(), ("_entries", names));
            var descTable = Set(ScriptableObject.CreateInstance<KeywordsTextTable>(), ("_entries", descriptions));
            // _idFormat is off, and the prefixes and suffixes come from the caller; they decide
            // which selectors the provider takes up as part of an id.
            var selectors = Set(new SelectorProvider<KeywordAsset>(), ("_idFormat", false),
                ("_selectorPrefix", prefixes), ("_selectorSuffix", suffixes), ("_removes", new List<string>()));
            // The default format styles and links the keyword with "kw". The "desc" override uses
            // SFormat(false, null), and the tests expect plain description text with no tags.
            return Set(new KeywordsTextSource(), ("_selectors", selectors), ("_default", nameTable),
                ("_tables", new Rentetor.Tools.Generic.SerializedDictionary<string, KeywordsTextTable> { ["desc"] = descTable }),
                ("_format", new SFormat(true, "kw")), ("_overrideFormat", new Rentetor.Tools.Generic.SerializedDictionary<string, SFormat> { ["desc"] = new SFormat(false, null) }));
        }

        /// <summary>
        /// "{Fire}" differs in case from the id fire and still resolves; the link carries the id,
        /// and the text is the name entry. The desc table gives plain text for "{ice.desc}".
        /// </summary>
        [Fact]
        public void Sources_TextTableSourceGivesTheKeywordTextStyledAndLinked()
        {
            AddSources(new SkipSelector(), KeywordTextSource(new List<string>(), new List<string>(), "fire", "ice"));
            AddFormatters(new LocalizableFormatter(), new TMPLinkableFormatter(), new TMPStyleFormatter(), new WrapperLocalizable());
            Assert.Equal("<style=kw><nobr><link=fire>Name of fire</link></nobr></style>", "{Fire}".LFormatSmart());
            Assert.Equal("Text of ice", "{ice.desc}".LFormatSmart());
        }

        /// <summary>
        /// With prefix kw and suffixes effect and card, "fire.card" is read as one id whether or
        /// not kw comes first. A trailing desc still chooses the description table.
        /// </summary>
        [Fact]
        public void Sources_SelectorProviderConsumesPrefixAndSuffixSelectors()
        {
            AddSources(new SkipSelector(), KeywordTextSource(new List<string> { "kw" }, new List<string> { "effect", "card" }, "fire.card"));
            AddFormatters(new LocalizableFormatter(), new TMPLinkableFormatter(), new TMPStyleFormatter(), new WrapperLocalizable());
            Assert.Equal("<style=kw><nobr><link=fire.card>Name of fire.card</link></nobr></style>", "{fire.card}".LFormatSmart());
            Assert.Equal("<style=kw><nobr><link=fire.card>Name of fire.card</link></nobr></style>", "{kw.fire.card}".LFormatSmart());
            Assert.Equal("Text of fire.card", "{kw.fire.desc}".LFormatSmart());
            // Only prefixes left: the last one is looked up as the source and fails as an unknown
            // selector, not as an index past the selectors.
            Assert.Null(Assert.Throws<FormattingException>(() => "{kw}".LFormatSmart()).InnerException);
        }

        /// <summary>
        /// The ids are fire and firecard, with card as a suffix. "{fire}" must resolve to the exact
        /// id fire, even though firecard with its suffix trimmed would also read as fire.
        /// </summary>
        [Fact]
        public void Sources_AnIdTrimmedOfItsSuffixDoesNotHideTheExactId()
        {
            AddSources(new SkipSelector(), KeywordTextSource(new List<string>(), new List<string> { "card" }, "fire", "firecard"));
            AddFormatters(new LocalizableFormatter(), new TMPLinkableFormatter(), new TMPStyleFormatter(), new WrapperLocalizable());
            Assert.Equal("<style=kw><nobr><link=fire>Name of fire</link></nobr></style>", "{fire}".LFormatSmart());
        }

        // ---- input bindings in text ----

        [Fact]
        public void Inputs_ActionBindingIsShownAndFollowsARebind()
        {
            // The binding path resolves against a real device, so a keyboard is added before the
            // action is created and enabled.
            UnityEngine.InputSystem.InputSystem.AddDevice<UnityEngine.InputSystem.Keyboard>();
            var inputs = ScriptableObject.CreateInstance<UnityEngine.InputSystem.InputActionAsset>();
            var jump = UnityEngine.InputSystem.InputActionSetupExtensions.AddAction(
                UnityEngine.InputSystem.InputActionSetupExtensions.AddActionMap(inputs, "Player"), "Jump", binding: "<Keyboard>/space");
            inputs.Enable();
            // The input source answers to "inputs". It accepts either map.action or the action
            // name alone, and exposes device, interaction, valid and enabled selectors under the
            // action.
            AddSources(new SkipSelector(), Set(new LocalizationInputActionSource(), ("_inputs", inputs), ("_selector", Key("inputs")),
                ("_device", Key("device")), ("_interaction", Key("interactions")), ("_validSelector", Key("valid")), ("_enabledSelector", Key("enabled"))));
            // With SplitChar '/', a format such as "Press {}/Unbound" has a bound branch and an
            // unbound branch, as the last two assertions show.
            AddFormatters(new LocalizationInputActionFormatter { SplitChar = '/' });
            LocalizationSetup.AddString("UI", "en", "jump", "Jump: {inputs.Player.Jump}");
            LocalizationSetup.AddString("UI", "en", "jumpByName", "Jump: {inputs.Jump}");

            var go = new GameObject("Label");
            var tmp = go.AddComponent<TextMeshProUGUI>();
            Add<LocalizeTMP>(go, ("_tmp", tmp), ("_stringHandler", new LocalizedStringHandler("UI", "jump")));
            var byNameGo = new GameObject("LabelByName");
            var byName = byNameGo.AddComponent<TextMeshProUGUI>();
            Add<LocalizeTMP>(byNameGo, ("_tmp", byName), ("_stringHandler", new LocalizedStringHandler("UI", "jumpByName")));
            Frames(1);
            Assert.Equal("Jump: <style=\"input\">Space</style>", tmp.text);
            Assert.Equal("Jump: <style=\"input\">Space</style>", byName.text);

            // After a binding override and one frame, both labels show Enter, so the text follows
            // rebinds whatever path was used to look up the action.
            UnityEngine.InputSystem.InputActionRebindingExtensions.ApplyBindingOverride(jump, 0, "<Keyboard>/enter");
            Frames(1);
            Assert.Equal("Jump: <style=\"input\">Enter</style>", tmp.text);
            Assert.Equal("Jump: <style=\"input\">Enter</style>", byName.text);

            // The valid and enabled selectors print as booleans; both read True while the action
            // is enabled and bound.
            Assert.Equal("True True", "{inputs.Player.Jump.valid} {inputs.Jump.enabled}".LFormatSmart());
            Assert.Equal("Keyboard", "{inputs.Player.Jump.device.name}".LFormatSmart());
            Assert.Equal("Press <style=\"input\">Enter</style>", "{inputs.Player.Jump:Press {}/Unbound}".LFormatSmart());
            // The action is disabled and its binding is overridden with an empty path. The
            // formatter then takes the Unbound branch.
            jump.Disable();
            UnityEngine.InputSystem.InputActionRebindingExtensions.ApplyBindingOverride(jump, 0, "");
            Assert.Equal("Unbound", "{inputs.Player.Jump:Press {}/Unbound}".LFormatSmart());
        }

        // ---- table tags and metadata ----

        [Fact]
        public void Tags_TaggingAnEntryFindsItByTagAndRemovingDropsIt()
        {
            // Adding the TrashTag makes the entry show up among the table's tagged entries and
            // counts it as ignored, both on the entry and on a handler naming it.
            LocalizationSetup.AddString("UI", "en", "old", "Old");
            var table = LocalizationSetup.GetOrCreateSharedTableData("UI");
            var entry = table.GetEntry("old");

            table.AddTag<TrashTag>(entry);
            Assert.Equal(new[] { "old" }, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(table.EntriesWithTag<TrashTag>(), e => e.Key)));
            Assert.True(entry.IsIgnoredByTags());
            Assert.True(new LocalizedStringHandler("UI", "old").IsIgnoredByTags());

            // Removing the tag from its only entry also removes the TrashTag from the table's own
            // metadata, so no empty tag is left behind.
            table.RemoveTag<TrashTag>(entry);
            Assert.Empty(table.EntriesWithTag<TrashTag>());
            Assert.False(table.Metadata.HasMetadata<TrashTag>());
            Assert.False(entry.IsIgnoredByTags());
        }

        /// <summary>
        /// Flags can be set as a whole value or changed through an add or remove operation.
        /// Trash|IsSmart, plus EmptyIsValid, minus Trash, gives IsSmart|EmptyIsValid.
        /// </summary>
        [Fact]
        public void Tags_FlagsAreSetAsAWholeOrThroughAnOperation()
        {
            var handler = new LocalizedStringHandler("UI", "greet");
            handler.SetTagFlags(EEntryTagFlags.Trash | EEntryTagFlags.IsSmart);
            Assert.Equal(EEntryTagFlags.Trash | EEntryTagFlags.IsSmart, handler.GetTagFlags());

            handler.SetTagFlags(new SFlagsOperation<EEntryTagFlags>(EFlagsOperation.Add, EEntryTagFlags.EmptyIsValid));
            handler.SetTagFlags(new SFlagsOperation<EEntryTagFlags>(EFlagsOperation.Remove, EEntryTagFlags.Trash));
            Assert.Equal(EEntryTagFlags.IsSmart | EEntryTagFlags.EmptyIsValid, handler.GetTagFlags());

            handler.SetTagFlags(EEntryTagFlags.None);
            Assert.Equal(EEntryTagFlags.None, handler.GetTagFlags());
        }

        // An id tag as a game declares them (the project has only the abstract base).
        public sealed class CharacterTag : IdTag
        {
        }

        /// <summary>
        /// Id tags are shared per id. Entries a and b both set to "hero" get the same tag with a
        /// count of 2. Moving a to "villain" makes a new tag and drops hero's count to 1.
        /// </summary>
        [Fact]
        public void Tags_IdTagsAreSharedByEntriesOfTheSameId()
        {
            LocalizationSetup.AddString("UI", "en", "a", "A");
            LocalizationSetup.AddString("UI", "en", "b", "B");
            var table = LocalizationSetup.GetOrCreateSharedTableData("UI");
            var a = table.GetEntry("a");
            var b = table.GetEntry("b");

            Assert.True(table.TrySetIdTag(a, "hero", out CharacterTag first));
            Assert.True(table.TrySetIdTag(b, "hero", out CharacterTag second));
            Assert.Same(first, second);
            Assert.Equal(2, first.Count);

            Assert.True(table.TrySetIdTag(a, "villain", out CharacterTag third));
            Assert.NotSame(first, third);
            Assert.Equal(1, first.Count);
            Assert.True(a.TryGetIdTag(out string id, out CharacterTag _));
            Assert.Equal("villain", id);

            // A whitespace id is refused. The test also expects b to have no id tag afterwards, so
            // the failed call still removed its earlier "hero" tag.
            Assert.False(table.TrySetIdTag(b, " ", out CharacterTag _));
            Assert.False(b.TryGetIdTag(out string _, out CharacterTag _));
        }

        /// <summary>
        /// One Comment instance shared by two entries is stored once in the table's metadata. It
        /// stays there until the last entry using it lets go.
        /// </summary>
        [Fact]
        public void Tags_SharedMetadataIsCountedAndDroppedWithItsLastEntry()
        {
            LocalizationSetup.AddString("UI", "en", "a", "A");
            var table = LocalizationSetup.GetOrCreateSharedTableData("UI");
            var comment = new UnityEngine.Localization.Metadata.Comment { CommentText = "shared" };
            table.AddSharedMetadata(table.GetEntry("a"), comment);
            table.AddSharedMetadata(table.GetEntry("greet"), comment);
            Assert.Single(table.Metadata.MetadataEntries);

            table.RemoveSharedMetadata(table.GetEntry("greet"), comment);
            Assert.Single(table.Metadata.MetadataEntries);
            Assert.False(table.GetEntry("greet").Metadata.Contains(comment));

            table.RemoveSharedMetadata(table.GetEntry("a"), comment);
            Assert.Empty(table.Metadata.MetadataEntries);
        }

        // ---- empty-is-valid string database ----

        [Fact]
        public void EmptyValid_TaggedEmptyEntryGivesEmptyTextInsteadOfTheMissingMessage()
        {
            // The database is replaced for this test only, since the constructor builds new
            // settings for each test.
            var database = new LLocalizedStringDatabase();
            LocalizationSettings.StringDatabase = database;
            LocalizationSetup.AddString("UI", "en", "note", "");
            LocalizationSetup.AddString("UI", "en", "other", "");
            // Only "note" is tagged EmptyValidTag. Its empty value comes back as "", while the
            // untagged empty "other" still gives the missing-translation message.
            LocalizationSetup.GetOrCreateSharedTableData("UI").AddTag<EmptyValidTag>(Shared("note"));

            Assert.Equal("", new LocalizedString("UI", "note").GetLocalizedString());
            Assert.Contains("No translation found", new LocalizedString("UI", "other").GetLocalizedString());
            Assert.Equal("Hello", new LocalizedString("UI", "greet").GetLocalizedString());
        }

        // ---- per-locale TMP fallback fonts ----

        [Fact]
        public void Fonts_SwitchingLocaleSetsTheRootFallbacksToThatLocaleFonts()
        {
            // root is the font on the text. The FallbackFonts asset chosen for each locale
            // provides the list that replaces root's fallback table.
            var root = ScriptableObject.CreateInstance<TMP_FontAsset>();
            var latin = ScriptableObject.CreateInstance<TMP_FontAsset>();
            var french = ScriptableObject.CreateInstance<TMP_FontAsset>();
            LocalizationSetup.AddAsset("Fonts", "en", "fallbacks", Set(ScriptableObject.CreateInstance<FallbackFonts>(), ("_fallbacks", new List<TMP_FontAsset> { latin })));
            LocalizationSetup.AddAsset("Fonts", "fr", "fallbacks", Set(ScriptableObject.CreateInstance<FallbackFonts>(), ("_fallbacks", new List<TMP_FontAsset> { french })));
            var text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
            text.font = root;

            var fallback = new LocalizedAsset<FallbackFonts>();
            fallback.SetReference("Fonts", "fallbacks");
            Add<LocalizedFallbackFonts>(new GameObject("Fonts"), ("_root", root), ("_fallback", fallback));
            Frames(1);
            Assert.Equal(new[] { latin }, root.fallbackFontAssetTable);

            // The locale switch is expected to swap the fallback table at once, with no frame in
            // between.
            LocalizationSettings.SelectedLocale = Locale("fr");
            Assert.Equal(new[] { french }, root.fallbackFontAssetTable);
        }

        // ---- locale debug window ----

        [Fact]
        public void AdminWindow_ListsTheLocalesAndAClickSelectsOne()
        {
            // Once active, the window shows one button per locale in the settings' order. The
            // button of the selected locale is disabled, so it cannot be selected again.
            var window = Add<LocalizationAdminInterface>(new GameObject("Admin"), ("_settings", _settings));
            window.Active = true;
            Frames(1);
            string en = Locale("en").name, fr = Locale("fr").name;
            Assert.Equal(new List<string> { en, fr }, StandIn.GuiDriver.Texts(StandIn.GuiControlKind.Button));
            Assert.False(StandIn.GuiDriver.Find(StandIn.GuiControlKind.Button, en).Enabled);
            Assert.True(StandIn.GuiDriver.Find(StandIn.GuiControlKind.Button, fr).Enabled);

            // Clicking the French button selects fr, disables that button in turn and updates the
            // label naming the current locale.
            StandIn.GuiDriver.Click(fr);
            Frames(1);
            Assert.Same(Locale("fr"), LocalizationSettings.SelectedLocale);
            Assert.False(StandIn.GuiDriver.Find(StandIn.GuiControlKind.Button, fr).Enabled);
            Assert.Contains($"Current selected locale \"{fr}\"", StandIn.GuiDriver.Texts(StandIn.GuiControlKind.Label));
        }

        // ---- smart-format helpers and state swap ----

        [Fact]
        public void Helpers_NamedArgumentsAndTheSelectedLocaleFallback()
        {
            // Name/value pairs are passed as flat alternating arguments; the generic form allows
            // values of mixed types, such as a string and an int.
            Assert.Equal("Hello Bob", "Hello {name}".LFormatSmart("name", "Bob"));
            Assert.Equal("Bob is 3", "{name} is {age}".LFormatSmart<object>("name", "Bob", "age", 3));

            Assert.Same(Locale("en"), LocalizationUtilities.SafeGetSelectedLocale());
            LocalizationSettings.SelectedLocale = Locale("fr");
            Assert.Same(Locale("fr"), LocalizationUtilities.SafeGetSelectedLocale());
        }

        /// <summary>
        /// A range is written in brackets, except that a minimum of 1 is written as the maximum
        /// alone: (2, 5) gives "[2, 5]" and (1, 5) gives "5".
        /// </summary>
        [Fact]
        public void Helpers_RangeFormattorWritesARangeOrItsMaximum()
        {
            var formattor = ScriptableObject.CreateInstance<Rentetor.Tools.Formattor.RangeFormattor>();
            Assert.Equal("[2, 5]", formattor.Format(new Vector2Int(2, 5)));
            Assert.Equal("5", formattor.Format(new Vector2Int(1, 5)));
        }

        /// <summary>
        /// The swap writes its on text when the state activates. On deactivation it writes the off
        /// text only when _applyOff is set, so the first Desactivate leaves "On!".
        /// </summary>
        [Fact]
        public void StateSwap_StateOnAppliesTheOnTextAndOffOnlyWhenAsked()
        {
            LocalizationSetup.AddString("UI", "en", "on", "On!");
            LocalizationSetup.AddString("UI", "en", "off", "Off");
            var go = new GameObject("Label");
            var tmp = go.AddComponent<TextMeshProUGUI>();
            var target = Add<LocalizeTMP>(go, ("_tmp", tmp), ("_stringHandler", new LocalizedStringHandler("UI", "greet")));
            var swap = Add<StateLocalizedStringSwap>(go, ("_target", target),
                ("_textOn", new LocalizedStringHandler("UI", "on")), ("_textOff", new LocalizedStringHandler("UI", "off")));
            var state = Add<Rentetor.Tools.GUI.State>(go, ("_components", new List<Rentetor.Tools.GUI.StateComponent> { swap }));
            Frames(1);

            // Init alone leaves the original greet text in place; only Activate applies the on
            // text.
            state.Init();
            Assert.Equal("Hello", tmp.text);
            state.Activate();
            Assert.Equal("On!", tmp.text);
            state.Desactivate();
            Assert.Equal("On!", tmp.text);

            Set(swap, ("_applyOff", true));
            state.Desactivate();
            Assert.Equal("Off", tmp.text);
        }

        // ---- progress reporting ----

        [Fact]
        public void Progress_WeightedSubTasksMoveTheMainTask()
        {
            // Each sub-task owns a weight of the main bar. First has weight 0.25, and at half
            // progress it moves main to 0.25 × 0.5 = 0.125. Disposing it completes its share, so
            // main reads 0.25.
            var main = CancelableProgressBarReporter.Pool("Load", "start");
            using (SubTaskReporterExtensions.PoolSubTask(main, 0.25f, out var first))
            {
                first.Start("maps", "");
                first.ReportProgress("half", 0.5f);
                Assert.Equal(0.125f, main.CurrentProgress, 3);
            }
            Assert.Equal(0.25f, main.CurrentProgress, 3);

            // Second has weight 0.75 and reports 0.4, so main reads 0.25 + 0.75 × 0.4 = 0.55.
            // Failing it stops the main task and logs "Load failed".
            SubTaskReporterExtensions.PoolSubTask(main, 0.75f, out var second);
            second.Start("sounds", "");
            second.ReportProgress("x", 0.4f);
            Assert.Equal(0.55f, main.CurrentProgress, 3);
            second.Fail("missing");
            Assert.False(main.Started);
            Assert.Contains(_errors, e => e.Contains("Load failed"));
        }

        /// <summary>
        /// Disposing the main reporter fills it to 1, marks it stopped and logs two lines: a
        /// completion line and a "took" timing line.
        /// </summary>
        [Fact]
        public void Progress_DisposingTheMainReporterCompletesItAndLogsItsSummary()
        {
            var logs = new List<string>();
            Application.LogCallback onLog = (message, stack, type) => logs.Add(message);
            Application.logMessageReceived += onLog;
            var main = CancelableProgressBarReporter.Pool("Save", "start");
            Assert.True(main.Started);
            main.Dispose();
            // The handler is detached before the assertions, so later logging cannot add to the
            // list being checked.
            Application.logMessageReceived -= onLog;

            Assert.Equal(1f, main.CurrentProgress);
            Assert.False(main.Started);
            Assert.Contains("Save completed: Dispose call Completed", logs);
            Assert.Contains(logs, l => l.StartsWith("Save took "));
        }

        // ---- keyword glossary, link tooltips and keyword views ----

        private static KeywordsTable Keywords(params ContextualizableKeyword[] keywords) =>
            Set(ScriptableObject.CreateInstance<KeywordsTable>(),
                ("_keywords", new List<ContextualizableKeyword>(keywords)));

        /// <summary>
        /// The formatter wraps keywords found in its table using the "kw" style, as ExpandKeywords
        /// and the link resolver show.
        /// </summary>
        private static Formatter NewFormatter(KeywordsTable table) =>
            Set(ScriptableObject.CreateInstance<Formatter>(), ("_keywords", table), ("_keywordFormat", new SFormat(true, "kw")));

        /// <summary>
        /// Burn's description names [Fire], so expanding it depends on Fire being in the same
        /// table.
        /// </summary>
        private static readonly ContextualizableKeyword Burn =
            new ContextualizableKeyword("Burn", "Burn", "Deals [Fire] damage each turn.");

        private static readonly ContextualizableKeyword Fire =
            new ContextualizableKeyword("Fire", "Fire", "Hot.");

        /// <summary>
        /// Only bracketed ids found in the table are wrapped, with quoted style and link values,
        /// and unknown ones such as [Foo] are left as written. Get matches ids case-sensitively, so
        /// "burn" finds nothing.
        /// </summary>
        [Fact]
        public void Keywords_ExpandKeywordsWrapsKnownKeywordsAndLeavesOthers()
        {
            var formatter = NewFormatter(Keywords(Burn, Fire));
            Assert.Equal("Deal <style=\"kw\"><nobr><link=\"Burn\">Burn</link></nobr></style> and [Foo]",
                formatter.ExpandKeywords("Deal [Burn] and [Foo]"));
            Assert.Same(Burn, Keywords(Burn).Get("Burn"));
            Assert.Null(Keywords(Burn).Get("burn"));
        }

        /// <summary>
        /// Resolving "Burn" expands the keywords inside its description. Its items are a title
        /// styled with "title", then a separator. An unknown id makes TryGetValue return false.
        /// </summary>
        [Fact]
        public void Keywords_LinkResolverBuildsTheTooltipDescription()
        {
            var table = Keywords(Burn, Fire);
            var resolver = Set(ScriptableObject.CreateInstance<KeywordLinkResolver>(),
                ("_table", table), ("_formatter", NewFormatter(table)), ("_titleFormat", new SFormat(false, "title")));

            Assert.True(resolver.TryGetValue("Burn", out Description description));
            Assert.Equal("Deals <style=\"kw\"><nobr><link=\"Fire\">Fire</link></nobr></style> damage each turn.", description.description);
            Assert.Equal(new[] { EItemType.Text, EItemType.Separator }, description.items.ConvertAll(i => i.type));
            Assert.Equal("<style=\"title\">Burn</style>", description.items[0].content);
            Assert.False(resolver.TryGetValue("Foo", out _));
        }

        /// <summary>
        /// With nothing selected, KeywordUI shows its default asset (the first one built, Fire).
        /// Setting the reference to the ice keyword switches the view to ice's text without a
        /// frame.
        /// </summary>
        [Fact]
        public void Keywords_KeywordUIShowsTheSelectedKeywordTextOrItsDefault()
        {
            var ice = new ContextualizableKeyword("ice", "Ice", null);
            var table = Keywords(Fire, ice);
            var names = new Rentetor.Tools.Generic.SerializedDictionary<KeywordAsset, LocalizedStringHandler>();
            KeywordAsset fireAsset = null;
            foreach (var id in new[] { "Fire", "ice" })
            {
                var asset = Set(ScriptableObject.CreateInstance<KeywordAsset>(), ("_table", table), ("_uniqueId", id));
                // ??= keeps only the first asset, so fireAsset is the Fire asset and is not
                // overwritten by ice.
                fireAsset ??= asset;
                LocalizationSetup.AddString("Keywords", "en", id, id + " text");
                names[asset] = new LocalizedStringHandler("Keywords", id);
            }
            var textTable = Set(ScriptableObject.CreateInstance<KeywordsTextTable>(), ("_entries", names));
            var selected = ScriptableObject.CreateInstance<KeywordReference>();

            var go = new GameObject("Keyword");
            var tmp = go.AddComponent<TextMeshProUGUI>();
            var target = Add<LocalizeTMP>(go, ("_tmp", tmp));
            var view = Add<KeywordTextView>(go, ("_table", textTable), ("_target", target));
            Add<KeywordUI>(go, ("_selectedInstance", selected), ("_default", fireAsset),
                ("_views", new[] { (KeywordUiElement)view }));
            Frames(1);
            Assert.Equal("Fire text", tmp.text);

            selected.SetObject(ice);
            Assert.Equal("ice text", tmp.text);
        }

        /// <summary>
        /// The keyword argument is written as its display name, "Burn", by the
        /// LocalizableFormatter.
        /// </summary>
        [Fact]
        public void Keywords_AKeywordArgumentWritesItsDisplayNameThroughTheLocalizableFormatter()
        {
            AddFormatters(new LocalizableFormatter());
            LocalizationSetup.AddString("UI", "en", "status", "{0} applied");
            Assert.Equal("Burn applied", new LocalizedString("UI", "status").GetLocalizedString(Burn));
        }
    }
}
