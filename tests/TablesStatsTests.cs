/*
 * Unit tests under xUnit, built on HostTest, pin down how the statistics tables, statistic views,
 * keyed lookup tables, collections and providers, tilemap helpers, Addressables handles, check
 * chains, serialized matrix and range formatter behave. The small classes at the top close the
 * abstract generic types over concrete arguments so the tests can create them. Each test builds
 * its assets and components in code and plants private fields through the named tuples given to
 * Asset and Make, or through Get and Set. It then calls the code directly, or steps frames with
 * Frames, and asserts on the outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools;
using Rentetor.Tools.AddressableAssets;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.Localization;
using Rentetor.Tools.Monads;
using Rentetor.Tools.Pool;
using Rentetor.Tools.ResourceHandling;
using Rentetor.Tools.Serialization;
using Rentetor.Tools.Stats;
using Rentetor.Tools.Tables;
using Rentetor.Tools.Tilemaps;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Tilemaps;
using UnityEngine.U2D;
using Values;
using Xunit;
using GenericTables = Rentetor.Tools.Tables.Generic;

namespace Rentetor.Tests
{
    // The concrete types a game writes around the generic tables of src (none exists in src).
    public class TestStatsTable : SaveableIntStatTableAsset<Statistic> { }
    /// <summary>
    /// Closes IdValueTable over Statistic keys and int values; the id test below looks its entries
    /// up by the statistic's id string rather than by the asset.
    /// </summary>
    public class TestStatisticIdTable : GenericTables.IdValueTable<Statistic, int> { }
    /// <summary>
    /// Maps string keys to lists of sprites, so a key with no entry can be filled from a default
    /// list.
    /// </summary>
    public class TestSpriteListTable : GenericTables.AssetListTable<string, Sprite> { }
    public class TestSpriteCollection : ListCollectionAsset<Sprite> { }
    public class TestRuntimeTable : RuntimeTable<string, int> { }

    /// <summary>
    /// Fill adds every item in Items in order, duplicates included, so the pooling test can see
    /// which target collections drop repeats.
    /// </summary>
    public class TestSpriteProvider : AProviderAsset<Sprite>
    {
        public List<Sprite> Items = new List<Sprite>();
        public override void Fill<TCollection>(TCollection collection) { foreach (var item in Items) collection.Add(item); }
    }

    // A tile that plays its frames, as an animated tile of a game would.
    public class TestAnimatedTile : TileBase
    {
        public Sprite[] Frames;
        /// <summary>
        /// Hands the tilemap all frames at speed 1; returning false when Frames is null tells the
        /// tilemap this tile has no animation.
        /// </summary>
        public override bool GetTileAnimationData(Vector3Int position, ITilemap tilemap, ref TileAnimationData data)
        {
            data.animatedSprites = Frames;
            data.animationSpeed = 1f;
            return Frames != null;
        }
    }

    public class TestPrefabPart : MonoBehaviour { }

    /// <summary>
    /// GetIds returns the list built from the constructor's params, so a test can give the ids
    /// inline.
    /// </summary>
    public class TestDropdownList : DropdownStringListValue
    {
        public TestDropdownList(params string[] data) => _data = new List<string>(data);
        protected override List<string> GetIds() => _data;
    }

    /// <summary>
    /// Jobs of the statistics, tables, tilemaps, asset handles and small tools, run from
    /// the stand-in host on assets and components built in code.
    /// </summary>
    public class TablesStatsTests : HostTest
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test starts with its own
        /// GameObject holding a CoroutineRunner, present for the coroutines started through
        /// CoroutineHelper.
        /// </summary>
        public TablesStatsTests()
        {
            new GameObject("Runner").AddComponent<CoroutineRunner>();
        }

        /// <summary>
        /// Casts whatever the untyped Get returns for the named field; asking for the wrong type
        /// throws InvalidCastException.
        /// </summary>
        private static T Get<T>(object target, string field) => (T)Get(target, field);

        // ---- Statistics storage ----

        [Fact]
        public void StatsAddUpAndFollowTheChainAndSurviveASaveAndLoad()
        {
            // total has no chain, while run is given total as its _chainTable, so each change made
            // to run is repeated on total.
            var total = Asset<TestStatsTable>("Total");
            var run = Asset<TestStatsTable>("Run", ("_chainTable", total));
            var p = Asset<Statistic>("p");
            var kills = Asset<Statistic>("kills");

            // Adding 3 and then 2 gives 5 in run and, through the chain, 5 in total.
            run.AddStat(p, kills, 3);
            run.AddStat(p, kills, 2);
            Assert.True(run.TryGetStat(p, kills, out int value));
            Assert.Equal(5, value);
            Assert.True(total.TryGetStat(p, kills, out value));
            Assert.Equal(5, value);

            // Setting run from 5 to 7 sends the difference of 2 down the chain, taking total from
            // 5 to 7 as well.
            run.SetStat(p, kills, 7);
            total.TryGetStat(p, kills, out value);
            Assert.Equal(7, value);

            // Serialize gives a JSON string that a different table reads back with Deserialize,
            // restoring the value 7.
            string json = run.Serialize();
            var loaded = Asset<TestStatsTable>("Loaded");
            loaded.Deserialize(json);
            Assert.True(loaded.TryGetStat(p, kills, out value));
            Assert.Equal(7, value);

            // Adding -7 brings the stat to 0, and a zero stat counts as absent: TryGetStat returns
            // false and still writes 0 to its out value.
            run.AddStat(p, kills, -7);
            Assert.False(run.TryGetStat(p, kills, out value));
            Assert.Equal(0, value);
        }

        // ---- Statistic UI ----

        [Fact]
        public void IntViewShowsTheSelectedStatisticsPositionPlusTheOffset()
        {
            var a = Asset<Statistic>("a");
            var b = Asset<Statistic>("b");
            var c = Asset<Statistic>("c");
            // The reference holds the selected statistic; the UI built below listens to it and
            // passes each new selection to its views, so SetObject alone updates the view.
            var selected = Asset<StatisticReference>("Selected");
            var shown = Asset<IntValue>("Shown");
            var target = Make<IntTargetValue>(("_target", shown));
            // b sits at index 1 of the view's list and the offset is 1, so selecting b shows 1 + 1
            // = 2.
            var view = Make<StatisticIntView>(("_table", new List<Statistic> { a, b, c }), ("_indexOffset", 1), ("_target", target));
            Make<StatisticUI>(("_selectedInstance", selected), ("_views", new StatisticUiElement[] { view }));

            selected.SetObject(b);
            Assert.Equal(2, shown.GetValue);

            // A statistic that is not in the view's list shows 0.
            selected.SetObject(Asset<Statistic>("other"));
            Assert.Equal(0, shown.GetValue);
        }

        // ---- Keyed lookup tables with fallback ----

        [Fact]
        public void IdSpriteTableFallsBackToItsDefault()
        {
            var s1 = NewSprite("S1");
            var d = NewSprite("D");
            var table = Asset<IdSpriteTable>();
            // Entries are written straight into the private dictionary.
            Get<IDictionary<string, Sprite>>(table, "_entries").Add("a", s1);

            // With no default set, a missing key fails.
            Assert.False(table.TryGetValue("z", out Sprite found));
            Set(table, "_default", d);
            Assert.True(table.TryGetValue("a", out found));
            Assert.Same(s1, found);
            // Once _default is set, a missing key succeeds and returns the default, while
            // TryGetValueNoFallback still fails and writes null.
            Assert.True(table.TryGetValue("z", out found));
            Assert.Same(d, found);
            Assert.False(table.TryGetValueNoFallback("z", out found));
            Assert.Null(found);
        }

        // ---- Localized text tables ----

        [Fact]
        public void TextTableLookupAddsTheKeyToTheTextArgumentsOnce()
        {
            var table = Asset<IdTextTable>();
            // The handler points at the Items table and its sword.name entry.
            var text = new LocalizedStringHandler("Items", "sword.name");
            Get<IDictionary<string, LocalizedStringHandler>>(table, "_entries").Add("sword", text);

            // The same key is looked up twice; the stored handler's arguments must end up holding
            // the key once, not once per lookup.
            Assert.True(table.TryGetValue("sword", out LocalizedStringHandler found));
            Assert.True(table.TryGetValue("sword", out found));

            // The table returns the very handler it stores, so the argument it sets stays on that
            // stored instance.
            Assert.Same(text, found);
            Assert.Equal(new object[] { "sword" }, found.LocalizedString.Arguments);
        }

        // ---- Collections, providers and runtime tables ----

        [Fact]
        public void CollectionFillSkipsNullsAndDuplicatesAndRuntimeTableNotifiesRealChanges()
        {
            var a = NewSprite("a");
            var b = NewSprite("b");
            // Null and repeated entries in _entries: Fill keeps a and b in their first-seen order
            // and drops the null and the second a.
            var collection = Asset<TestSpriteCollection>(null, ("_entries", new List<Sprite> { a, null, a, b }));
            var filled = new List<Sprite>();
            collection.Fill(filled);
            Assert.Equal(new[] { a, b }, filled);

            var table = Asset<TestRuntimeTable>();
            int calls = 0;
            // No call happens on Register; the first call comes from the Add.
            table.Register(table, () => calls++, true);
            table.Add("k", 1);
            Assert.Equal(1, calls);
            Assert.True(table.HasValue);
            // Removing a key that is not there returns false without a callback; Reset empties the
            // table and calls back once more, bringing calls to 2.
            Assert.False(table.Remove("missing"));
            Assert.Equal(1, calls);
            table.Reset();
            Assert.Equal(2, calls);
            Assert.False(table.HasValue);
        }

        // ---- Tilemaps ----

        [Fact]
        public void TilemapHelpersWalkPlaceFlipAndPlayOnce()
        {
            var tilemap = new GameObject("Map").AddComponent<Tilemap>();
            tilemap.animationFrameRate = 10f;
            var tile = ScriptableObject.CreateInstance<TestAnimatedTile>();
            tile.Frames = new[] { NewSprite("f0"), NewSprite("f1"), NewSprite("f2") };
            var cells = new[] { new Vector3Int(1, 0, 0), new Vector3Int(0, 1, 0), new Vector3Int(0, 0, 0) };
            foreach (var cell in cells)
                tilemap.SetTile(cell, tile);

            // The tiles were set in the order (1,0), (0,1), (0,0) but come back in another order,
            // so EnumeratePositions walks the map rather than reporting insertion order.
            Assert.Equal(new[] { new Vector3Int(0, 0, 0), new Vector3Int(0, 1, 0), new Vector3Int(1, 0, 0) }, tilemap.EnumeratePositions());
            // Elevation 2 at (1, 1, 0) raises y by 0.5 to 1.5 and leaves x and z as they are.
            Assert.Equal(new Vector3(1f, 1.5f, 0f), tilemap.GetElevatedPosition(new Vector3(1, 1, 0), 2));

            var plain = ScriptableObject.CreateInstance<Tile>();
            // FlipX leaves a transform that maps (1, 2, 3) to (-1, 2, -3), negating x and z as a
            // half turn about the y axis does; == is used because Unity's Vector3 equality allows
            // a small tolerance.
            plain.FlipX();
            Assert.True(new Vector3(-1f, 2f, -3f) == plain.transform.MultiplyPoint3x4(new Vector3(1f, 2f, 3f)));

            // PlayOnce runs the maps' animation through; ten frames later each cell is clear and
            // the map's GameObject is switched off.
            new List<Tilemap> { tilemap }.PlayOnce();
            Frames(10);
            foreach (var cell in cells)
                Assert.Equal(Color.clear, tilemap.GetColor(cell));
            Assert.False(tilemap.gameObject.activeSelf);
        }

        // ---- Asset handles and Addressables helpers ----

        [Fact]
        public void PrefabHandleLoadsTheComponentOfTheAddressedPrefabAndReleasesIt()
        {
            var prefab = new GameObject("Enemy");
            var part = prefab.AddComponent<TestPrefabPart>();
            // The catalog key enemy now resolves to the prefab GameObject, and the handle is asked
            // for the TestPrefabPart on it.
            StandIn.AddressablesCatalog.Add("enemy", prefab);
            var handle = new PrefabHandle<TestPrefabPart>();

            handle.SetId("enemy");
            // Load is a coroutine, so the test steps three frames before reading the result.
            CoroutineHelper.StartCoroutine(handle.Load());
            Frames(3);
            Assert.Same(part, handle.LoadedPrefab);
            // A copy of the operation handle is kept so its validity can be checked after Clear;
            // an AsyncOperationHandle copy reports invalid once its operation is released.
            var operation = Get<AsyncOperationHandle<GameObject>>(handle, "_loadOperationHandle");
            Assert.True(operation.IsValid());

            // Clear drops the loaded component and releases the operation.
            handle.Clear();
            Assert.Null(handle.LoadedPrefab);
            Assert.False(operation.IsValid());
        }

        // ---- Check chains ----

        [Fact]
        public void AFailedCheckSkipsTheRestOfTheChain()
        {
            bool step2 = false;
            // Fail in the first Bind stops the chain, so the second delegate does not run and the
            // message stays readable afterwards.
            var monad = new CheckErrorMonad().Bind(m => m.Fail("x")).Bind(m => step2 = true);

            Assert.False(step2);
            Assert.False(monad.CanContinue);
            Assert.Equal("x", monad.ErrorMessage);
        }

        // ---- 2-D array serialization ----

        [Fact]
        public void MatrixIsSavedRowMajorAndResizingKeepsTheOverlap()
        {
            // Each cell holds 10 * x + y, so (1, 1) holds 11 and each value shows its own
            // position.
            var source = new int[3, 2];
            for (int x = 0; x < 3; x++)
                for (int y = 0; y < 2; y++)
                    source[x, y] = 10 * x + y;
            var matrix = new SerializedMatrix<int>(source);

            var loaded = JsonUtility.FromJson<SerializedMatrix<int>>(JsonUtility.ToJson(matrix));
            // Six entries for 3 by 2; (1, 1) sits at index 4, which matches y * width + x = 1 * 3
            // + 1, so entries run along x within each y.
            var entries = Get<List<int>>(matrix, "_entries");
            Assert.Equal(6, entries.Count);
            Assert.Equal(entries[4], loaded[1, 1]);
            Assert.Equal(11, loaded[1, 1]);

            // Resizing to 2 by 4 keeps the cells inside both sizes, like (1, 1) = 11, and new
            // cells such as (1, 3) start at 0.
            loaded.Size = new Vector2Int(2, 4);
            Assert.Equal(new Vector2Int(2, 4), loaded.Size);
            Assert.Equal(11, loaded[1, 1]);
            Assert.Equal(0, loaded[1, 3]);
        }

        // ---- rules the statistics rest on ----

        [Fact]
        public void SetStatOnAFreshTableSendsTheWholeChangeDownTheChainAndTheBaseValueIsStoredAsAbsent()
        {
            var total = Asset<TestStatsTable>("Total");
            var run = Asset<TestStatsTable>("Run", ("_chainTable", total));
            var p = Asset<Statistic>("p");
            var lives = Asset<Statistic>("lives");
            // AddStat with a base of 3 on an empty entry starts from the base, so total holds 3 +
            // 7 = 10.
            total.AddStat(p, lives, 7, 3);

            // A fresh run entry counts as sitting at the base 3, so setting it to 5 sends a change
            // of 2 to total: 10 + 2 = 12.
            run.SetStat(p, lives, 5, 3);
            Assert.True(run.TryGetStat(p, lives, out int value));
            Assert.Equal(5, value);
            total.TryGetStat(p, lives, out value);
            Assert.Equal(12, value);

            // Going from 5 back to 3 sends -2, leaving total at 10; a value equal to the base is
            // stored as absent, so TryGetStat on run now fails.
            run.SetStat(p, lives, 3, 3);
            Assert.False(run.TryGetStat(p, lives, out _));
            total.TryGetStat(p, lives, out value);
            Assert.Equal(10, value);
        }

        [Fact]
        public void NullStatisticsAndEmptySavesStoreNothingWhileEveryChangeIsAnnounced()
        {
            var table = Asset<TestStatsTable>();
            var p = Asset<Statistic>("p");
            var kills = Asset<Statistic>("kills");
            int updates = 0;
            // updates counts each announced change; registering does not count as one.
            table.RegisterUpdateCallback(() => updates++, true);

            // A null statistic still returns base plus amount, 1 + 3 = 4, but stores and announces
            // nothing, and SetStat with null is ignored in the same way.
            Assert.Equal(4, table.AddStat(p, null, 3, 1));
            table.SetStat(p, null, 3);
            Assert.False(table.TryGetStat(p, null, out _));
            Assert.Equal(0, updates);

            table.AddStat(p, kills, 2);
            Assert.Equal(1, updates);
            // An empty string empties the table and is announced, even though it carries no data.
            table.Deserialize("");
            Assert.Equal(2, updates);
            Assert.False(table.TryGetStat(p, kills, out _));
        }

        [Fact]
        public void ClearStatsProcessorFoldsTheTablesIntoTheTargetAndItsChainThenEmptiesThem()
        {
            var p = Asset<Statistic>("p");
            var kills = Asset<Statistic>("kills");
            var deaths = Asset<Statistic>("deaths");
            var runTotal = Asset<TestStatsTable>("RunTotal");
            var run = Asset<TestStatsTable>("Run", ("_chainTable", runTotal));
            var allTimeTotal = Asset<TestStatsTable>("AllTimeTotal");
            var allTime = Asset<TestStatsTable>("AllTime", ("_chainTable", allTimeTotal));
            run.AddStat(p, kills, 2);
            run.AddStat(p, deaths, 1);
            allTime.AddStat(p, kills, 3);
            // The processor takes each table in _stats and moves its stats into _moveTo.
            var processor = Asset<ClearStatsFlowProcessor>(null, ("_stats", new List<AIntStatTableAsset> { run }), ("_moveTo", allTime));

            // GetPostProcess does its work at once and returns false with no routine to run.
            Assert.False(processor.GetPostProcess(out IEnumerator routine));
            Assert.Null(routine);

            // allTime had kills 3 and gains run's 2, making 5, and gains deaths 1; allTimeTotal,
            // which got 3 through the chain earlier, also reaches 5, so the move goes through
            // allTime's chain.
            allTime.TryGetStat(p, kills, out int value);
            Assert.Equal(5, value);
            allTime.TryGetStat(p, deaths, out value);
            Assert.Equal(1, value);
            allTimeTotal.TryGetStat(p, kills, out value);
            Assert.Equal(5, value);
            // run is emptied, yet runTotal keeps the 2 it received earlier, so clearing a table
            // does not subtract from its chain.
            Assert.False(run.TryGetStat(p, kills, out _));
            runTotal.TryGetStat(p, kills, out value);
            Assert.Equal(2, value);
        }

        [Fact]
        public void StatisticViewsShowMembershipSpriteAndNothingForNoStatisticAndTheBridgeMirrorsTheSelection()
        {
            var a = Asset<Statistic>("a");
            var b = Asset<Statistic>("b");
            var icon = NewSprite("icon");
            var fallback = NewSprite("fallback");
            var sprites = Asset<StatisticSpriteTable>(null, ("_default", fallback));
            Get<IDictionary<Statistic, Sprite>>(sprites, "_entries").Add(a, icon);
            var contains = Asset<BoolValue>("Contains");
            var shownSprite = Asset<SpriteValue>("Sprite");
            var shownIndex = Asset<IntValue>("Index");
            // Three views on the target UI: membership in a one-item list, a sprite from a table
            // with a fallback, and the index in {a, b} plus 5.
            var views = new StatisticUiElement[]
            {
                Make<StatisticContainsView>(("_list", new List<Statistic> { a }), ("_contains", Make<BoolTargetValue>(("_target", contains)))),
                Make<StatisticSpriteView>(("_table", sprites), ("_target", Make<SpriteTargetValue>(("_target", shownSprite)))),
                Make<StatisticIntView>(("_table", new List<Statistic> { a, b }), ("_indexOffset", 5), ("_target", Make<IntTargetValue>(("_target", shownIndex)))),
            };
            // source has no views of its own; the bridge copies each selection of source to
            // target, whose views are the ones checked.
            var source = Make<StatisticUI>(("_selectedInstance", Asset<StatisticReference>()), ("_views", new StatisticUiElement[0]));
            var target = Make<StatisticUI>(("_selectedInstance", Asset<StatisticReference>()), ("_views", views));
            Make<StatisticBridge>(("_source", source), ("_target", target));

            // a is in the list, has the icon, and sits at index 0, so 0 + 5 = 5.
            source.SetInstance(a);
            Assert.True(contains.GetValue);
            Assert.Same(icon, shownSprite.GetValue);
            Assert.Equal(5, shownIndex.GetValue);

            // b is not in the membership list and has no sprite entry, so the table's fallback is
            // shown.
            source.SetInstance(b);
            Assert.False(contains.GetValue);
            Assert.Same(fallback, shownSprite.GetValue);

            // With no statistic, the sprite view clears to null instead of the fallback, and the
            // index view shows 0 rather than the offset 5.
            source.SetInstance(null);
            Assert.Null(shownSprite.GetValue);
            Assert.Equal(0, shownIndex.GetValue);
        }

        [Fact]
        public void StatisticListShowsOneItemPerDistinctStatistic()
        {
            var a = Asset<Statistic>("a");
            var b = Asset<Statistic>("b");
            var list = Asset<StatisticList>();
            // The list holds a, b, a and null.
            list.SetItems(new List<Statistic> { a, b, a, null });
            var prefab = new GameObject("ItemPrefab");
            prefab.SetActive(false);
            var ui = prefab.AddComponent<StatisticUI>();
            Set(ui, "_views", new StatisticUiElement[0]);
            Set(prefab.AddComponent<StatisticControllerItem>(), "_view", ui);
            var root = new GameObject("Root").transform;
            // The controller's pooler is a private object; its prefab and root are set on it
            // before Show.
            var controller = Make<StatisticListController>(("_entries", list));
            var items = Get<object>(controller, "_pooler");
            Set(items, "_prefab", prefab.GetComponent<StatisticControllerItem>());
            Set(items, "_root", root);

            controller.Show(true);

            // Two items come out, for a and b in first-seen order: the repeated a and the null are
            // left out.
            var shown = Get<List<StatisticControllerItem>>(controller, "_items").ConvertAll(item => item.GetComponent<StatisticUI>().GetInstance());
            Assert.Equal(new[] { a, b }, shown);
        }

        [Fact]
        public void StatisticTextsComeFromTheLocalizedTablesOrTheAssetName()
        {
            // Sets up English localization with two entries in the Stats table.
            StandIn.LocalizationSetup.CreateSettings("en");
            StandIn.LocalizationSetup.AddString("Stats", "en", "kills.name", "Kills");
            StandIn.LocalizationSetup.AddString("Stats", "en", "kills.desc", "Enemies defeated");
            var kills = Asset<Statistic>("kills", ("_displayName", new LocalizedStringHandler("Stats", "kills.name")));
            var deaths = Asset<Statistic>("deaths");
            var texts = Asset<StatisticTextTable>();
            Get<IDictionary<Statistic, LocalizedStringHandler>>(texts, "_entries").Add(kills, new LocalizedStringHandler("Stats", "kills.desc"));
            var descriptor = Asset<StatisticDescriptor>(null, ("_descriptionTable", texts));

            // With _displayName set, DisplayName reads the localized text; deaths has none and
            // falls back to its asset name.
            Assert.Equal("Kills", kills.DisplayName);
            Assert.Equal("deaths", deaths.DisplayName);
            // The descriptor looks the description up by statistic in its _descriptionTable.
            Assert.True(descriptor.TryGetUnexpandedDescription(kills, out var description));
            Assert.Equal("Enemies defeated", description.description);
        }

        // ---- rules the tables rest on ----

        [Fact]
        public void ValueTableLooksUpByIdAndFallsBackToItsDefaultAlsoThroughTheProviderIndexer()
        {
            var map = Asset<UniqueIdMap>();
            Get<IDictionary<string, string>>(map, "_entries").Add("a", "A");
            IValueProvider<string, string> provider = map;

            // Passing the Statistic named a finds the entry stored under the string key a.
            Assert.True(map.TryGetValue(Asset<Statistic>("a"), out string found));
            Assert.Equal("A", found);

            // With a default set, a missing id returns it, and so does the IValueProvider indexer
            // for a null key.
            Set(map, "_default", "D");
            Assert.True(map.TryGetValue("missing", out found));
            Assert.Equal("D", found);
            Assert.Equal("D", provider[null]);
        }

        [Fact]
        public void IdValueTableFindsKeysByIdAndSeesEntriesThatArriveLater()
        {
            var kills = Asset<Statistic>("kills");
            var deaths = Asset<Statistic>("deaths");
            var table = Asset<TestStatisticIdTable>();
            Get<IDictionary<Statistic, int>>(table, "_entries").Add(kills, 3);

            // The table is keyed by Statistic, yet the string kills finds the kills entry;
            // TryGetKeyById returns the key asset itself.
            Assert.True(table.TryGetValue("kills", out int value));
            Assert.Equal(3, value);
            Assert.True(table.TryGetKeyById("kills", out Statistic key));
            Assert.Same(kills, key);
            Assert.False(table.TryGetValue("deaths", out _));

            var saved = Asset<TestStatisticIdTable>();
            Get<IDictionary<Statistic, int>>(saved, "_entries").Add(deaths, 4);
            // Overwriting the table from another table's JSON replaces its entries; lookups by id
            // then see deaths and no longer kills, so they follow the current entries.
            JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(saved), table);

            Assert.True(table.TryGetValue("deaths", out value));
            Assert.Equal(4, value);
            Assert.False(table.TryGetKeyById("kills", out _));
        }

        [Fact]
        public void AssetReferenceTableFallsBackOnlyToADefaultWithAValidKey()
        {
            var table = Asset<IdAtlasedSpriteReferenceTable>();
            var hero = new AssetReferenceAtlasedSprite(StandIn.AddressablesCatalog.NewGuid());
            Get<IDictionary<string, AssetReferenceAtlasedSprite>>(table, "_entries").Add("hero", hero);

            // A default whose key is empty is not used: a missing key still fails.
            Set(table, "_default", new AssetReferenceAtlasedSprite(""));
            Assert.True(table.TryGetValue("hero", out var found));
            Assert.Same(hero, found);
            Assert.False(table.TryGetValue("villain", out _));

            // A default with a real GUID is used, even for a null key, while TryGetValueNoFallback
            // fails and writes null.
            var fallback = new AssetReferenceAtlasedSprite(StandIn.AddressablesCatalog.NewGuid());
            Set(table, "_default", fallback);
            Assert.True(table.TryGetValue(null, out found));
            Assert.Same(fallback, found);
            Assert.False(table.TryGetValueNoFallback("villain", out found));
            Assert.Null(found);
        }

        [Fact]
        public void AssetListTableFillsTheDefaultForMissingKeysOrAlwaysWhenAsked()
        {
            var a = NewSprite("a");
            var b = NewSprite("b");
            var d = NewSprite("d");
            var table = Asset<TestSpriteListTable>(null, ("_default", new List<Sprite> { d }));
            Get<IDictionary<string, List<Sprite>>>(table, "_entries").Add("k", new List<Sprite> { a, b });

            // Pool hands out a pooled collection filled with the key's entries and takes it back
            // when the using block ends.
            using (table.Pool("k", out List<Sprite> list))
                Assert.Equal(new[] { a, b }, list);
            // A missing key fills the default list, here into a HashSet.
            using (table.Pool("missing", out HashSet<Sprite> set))
                Assert.Equal(new[] { d }, set);
            var none = new List<Sprite>();
            // A null key fills nothing, while TryGetValue on a missing key still returns the
            // default list.
            table.Fill(null, none);
            Assert.Empty(none);
            Assert.True(table.TryGetValue("missing", out var fallback));
            Assert.Equal(new[] { d }, fallback);

            // With _alwaysIncludeDefault the default comes first, then the key's own entries: d,
            // a, b.
            Set(table, "_alwaysIncludeDefault", true);
            var all = new List<Sprite>();
            table.Fill("k", all);
            Assert.Equal(new[] { d, a, b }, all);
        }

        [Fact]
        public void TextTableLeavesEmptyTextsAloneAndGivesTheDefaultTheRequestedKey()
        {
            var table = Asset<IdTextTable>();
            var empty = new LocalizedStringHandler();
            Get<IDictionary<string, LocalizedStringHandler>>(table, "_entries").Add("blank", empty);
            var fallback = new LocalizedStringHandler("Items", "unknown");
            Set(table, "_default", fallback);

            // The empty handler comes back untouched, its arguments still null.
            table.TryGetValue("blank", out var found);
            Assert.Same(empty, found);
            Assert.Null(found.LocalizedString.Arguments);

            // A missing key returns the default with that key, axe, set as its argument.
            Assert.True(table.TryGetValue("axe", out found));
            Assert.Same(fallback, found);
            Assert.Equal(new object[] { "axe" }, found.LocalizedString.Arguments);
        }

        [Fact]
        public void ProvidersPoolTheirItemsAndNamesSortAndListsComeBackCleared()
        {
            var a = NewSprite("a");
            var b = NewSprite("b");
            var c = NewSprite("c");
            var provider = Asset<TestSpriteProvider>();
            // b appears twice, so a set holds 3 of the 4 items while a list keeps all four.
            provider.Items.AddRange(new[] { b, a, b, c });

            using (provider.Pool<Sprite, TestSpriteProvider>(out HashSet<Sprite> set))
                Assert.Equal(3, set.Count);
            using (provider.Pool<Sprite, TestSpriteProvider>(out List<Sprite> list))
            {
                // SortByName orders by object name: a, b, b, c.
                list.SortByName();
                Assert.Equal(new[] { a, b, b, c }, list);
            }

            // A released list comes back from the next Get as the same instance, emptied.
            var pooled = UnityListPool<int>.Get();
            pooled.Add(1);
            UnityListPool<int>.Release(pooled);
            Assert.Same(pooled, UnityListPool<int>.Get());
            Assert.Empty(pooled);

            // With _entries null, Contains answers false and Count is 0.
            var emptyCollection = Asset<TestSpriteCollection>(null, ("_entries", null));
            Assert.False(emptyCollection.Contains(a));
            int count = emptyCollection.Count;
            Assert.Equal(0, count);

            // Get returns the id at the index, and index 2 of a two-item list gives an empty
            // string.
            var dropdown = new TestDropdownList("x", "y");
            Assert.Equal("y", dropdown.Get(1));
            Assert.Equal(string.Empty, dropdown.Get(2));
        }

        // ---- rules the tilemap helpers rest on ----

        private static Tilemap AnimatedMap(string name, params Vector3Int[] cells)
        {
            // Builds a map with the same four-frame animated tile at each given cell and a frame
            // rate of 10.
            var tilemap = new GameObject(name).AddComponent<Tilemap>();
            tilemap.animationFrameRate = 10f;
            var tile = ScriptableObject.CreateInstance<TestAnimatedTile>();
            tile.Frames = new[] { NewSprite("f0"), NewSprite("f1"), NewSprite("f2"), NewSprite("f3") };
            foreach (var cell in cells)
                tilemap.SetTile(cell, tile);
            return tilemap;
        }

        [Fact]
        public void TilemapFindsTilesConvertsThroughItsGridAndFadesACell()
        {
            var grid = new GameObject("Grid").AddComponent<Grid>();
            // Cells 2 units wide: world (3, 1) is interpolated cell (1.5, 0.5), and the reverse
            // call maps it back.
            grid.cellSize = new Vector3(2f, 2f, 1f);
            var tilemap = AnimatedMap("Map", new Vector3Int(2, 1, 0));
            tilemap.transform.SetParent(grid.transform);
            var tile = tilemap.GetTile<TestAnimatedTile>(new Vector3Int(2, 1, 0));

            // TryGetCoordinates finds the cell holding that tile instance; a tile not on the map
            // fails and writes Vector3Int.zero.
            Assert.True(tilemap.TryGetCoordinates(tile, out Vector3Int cell));
            Assert.Equal(new Vector3Int(2, 1, 0), cell);
            Assert.False(tilemap.TryGetCoordinates(ScriptableObject.CreateInstance<TestAnimatedTile>(), out cell));
            Assert.Equal(Vector3Int.zero, cell);

            Assert.Equal(new Vector3(1.5f, 0.5f, 0f), grid.WorldToCellInterpolated(new Vector3(3f, 1f, 0f)));
            Assert.Equal(new Vector3(3f, 1f, 0f), grid.CellInterpolatedToWorld(new Vector3(1.5f, 0.5f, 0f)));
            // A null grid returns the position unchanged.
            Assert.Equal(new Vector3(3f, 1f, 0f), ((GridLayout)null).WorldToCellInterpolated(new Vector3(3f, 1f, 0f)));

            // The cell's color is locked before the lerp, yet it reaches red, so Lerp changes the
            // color despite LockColor.
            tilemap.SetTileFlags(new Vector3Int(2, 1, 0), TileFlags.LockColor);
            CoroutineHelper.StartCoroutine(tilemap.Lerp(new Vector3Int(2, 1, 0), Color.red, 0.3f));
            // After two frames the 0.3-second fade has not reached red; after four more it has.
            Frames(2);
            Assert.NotEqual(Color.red, tilemap.GetColor(new Vector3Int(2, 1, 0)));
            Frames(4);
            Assert.Equal(Color.red, tilemap.GetColor(new Vector3Int(2, 1, 0)));
        }

        [Fact]
        public void TilemapAnimationsHoldFrameZeroDuringTheDelayAndDisablingStopsThem()
        {
            var cell = new Vector3Int(0, 0, 0);
            var map = AnimatedMap("Map", cell);
            // The map starts inactive; creating TilemapAnimations turns it on at once.
            map.gameObject.SetActive(false);
            var animations = Make<TilemapAnimations>(("_delayBeforeAnimations", 1f), ("_tilemaps", new List<Tilemap> { map }), ("_frameTilemaps", new List<Tilemap>()));

            Assert.True(map.gameObject.activeSelf);
            Frames(5);
            // During the 1-second delay the tile stays on frame 0; later the animation plays out,
            // the cell turns clear and the map is switched off.
            Assert.Equal(0, map.GetAnimationFrame(cell));
            Frames(15);
            Assert.Equal(Color.clear, map.GetColor(cell));
            Assert.False(map.gameObject.activeSelf);

            var other = AnimatedMap("Other", cell);
            var stopped = Make<TilemapAnimations>(("_delayBeforeAnimations", 1f), ("_tilemaps", new List<Tilemap> { other }), ("_frameTilemaps", new List<Tilemap>()));
            Frames(2);
            // Disabling the component part way leaves the map switched off with its color still
            // white, so it is not faded.
            stopped.enabled = false;
            Frames(20);
            Assert.False(other.gameObject.activeSelf);
            Assert.Equal(Color.white, other.GetColor(cell));
        }

        [Fact]
        public void PauseTilemapAnimationsFreezesOnItsFrameAndCanHideTheMaps()
        {
            var cell = new Vector3Int(0, 0, 0);
            var map = AnimatedMap("Map", cell);
            // With _deactivate false the map stays on, its tile held on frame 2.
            Make<PauseTilemapAnimations>(("_frame", 2), ("_deactivate", false), ("_tilemaps", new List<Tilemap> { map }));
            Frames(10);
            Assert.Equal(2, map.GetAnimationFrame(cell));

            var hidden = AnimatedMap("Hidden", cell);
            // With _deactivate true the map is switched off as soon as the component is made,
            // already on frame 1.
            Make<PauseTilemapAnimations>(("_frame", 1), ("_deactivate", true), ("_tilemaps", new List<Tilemap> { hidden }));
            Assert.False(hidden.gameObject.activeSelf);
            Assert.Equal(1, hidden.GetAnimationFrame(cell));
        }

        // ---- rules the asset handles rest on ----

        [Fact]
        public void ResourceHandleKeepsALoadUnderTheSameNameAndReleasesTheOldLoadWhenTheIdChanges()
        {
            var enemy = new GameObject("enemy").AddComponent<TestPrefabPart>();
            var boss = new GameObject("boss").AddComponent<TestPrefabPart>();
            StandIn.AddressablesCatalog.Add("enemy", enemy.gameObject);
            StandIn.AddressablesCatalog.Add("boss", boss.gameObject);
            var handle = new ResourceHandle<TestPrefabPart>();
            handle.SetId("enemy");

            // Loading twice under the same id keeps the first operation handle rather than
            // starting a new load.
            CoroutineHelper.StartCoroutine(handle.Load());
            Frames(3);
            var first = Get<AsyncOperationHandle<GameObject>>(handle, "_loadOperationHandle");
            CoroutineHelper.StartCoroutine(handle.Load());
            Frames(3);
            Assert.Same(enemy, handle.LoadedPrefab);
            Assert.Equal(first, Get<AsyncOperationHandle<GameObject>>(handle, "_loadOperationHandle"));

            // Changing the id drops the loaded prefab at once; the next Load gets boss and
            // releases the enemy load.
            handle.SetId("boss");
            Assert.Null(handle.LoadedPrefab);
            CoroutineHelper.StartCoroutine(handle.Load());
            Frames(3);
            Assert.Same(boss, handle.LoadedPrefab);
            Assert.False(first.IsValid());

            var second = Get<AsyncOperationHandle<GameObject>>(handle, "_loadOperationHandle");
            // Release drops the prefab and releases the current operation.
            handle.Release();
            Assert.Null(handle.LoadedPrefab);
            Assert.False(second.IsValid());
            // Two fresh handles compare equal by value.
            Assert.Equal(new PrefabHandle<TestPrefabPart>(), new PrefabHandle<TestPrefabPart>());
        }

        [Fact]
        public void InstantiateAsPrefabReusesADoneInstanceAndScopesReleaseTheirLoads()
        {
            var prefab = new GameObject("Enemy");
            prefab.AddComponent<TestPrefabPart>();
            string guid = StandIn.AddressablesCatalog.NewGuid();
            StandIn.AddressablesCatalog.Add(guid, prefab);
            var parent = new GameObject("Parent").transform;
            var reference = new AssetReferenceGameObject(guid);
            AsyncOperationHandle<GameObject> operation = default;

            // The first call starts from a default operation handle, loads through the ref
            // parameter and instantiates a copy under parent.
            Assert.True(reference.TryInstantiateAsPrefabAsync(parent, ref operation, out TestPrefabPart first));
            Assert.Same(parent, first.transform.parent);
            Assert.NotSame(prefab, first.gameObject);
            // A second call with the now filled operation returns the same instance instead of
            // making another.
            Assert.True(reference.TryInstantiateAsPrefabAsync(parent, ref operation, out TestPrefabPart again));
            Assert.Same(first, again);
            // Asking for a component the prefab lacks fails, and one frame later the instance is
            // destroyed; == null is used because Unity makes a destroyed object compare equal to
            // null.
            Assert.False(reference.TryInstantiateAsPrefabAsync(parent, ref operation, out Camera missing));
            Frames(1);
            Assert.True(first == null);

            // The scope loads the asset for the length of the using block and releases its load on
            // Dispose.
            using (var scope = reference.LoadAddressableScope())
            {
                Assert.Same(prefab, scope.value);
                operation = Get<AsyncOperationHandle<GameObject>>(scope, "_load");
                Assert.True(operation.IsValid());
            }
            Assert.False(operation.IsValid());
        }

        [Fact]
        public void SpriteAtlasIsFoundByTheSpritesItPacksAndAddressedSpritesLoadInOrderAndAreReleased()
        {
            var s0 = NewSprite("s0");
            var s1 = NewSprite("s1");
            var atlas = new SpriteAtlas();
            StandIn.SpriteAtlasPacking.Pack(atlas, s0, s1);
            // The atlas packing s1 is found even when another atlas comes first; a sprite packed
            // nowhere, or a null array, gives false.
            Assert.True(s1.TryGetSpriteAtlas(new[] { new SpriteAtlas(), atlas }, out SpriteAtlas found));
            Assert.Same(atlas, found);
            Assert.False(NewSprite("loose").TryGetSpriteAtlas(new[] { atlas }, out found));
            Assert.False(s1.TryGetSpriteAtlas(null, out found));

            string guid = StandIn.AddressablesCatalog.NewGuid();
            StandIn.AddressablesCatalog.Add(guid, atlas);
            var references = Asset<AssetReferenceAtlasedSpriteListValue>();
            // Added as s1 then s0; the sheet receives them in that order.
            references.Add(new AssetReferenceAtlasedSprite(guid) { SubObjectName = "s1" });
            references.Add(new AssetReferenceAtlasedSprite(guid) { SubObjectName = "s0" });
            var sheet = Asset<SpriteListValue>();
            var anim = Make<AddressableAtlasedSpriteSpriteSheetTargetAnim>(("_sprites", references), ("_target", Make<SpriteSheetTargetValue>(("_target", sheet))));
            // WaitForLoadingComplete is static and stops waiting once the loads are done.
            var wait = CoroutineHelper.StartCoroutine(AddressableAtlasedSpriteSpriteSheetTargetAnim.WaitForLoadingComplete());
            Frames(5);

            Assert.False(wait.keepWaiting);
            // Sprites taken from an atlas are clones, hence the (Clone) suffix on each name.
            Assert.Equal(new[] { "s1(Clone)", "s0(Clone)" }, sheet.GetValue.ConvertAll(sprite => sprite.name));
            var loads = Get<List<AsyncOperationHandle<Sprite>>>(anim, "_loadOperations");
            var firstLoad = loads[0];
            Assert.True(firstLoad.IsValid());
            // Destroying the anim's GameObject releases its loads; one frame later the first
            // handle is invalid.
            UnityEngine.Object.Destroy(anim.gameObject);
            Frames(1);
            Assert.False(firstLoad.IsValid());

            // The same scope works for a sprite list asset under a plain string key.
            StandIn.AddressablesCatalog.Add("list", sheet);
            using (var scope = new SpriteListAAReference("list").LoadAddressableScope())
                Assert.Same(sheet, scope.value);
        }

        // ---- rules of the check chains, the matrix and the range text ----

        [Fact]
        public void ValidationRunsUntilAStepSucceedsAndResetStartsANewChain()
        {
            var steps = new List<int>();
            // Binds run until a step calls Succeed; the third step does not run and Result is
            // true.
            var validation = new ValidationMonad()
                .Bind(m => steps.Add(1))
                .Bind(m => { steps.Add(2); m.Succeed(); })
                .Bind(m => steps.Add(3));
            Assert.Equal(new[] { 1, 2 }, steps);
            Assert.True(validation.Result);
            Assert.True(validation.Reset().CanContinue);

            // Fail with an empty message still stops the chain, and Reset starts a new chain that
            // can continue.
            var check = new CheckErrorMonad().Bind(m => m.Fail(""));
            Assert.False(check.CanContinue);
            Assert.True(check.Reset().CanContinue);
        }

        [Fact]
        public void MatrixFillsMissingEntriesWithDefaultAndAZeroSizeEmptiesIt()
        {
            // Three entries for a 2 by 2 matrix: (0, 1) is index 1 * 2 + 0 = 2, the value 3, while
            // (1, 1) is the missing index 3 and reads as 0.
            var loaded = JsonUtility.FromJson<SerializedMatrix<int>>("{\"_entries\":[1,2,3],\"_size\":{\"x\":2,\"y\":2}}");
            Assert.Equal(3, loaded[0, 1]);
            Assert.Equal(0, loaded[1, 1]);

            // A width of 0 empties the matrix, but the saved size keeps the height 2.
            loaded.Size = new Vector2Int(0, 2);
            Assert.True(loaded.IsNullOrEmpty());
            Assert.Equal("{\"_entries\":[],\"_size\":{\"x\":0,\"y\":2}}", JsonUtility.ToJson(loaded));

            // A null matrix saves as no entries and a size of 0 by 0.
            var none = new SerializedMatrix<int>(null) { Matrix = null };
            Assert.Equal("{\"_entries\":[],\"_size\":{\"x\":0,\"y\":0}}", JsonUtility.ToJson(none));
        }

        [Fact]
        public void RangeTextShowsBothEndsOnlyWhenTheLowEndIsAboveOne()
        {
            var formattor = Asset<Rentetor.Tools.Formattor.RangeFormattor>();
            // A low end of 2 shows both ends; a low end of 1 shows only the high end.
            Assert.Equal("[2, 5]", formattor.Format(new Vector2Int(2, 5)));
            Assert.Equal("5", formattor.Format(new Vector2Int(1, 5)));
        }
    }
}
