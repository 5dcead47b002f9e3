using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Assets.Tools.GUI.Bar;
using Rentetor.Extensions.StringExt;
using Rentetor.Extensions.UIExt;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Rentetor.Tests
{
    /// <summary>
    /// Plain IContextualizable fixture; SmallComponentsAndUtilities expects UniqueId "Fire" to
    /// match "fire", and SmallUtilityRules formats one into link markup.
    /// </summary>
    public class CoreUid : IContextualizable
    {
        public string UniqueId { get; set; }
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// Resolver module that answers exactly one link id with a Description of Text, so
    /// LinkResolverAsksModulesInOrder can tell which module answered.
    /// </summary>
    public class CoreLinkModule : LinkResolverModule
    {
        public string Id;
        public string Text;

        public override bool TryGetValue(string link, out Description result)
        {
            // String == is ordinal, so only an exact, case-sensitive match of Id gives a result;
            // anything else gives null and false.
            result = link == Id ? new Description(Text) : null;
            return result != null;
        }
    }

    /// <summary>
    /// Plum = 7 makes its value differ from its position 2, so the IntItems check can tell values
    /// from indexes.
    /// </summary>
    public enum CoreFruit
    {
        Apple,
        Pear,
        Plum = 7,
    }

    public class CoreHelpersTests : HostTest
    {
        private static GameObject Child(string name, GameObject parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        /// <summary>
        /// Fills every pixel with color and applies it, then wraps the whole texture in a sprite
        /// centred on its pivot; with ppu 100 a 200 by 100 texture later gives a 200 by 100 native
        /// UI size.
        /// </summary>
        private static Sprite MakeSprite(int width, int height, float ppu, Color color)
        {
            var texture = new Texture2D(width, height);
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    texture.SetPixel(x, y, color);
            texture.Apply();
            return Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), ppu);
        }

        // ---------------------------------------------------------------- null-safe checks and hierarchy

        [Fact]
        public void NullSafeChecksAndHierarchyHelpers()
        {
            var doomed = new GameObject("Doomed");
            // Destroy is deferred, so one frame has to pass before the object reads as null.
            Object.Destroy(doomed);
            Frames(1);
            Assert.True(doomed.IsNull());
            // A destroyed object's name comes back as the quoted word destroyed, not as an
            // exception or empty string.
            Assert.Equal("\"destroyed\"", doomed.GetName());

            var a = new GameObject("A");
            var b = Child("B", a);
            var c = Child("C", b);
            var d = Child("D", a);
            a.SafeSetLayerRecursively(5);
            Assert.All(new[] { a, b, d }, go => Assert.Equal(5, go.layer));

            // The depth limit of 1 keeps A and its direct children B and D but leaves out
            // grandchild C; the returned handle is disposed once the list has been read.
            using (a.PoolComponentsInChildren<Transform>(true, 1, out List<Transform> found))
                Assert.Equal(new[] { a.transform, b.transform, d.transform }, found);
            // The path starts below the top-level object, so A is not part of it.
            Assert.Equal("B/C", c.transform.GetFullPath());
        }

        [Fact]
        public void InactiveAwareLookupsAndSafe()
        {
            var root = new GameObject("Root");
            var hidden = Child("Hidden", root);
            var image = hidden.AddComponent<Image>();
            hidden.SetActive(false);

            // Hidden is inactive, so the Image is found only when the first argument asks for
            // inactive objects.
            Assert.True(root.TryGetComponentInChildren(true, out Image withInactive));
            Assert.Same(image, withInactive);
            Assert.False(root.TryGetComponentInChildren(false, out Image _));

            var button = root.AddComponent<Button>();
            button.enabled = false;
            // The first argument decides whether a disabled component counts: false misses the
            // disabled Button, true returns it.
            Assert.False(root.TryGetComponent(false, out Button _));
            Assert.True(root.TryGetComponent(true, out Button disabled));
            Assert.Same(button, disabled);

            Assert.True(hidden.IsDescendantOf(root));
            // Descent is strict: an object is not its own descendant.
            Assert.False(root.IsDescendantOf(root));
            // Root already has the Button from above, so both calls hand back that same component
            // instead of adding one.
            Assert.Same(root.AddMissingComponent<Button>(), root.AddMissingComponent<Button>());

            Object.DestroyImmediate(image);
            // The cast to object forces a reference check, so this proves Safe turns a destroyed
            // component into a real null that ?. and ?? can handle.
            Assert.Null((object)image.Safe());
            Assert.Equal("fallback", image.Safe()?.name ?? "fallback");
        }

        // ---------------------------------------------------------------- collections

        [Fact]
        public void CollectionHelpers()
        {
            var list = new List<string> { "a", "x", "b", "x" };
            // Returns how many matching entries were removed, here the two "x".
            Assert.Equal(2, list.RemoveAll("x"));
            Assert.Equal(new[] { "a", "b" }, list);

            var weighted = new List<string> { "never", "always" };
            for (int i = 0; i < 20; i++)
            {
                // The negative weight of "never" never gets it picked: across 20 draws only index
                // 1 comes out.
                Assert.True(weighted.TryRandom(s => s == "always" ? 5 : -3, out string pick, out int index));
                Assert.Equal(1, index);
                Assert.Equal("always", pick);
            }

            var counts = new Dictionary<string, int>();
            // For a missing key the third argument is the start value: 10 + 5 = 15; the next call
            // adds to the stored 15, giving 20.
            Assert.Equal(15, counts.AddInt("k", 5, 10));
            Assert.Equal(20, counts.AddInt("k", 5));

            Assert.Equal(new[] { "a", "c" }, new[] { "a", "b", "c" }.RemoveAt(1));
            var picked = new List<int>();
            // Asking for 3 picks from two items yields each item once and stops, so the sorted
            // result is 1, 2 with no repeat.
            new List<int> { 1, 2 }.FillRandoms(3, picked);
            picked.Sort();
            Assert.Equal(new[] { 1, 2 }, picked);

            // Clamping into 0..3 keeps min 2 and lowers max from 4 to 3.
            var clamped = new IntRange { min = 2, max = 4 }.Clamp(0, 3);
            Assert.Equal(2, clamped.min);
            Assert.Equal(3, clamped.max);
        }

        [Fact]
        public void CollectionRules()
        {
            var empty = new List<string>();
            // On an empty list the result is false with index -1.
            Assert.False(empty.TryRandom(out string _, out int none));
            Assert.Equal(-1, none);

            // TryGet hands out the first element of the collection's own element type.
            Assert.True(new List<string> { null, "first", "second" }.TryGet(out string first));
            // The leading null is passed over, so the result is "first".
            Assert.Equal("first", first);

            var registry = new Dictionary<string, int> { ["k"] = 1 };
            // With false and a value that differs from the stored 1, the entry stays.
            registry.Register("k", 2, false);
            Assert.True(registry.ContainsKey("k"));
            registry.Register("k", 1, false);
            // With false and the stored value 1, the key is removed, so false unregisters only on
            // a matching value.
            Assert.False(registry.ContainsKey("k"));

            // Stepping forward from the last index 2 of three items wraps to 0.
            Assert.Equal(0, new List<int> { 1, 2, 3 }.Cycle(2, false));
            // Null entries are written as NULL between the separators.
            Assert.Equal("1,NULL", new List<object> { 1, null }.ConcatToString(","));
            Assert.Equal(new[] { 1, 2, 3 }, new[] { 1, 2, 3, 4, 5 }.SetLength(3));
            Assert.Equal(new[] { "x" }, ((string[])null).Add("x"));

            var range = new List<int> { 0, 1, 2, 3, 4, 5 };
            // Keeps indexes 1 to 3 inclusive (equal to their values here), so 0, 4 and 5 go.
            range.RemoveOutstideRange(1, 3);
            Assert.Equal(new[] { 1, 2, 3 }, range);
            // On 1, 2, 3 this removes indexes 0 and 1 inclusive, leaving only 3.
            range.RemoveAllBeforeElement(1, true);
            Assert.Equal(new[] { 3 }, range);
            Assert.False(new List<int> { 1, 2 }.TryFind(i => i > 5, out _));
        }

        // ---------------------------------------------------------------- math and geometry

        [Fact]
        public void MathAndGeometry()
        {
            // Integer bounds of (2,0,0) and (5,1,0) give min (2,0,0) and size max minus min,
            // (3,1,0), with no extra cell added.
            var bounds = new List<Vector3Int> { new Vector3Int(2, 0, 0), new Vector3Int(5, 1, 0) }.GetBounds();
            Assert.Equal(new Vector3Int(2, 0, 0), bounds.min);
            Assert.Equal(new Vector3Int(3, 1, 0), bounds.size);
            var floatBounds = new List<Vector3> { new Vector3(2, 2, 2), new Vector3(4, 6, 2) }.GetBounds();
            Assert.Equal(new Vector3(2, 2, 2), floatBounds.min);
            Assert.Equal(new Vector3(4, 6, 2), floatBounds.max);

            // Uppercase hex with a leading hash and no alpha byte.
            Assert.Equal("#FF0000", Color.red.ToHexWithHashTag());
            // The pivot point (.5,.5) of a 10 by 10 rect at the origin is its centre (5,5).
            Assert.Equal(new Vector2(5, 5), new Rect(0, 0, 10, 10).GetPositionByPivot(new Vector2(.5f, .5f)));
            // The overlap from x 8 onward is cut off the right side, shrinking width 10 to 8.
            Assert.Equal(new Rect(0, 0, 8, 10), new Rect(0, 0, 10, 10).Remove(new Rect(8, 0, 10, 10)));
        }

        [Fact]
        public void OffsetsAnchorsAndRectRules()
        {
            var offset = new SRectOffset(new Vector2Int(1, 2), new Vector2Int(3, 4));
            // The first vector fills Right and Top, the second Left and Bottom.
            Assert.Equal((1, 2, 3, 4), (offset.Right, offset.Top, offset.Left, offset.Bottom));
            // Each side 5 times .5 is 2.5, which ends up as 2.
            var scaled = new SRectOffset(5, 5, 5, 5).Scale(new Vector2(.5f, .5f));
            Assert.Equal((2, 2, 2, 2), (scaled.Left, scaled.Right, scaled.Top, scaled.Bottom));

            // A push that finds no usable direction leaves the rect where it is.
            var rect = new Rect(0, 0, 4, 4);
            Assert.Equal(rect, rect.MoveOut(new Rect(2, 0, 4, 4), new Vector2(float.NaN, 0)));
            // The rects overlap over 2 units (x 2 to 4), so pushing left moves the rect to x -2.
            Assert.Equal(new Rect(-2, 0, 4, 4), rect.MoveOut(new Rect(2, 0, 4, 4), Vector2.left));
            // The rect at x -5 is shifted 5 to the right so it sits inside the 0..10 container.
            Assert.Equal(new Rect(0, 0, 4, 4), new Rect(-5, 0, 4, 4).MoveIn(new Rect(0, 0, 10, 10)));

            // Unlike ToHexWithHashTag this adds alpha and no hash: .5 alpha becomes 80.
            Assert.Equal("FF000080", new Color(1, 0, 0, .5f).ToHex());
            var matrix = Matrix4x4.TRS(new Vector3(1, 2, 3), Quaternion.identity, Vector3.one);
            // The input plus its product with the matrix: (0,0,0,1) + (1,2,3,1) = (1,2,3,2).
            Assert.Equal(new Vector4(1, 2, 3, 2), matrix.Offset(new Vector4(0, 0, 0, 1)));
            var merged = new BoundsInt(0, 0, 0, 1, 1, 1).Merge(new BoundsInt(2, 2, 0, 1, 1, 1));
            // Unit boxes at 0 and at (2,2,0) merge into one whose max corner is (3,3,1).
            Assert.Equal(new Vector3Int(3, 3, 1), merged.max);

            var mover = new GameObject("Mover").transform;
            mover.position = new Vector3(1.03f, 2f, 7f);
            // Snapping to 1/16 units: 1.03 × 16 = 16.48 rounds to 16, giving x 1, y 2 is already
            // on the grid, and z 7 is kept.
            mover.Snap2D(16);
            Assert.Equal(new Vector3(1f, 2f, 7f), mover.position);
            CoroutineHelper.StartCoroutine(mover.LerpPosition(.2f, new Vector3(3f, 2f, 9f)));
            // Four host frames are enough here to finish the 0.2 second move and land exactly on
            // the target.
            Frames(4);
            Assert.Equal(new Vector3(3f, 2f, 9f), mover.position);
            CoroutineHelper.StartCoroutine(mover.LerpLocalPosition(0f, new Vector3(1f, 1f, 1f)));
            // A zero duration sets the position without any frame passing.
            Assert.Equal(Vector3.one, mover.localPosition);
            // A vertical-offset lerp keeps the depth of its start and target while it runs.
            CoroutineHelper.StartCoroutine(mover.LerpLocalPositionVerticalOffset(1f, new Vector3(3f, 1f, 1f)));
            Frames(2);
            // Start and target both have z 1, so z stays 1 two frames into the move.
            Assert.Equal(1f, mover.localPosition.z);

            var anchors = new RectAnchors { XMin = 0, XMax = 1, YMin = 0, YMax = 1 };
            var lerped = new RectAnchors();
            // Halfway between XMin 0 and 1 is .5 and between XMax 1 and 3 is 2.
            lerped.Lerp(anchors, new RectAnchors { XMin = 1, XMax = 3, YMin = 1, YMax = 1 }, .5f);
            Assert.Equal((.5f, 2f), (lerped.XMin, lerped.XMax));
        }

        // ---------------------------------------------------------------- strings and rich text

        [Fact]
        public void StringsAndRichText()
        {
            // Words split on the space and the underscore are capitalised and joined.
            Assert.Equal("HelloWorldFoo", "hello world_foo".ToIdCase());
            Assert.True(1994.TryConvertToRoman(out string roman));
            // 1994 is written as lowercase numerals, M CM XC IV.
            Assert.Equal("mcmxciv", roman);
            // The result is 4 characters long: three kept plus the ellipsis character.
            Assert.Equal("abc…", "abcdef".Ellipsis(4));

            var sb = new StringBuilder();
            // The scope writes the opening color tag when made and the closing tag when disposed,
            // around whatever is appended inside.
            using (sb.AppendColorScope(Color.red))
                sb.Append("x");
            Assert.Equal("<color=#FF0000>x</color>", sb.ToString());

            // Invariant culture with N1 gives a comma group separator and one decimal.
            Assert.Equal("1,234.5", 1234.5f.ToCulture("N1", LocalizationExtensions.ECultureProvider.Invariant));
        }

        [Fact]
        public void StringRules()
        {
            // The empty entry between the two commas is dropped.
            using ("a,,b".PoolSplit(out List<string> parts, ','))
                Assert.Equal(new[] { "a", "b" }, parts);
            // Uppercase letters, spaces and digits stay; lowercase letters go.
            Assert.Equal("H W 2", "Hello World 2".KeepUpperOnly());
            Assert.Equal("<color=#FF0000>hi</color>", "hi".DebugColor(Color.red));
            // A string no longer than the limit comes back unchanged.
            Assert.Equal("abc", "abc".Ellipsis(4));
            // Zero has no roman form, so conversion fails.
            Assert.False(0.TryConvertToRoman(out _));

            var match = new Regex(@"(?<n>\d+)").Match("12");
            // Captured groups come back keyed by group name.
            using (match.Groups.PoolGroups(out Dictionary<string, string> groups))
                Assert.Equal("12", groups["n"]);
        }

        // ---------------------------------------------------------------- rendering and materials

        [Fact]
        public void RenderAndMaterialHelpers()
        {
            var front = new GameObject("Front").AddComponent<SpriteRenderer>();
            var back = new GameObject("Back").AddComponent<SpriteRenderer>();
            front.sortingOrder = 5;
            back.sortingOrder = 2;
            // Higher sortingOrder 5 compared with 2 gives -1, so the front renderer sorts first.
            Assert.Equal(-1, front.Compare(back));

            var shared = new Material(Shader.Find("Sprites/Default")) { color = Color.white };
            var root = new GameObject("Tinted");
            // Root stays inactive while ColorRenderer is added and given its colour, so the colour
            // is applied when root is activated.
            root.SetActive(false);
            var meshRenderer = Child("Mesh", root).AddComponent<SpriteRenderer>();
            meshRenderer.sharedMaterial = shared;
            var tint = root.AddComponent<ColorRenderer>();
            tint.Color = Color.red;
            root.SetActive(true);
            Assert.Equal(Color.red, meshRenderer.materials[0].color);
            // The red tint goes to a per-renderer material; the shared material stays white.
            Assert.Equal(Color.white, shared.color);
            tint.enabled = false;
            // Disabling the tint puts the original shared material back on the renderer.
            Assert.Same(shared, meshRenderer.sharedMaterial);

            var sprite = MakeSprite(2, 2, 100, Color.green);
            sprite.texture.SetPixel(1, 0, Color.blue);
            sprite.texture.Apply();
            // A unique temporary folder, removed in the finally block even when an assertion
            // fails.
            string dir = Path.Combine(Path.GetTempPath(), "area10-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // Written as shot.png; reading it back must keep the 2 by 2 size and every pixel,
                // including the blue one at (1,0).
                sprite.SaveToDisk(dir, "shot");
                var decoded = new Texture2D(1, 1);
                Assert.True(decoded.LoadImage(File.ReadAllBytes(Path.Combine(dir, "shot.png"))));
                Assert.Equal(2, decoded.width);
                // Comparing as Color32 checks the 8-bit channels a PNG stores, not raw floats.
                Assert.Equal((Color32)Color.blue, (Color32)decoded.GetPixel(1, 0));
                Assert.Equal((Color32)Color.green, (Color32)decoded.GetPixel(0, 1));
                Assert.Equal(2, decoded.height);
                for (int x = 0; x < 2; x++)
                    for (int y = 0; y < 2; y++)
                        Assert.Equal((Color32)sprite.texture.GetPixel(x, y), (Color32)decoded.GetPixel(x, y));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void MaterialKeywordsAndSceneSettings()
        {
            var material = new Material(Shader.Find("Sprites/Default")) { name = "Src" };
            // Each call flips the keyword: on, then off again.
            material.ToggleKeyword("GLOW");
            Assert.True(material.IsKeywordEnabled("GLOW"));
            material.ToggleKeyword("GLOW");
            Assert.False(material.IsKeywordEnabled("GLOW"));

            Material instance = null;
            // With a null ref the call makes a new material distinct from the source.
            Assert.True(material.TryGetNewMaterialInstance(ref instance));
            Assert.NotSame(material, instance);

            var lighting = new GameObject("Light");
            lighting.SetActive(false);
            var ambient = lighting.AddComponent<AmbientLighting>();
            // The colour is set while the object is inactive, so activation pushes it into
            // RenderSettings.ambientLight.
            Set(ambient, "_globalColor", Color.cyan);
            lighting.SetActive(true);
            Assert.Equal(Color.cyan, RenderSettings.ambientLight);
        }

        // ---------------------------------------------------------------- uGUI, TMP and events

        [Fact]
        public void UguiTmpAndEventHelpers()
        {
            int calls = 0;
            UnityAction count = () => calls++;
            var ev = new UnityEvent();
            ev.Listen(count, true);
            // On a UnityEvent a second Listen with the same action adds nothing, so one Invoke
            // counts 1.
            ev.Listen(count, true);
            ev.Invoke();
            Assert.Equal(1, calls);

            var dropdown = new GameObject("Dropdown").AddComponent<Dropdown>();
            dropdown.options.AddRange(new[] { new Dropdown.OptionData("a"), new Dropdown.OptionData("b"), new Dropdown.OptionData("c") });
            dropdown.SetValue(2);
            // Index 5 is past the three options, so the value stays 2.
            dropdown.SetValue(5);
            Assert.Equal(2, dropdown.value);

            var canvas = new GameObject("Canvas").AddComponent<Canvas>();
            var image = Child("Image", canvas.gameObject).AddComponent<Image>();
            image.sprite = MakeSprite(200, 100, 100, Color.white);
            // With 100 pixels per unit the 200 by 100 sprite gives a 200 by 100 rect, and the
            // anchors collapse to one point.
            image.SafeTrySetNativeSize();
            Assert.Equal(new Vector2(200, 100), image.rectTransform.sizeDelta);
            Assert.Equal(image.rectTransform.anchorMin, image.rectTransform.anchorMax);
        }

        [Fact]
        public void ListenerAndTextRules()
        {
            int calls = 0;
            UnityAction count = () => calls++;
            var button = new GameObject("Button").AddComponent<Button>();
            button.Listen(count, true);
            // Unlike the UnityEvent call above, the Button overload with the same arguments keeps
            // both registrations, so one click counts 2.
            button.Listen(count, true);
            button.onClick.Invoke();
            Assert.Equal(2, calls);
            // After clearing, a click adds nothing and the count stays 2.
            button.ClearListeners();
            button.onClick.Invoke();
            Assert.Equal(2, calls);

            var text = new GameObject("Text").AddComponent<Text>();
            // A null text is stored as the empty string.
            text.SetText(null);
            Assert.Equal("", text.text);

            var image = new GameObject("Pivot").AddComponent<Image>();
            image.sprite = Sprite.Create(new Texture2D(64, 32), new Rect(0, 0, 64, 32), new Vector2(.5f, .5f));
            image.rectTransform.pivot = Vector2.zero;
            // The sprite's centre pivot replaces the rect's (0,0) pivot.
            image.SafeSetNativePivot();
            Assert.Equal(new Vector2(.5f, .5f), image.rectTransform.pivot);
        }

        // ---------------------------------------------------------------- TMP link text

        private static RentetorText MakeRentetorText(out TextMeshProUGUI tmp)
        {
            // The TMP component needs a RectTransform; the wrapper then reads its text only
            // through the _tmp field set here.
            var go = new GameObject("Text", typeof(RectTransform));
            tmp = go.AddComponent<TextMeshProUGUI>();
            var text = go.AddComponent<RentetorText>();
            Set(text, "_tmp", tmp);
            return text;
        }

        [Fact]
        public void TmpLinkText()
        {
            var text = MakeRentetorText(out var textTmp);
            text.SetText("Hit <link=\"fire\">Fire</link>");
            Assert.Equal(1, text.LinkCount());
            // Link 0 is the only link, and its id comes from the link tag.
            Assert.True(text.TryGetLink(0, out LinkInfo link));
            Assert.Equal("fire", link.link);

            var fireChar = textTmp.textInfo.characterInfo[textTmp.textInfo.linkInfo[0].linkTextfirstCharacterIndex];
            var hitChar = textTmp.textInfo.characterInfo[0];
            // The box ends on the link's last character, here the text's last one.
            var lastChar = textTmp.textInfo.characterInfo[textTmp.textInfo.linkInfo[0].linkTextfirstCharacterIndex + 3];
            Assert.Equal(textTmp.transform.TransformPoint(lastChar.bottomRight).x, link.end.x, 3);
            // The centre of the F inside the link hits it; the centre of the H in "Hit", outside
            // any link, does not.
            Assert.True(text.TryGetIntersectingLink(textTmp.transform.TransformPoint((fireChar.bottomLeft + fireChar.topRight) / 2), null, out var hit));
            Assert.Equal("fire", hit.link);
            Assert.False(text.TryGetIntersectingLink(textTmp.transform.TransformPoint((hitChar.bottomLeft + hitChar.topRight) / 2), null, out _));

            text.SafeSetLink("Hit", "x");
            Assert.True(text.TryGetLink(0, out link));
            // After SafeSetLink the first link reports id x.
            Assert.Equal("x", link.link);
            // The whole-text box is scaled as the links inside the text are.
            textTmp.transform.localScale = new Vector3(2f, 2f, 1f);
            Assert.True(text.TryGetLink(0, out link));
            // At scale 2 the box is twice the local text width.
            Assert.Equal(2f * textTmp.textBounds.size.x, link.end.x - link.start.x, 3);

            var canvas = new GameObject("Canvas").AddComponent<Canvas>();
            var spawnerGo = Child("Spawner", canvas.gameObject);
            // The spawner object stays inactive while its private fields are wired, so it starts
            // with all of them set.
            spawnerGo.SetActive(false);
            var tmp = Child("Tmp", spawnerGo).AddComponent<TextMeshProUGUI>();
            var prefab = new GameObject("Overlay", typeof(RectTransform)).AddComponent<PoolableRectTransform>();
            var pooler = new RectTransformPooler(0);
            Set(pooler, "_prefab", prefab);
            Set(pooler, "_root", spawnerGo.transform);
            var poolerComponent = spawnerGo.AddComponent<RectTransformPoolerComponent>();
            Set(poolerComponent, "_pooler", pooler);
            Set(poolerComponent, "_items", new List<PoolableRectTransform>());
            var spawner = spawnerGo.AddComponent<RentetorTextLinkSpawner>();
            Set(spawner, "_tmp", tmp);
            Set(spawner, "_pooler", poolerComponent);
            // The id is uppercase while the tags use "fire", yet both fire links get an overlay
            // and the ice link none, so id matching ignores case.
            Set(spawner, "_linkId", "FIRE");
            spawnerGo.SetActive(true);

            tmp.text = "<link=\"fire\">Burn</link> and <link=\"ice\">Cold</link> then <link=\"fire\">Flame</link>";
            Frames(2);
            // Two frames let the spawner react to the new text; one overlay per fire link.
            Assert.Equal(2, poolerComponent.Items.Count);
            var burn = tmp.textInfo.linkInfo[0];
            var characters = tmp.textInfo.characterInfo;
            // A link's width runs from its first character's top-left to its last character's
            // bottom-right.
            float burnWidth = characters[burn.linkTextfirstCharacterIndex + burn.linkTextLength - 1].bottomRight.x - characters[burn.linkTextfirstCharacterIndex].topLeft.x;
            Assert.Equal(burnWidth, poolerComponent.Items[0].Rect.rect.width, 3);
            var flame = tmp.textInfo.linkInfo[2];
            float flameWidth = characters[flame.linkTextfirstCharacterIndex + flame.linkTextLength - 1].bottomRight.x - characters[flame.linkTextfirstCharacterIndex].topLeft.x;
            Assert.Equal(flameWidth, poolerComponent.Items[1].Rect.rect.width, 3);
            // Overlays come in text order: Burn's lies left of Flame's.
            Assert.True(poolerComponent.Items[0].Rect.position.x < poolerComponent.Items[1].Rect.position.x);
        }

        [Fact]
        public void WrappedLinkCoversBothLines()
        {
            var text = MakeRentetorText(out var tmp);
            // A 60-unit width forces the three linked words onto more than one line.
            tmp.rectTransform.sizeDelta = new Vector2(60, 200);
            text.SetText("a <link=\"w\">wrapping words here</link> b");
            Assert.Equal(1, text.LinkCount());
            Assert.True(text.TryGetLink(0, out LinkInfo link));
            var info = tmp.textInfo;
            int first = info.linkInfo[0].linkTextfirstCharacterIndex;
            var firstChar = info.characterInfo[first];
            var lastChar = info.characterInfo[first + info.linkInfo[0].linkTextLength - 1];
            Assert.True(lastChar.lineNumber > firstChar.lineNumber);
            // The box reaches from the top of the first line down to the bottom of the last.
            Assert.True(link.end.y >= firstChar.topLeft.y);
            Assert.True(link.start.y <= lastChar.bottomLeft.y);

            // Over exactly two lines, the box still reaches the end of the first one.
            text = MakeRentetorText(out tmp);
            tmp.rectTransform.sizeDelta = new Vector2(60, 200);
            text.SetText("<link=\"w\">abcd</link>");
            Assert.Equal(1, text.LinkCount());
            Assert.True(text.TryGetLink(0, out link));
            Assert.Equal(1, tmp.textInfo.characterInfo[3].lineNumber);
            Assert.True(link.end.x >= tmp.textInfo.characterInfo[2].topRight.x);
        }

        [Fact]
        public void LinkResolverAsksModulesInOrder()
        {
            var first = ScriptableObject.CreateInstance<CoreLinkModule>();
            first.Id = "fire";
            first.Text = "Burns";
            var second = ScriptableObject.CreateInstance<CoreLinkModule>();
            second.Id = "fire";
            second.Text = "Never reached";
            var third = ScriptableObject.CreateInstance<CoreLinkModule>();
            third.Id = "ice";
            third.Text = "Freezes";
            var resolver = ScriptableObject.CreateInstance<LinkResolver>();
            Set(resolver, "_modules", new List<LinkResolverModule> { first, second, third });

            // Two modules answer "fire"; the first in the list wins, so "Never reached" is never
            // returned.
            Assert.True(resolver.TryGetLinkedText("fire", out Description fire));
            Assert.Equal("Burns", fire.description);
            Assert.True(resolver.TryGetLinkedText("ice", out Description ice));
            Assert.Equal("Freezes", ice.description);
            // No module knows "mud", so the result is false with a null description.
            Assert.False(resolver.TryGetLinkedText("mud", out Description mud));
            Assert.Null(mud);
        }

        // ---------------------------------------------------------------- small components

        [Fact]
        public void SmallComponentsAndUtilities()
        {
            var sliderGo = new GameObject("Slider");
            var slider = sliderGo.AddComponent<Slider>();
            slider.minValue = 0;
            slider.maxValue = 1;
            var step = sliderGo.AddComponent<SliderStep>();
            step.Period = .25f;
            step.Offset = .1f;
            slider.value = .4f;
            // Steps lie at .1 + .25 × n, so .4 snaps to the nearest step, .35.
            Assert.Equal(.35f, slider.value, 4);

            var barRect = new GameObject("Bar", typeof(RectTransform)).GetComponent<RectTransform>();
            var bar = barRect.gameObject.AddComponent<RectUIBar>();
            Set(bar, "_rect", barRect);
            bar.Min = 0;
            bar.Max = 200;
            bar.Value = 50;
            // 50 within 0..200 is a quarter, so the bar's anchorMax.x becomes .25.
            Assert.Equal(.25f, barRect.anchorMax.x, 4);

            var named = ScriptableObject.CreateInstance<LinkResolver>();
            named.name = "Sword.asset";
            // The .asset suffix is dropped; SmallUtilityRules shows "A.b" stays whole, so not
            // every dotted part is removed.
            Assert.Equal("Sword", named.EditorName);

            var layers = ScriptableObject.CreateInstance<LayerMaskReference>();
            // Bits 3 and 5 set give layers 3 and 5 in ascending order.
            layers.SetObject((1 << 3) | (1 << 5));
            Assert.Equal(new[] { 3, 5 }, layers.GetLayers());

            Assert.True(new CoreUid { UniqueId = "Fire" }.TryMatch("fire"));

            var icon = ScriptableObject.CreateInstance<LinkResolver>();
            // The asset is registered under the path, and the project loader must return that same
            // instance.
            Resources.Register("Icons/Sword", icon);
            Assert.Same(icon, RentetorResources.Load<LinkResolver>("Icons/Sword"));

            int delayed = 0;
            SafeEditorUtility.DelayUpdateCall += () => delayed++;
            // The delayed call runs after the next frame, once only: a later frame leaves the
            // count at 1.
            Assert.Equal(0, delayed);
            Frames(1);
            Assert.Equal(1, delayed);
            Frames(1);
            Assert.Equal(1, delayed);

            var resolution = new SScreenResolution(1920, 1080, FullScreenMode.FullScreenWindow, SScreenResolution.DontChangeRefreshRate);
            Assert.Equal("[1920x1080]FullScreenWindow", resolution.ToString());
            ScreenResolutionUtility.SetResolutionAsync(new SScreenResolution(1280, 720, FullScreenMode.Windowed, SScreenResolution.DontChangeRefreshRate));
            // Size and mode apply at once; the apply routine then runs until frames pass.
            Assert.Equal((1280, 720, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
            Assert.True(ScreenResolutionUtility.TryGetApplyRoutine(out _));
            Frames(6);
            Assert.False(ScreenResolutionUtility.TryGetApplyRoutine(out _));
        }

        [Fact]
        public void SpriteTextSpawnsOneCharPerLetter()
        {
            var font = ScriptableObject.CreateInstance<SpriteFont>();
            // The private dictionary is made from the field's declared type by reflection, filled
            // with A and B, then set on the font.
            var spritesField = typeof(SpriteFont).GetField("_sprites", BindingFlags.Instance | BindingFlags.NonPublic);
            var sprites = (IDictionary<char, Sprite>)Activator.CreateInstance(spritesField.FieldType);
            var spriteA = MakeSprite(4, 4, 100, Color.red);
            var spriteB = MakeSprite(4, 4, 100, Color.blue);
            sprites['A'] = spriteA;
            sprites['B'] = spriteB;
            spritesField.SetValue(font, sprites);

            var prefab = new GameObject("Char", typeof(RectTransform));
            var renderer = Child("Renderer", prefab).AddComponent<Image>();
            var overlay = Child("Overlay", prefab).AddComponent<Image>();
            var spriteChar = prefab.AddComponent<SpriteChar>();
            Set(spriteChar, "_font", font);
            Set(spriteChar, "_renderer", renderer);
            Set(spriteChar, "_overlay", overlay);

            var textGo = new GameObject("SpriteText", typeof(RectTransform));
            var spriteText = textGo.AddComponent<SpriteText>();
            var pooler = spriteText.GetType().GetField("_pooler", BindingFlags.Instance | BindingFlags.NonPublic);
            // The pooler is built from the field's own type with a single argument 0, then wired
            // to the SpriteChar prefab and the text's transform.
            var charPooler = Activator.CreateInstance(pooler.FieldType, 0);
            Set(charPooler, "_prefab", spriteChar);
            Set(charPooler, "_root", textGo.transform);
            pooler.SetValue(spriteText, charPooler);

            // Lowercase "ab" gets the sprites stored under 'A' and 'B', one child per letter, in
            // letter order.
            spriteText.SetText("ab");
            var chars = new List<Image>();
            foreach (Transform child in textGo.transform.Children())
                chars.Add(child.Find("Renderer").GetComponent<Image>());
            Assert.Equal(new[] { spriteA, spriteB }, chars.ConvertAll(i => i.sprite));
        }

        [Fact]
        public void SmallUtilityRules()
        {
            var format = new SFormat(true, "kw");
            var fire = new CoreUid { UniqueId = "fire", DisplayName = "Fire" };
            // A keyword format wraps the display name in a link to the unique id, inside nobr and
            // the named style.
            Assert.Equal("<style=\"kw\"><nobr><link=\"fire\">Fire</link></nobr></style>", Formatter.StaticFormat(fire, format));

            Assert.Equal(new[] { "Apple", "Pear", "Plum" }, EnumCache<CoreFruit>.Names);
            // Names is cached: each read returns the same array.
            Assert.Same(EnumCache<CoreFruit>.Names, EnumCache<CoreFruit>.Names);
            // IntItems keeps declaration order, so item 2 carries Plum's value 7.
            Assert.Equal(7, EnumCache<CoreFruit>.IntItems[2].Value);

            SOverrideValue<int> value = 5;
            value.SetOverride(7);
            // The implicit conversion makes 5 the base value; the override 7 takes over Value
            // while BaseValue stays 5.
            Assert.Equal((7, 5), (value.Value, value.BaseValue));
            // Clearing returns 5, and Value falls back to the base.
            Assert.Equal(5, value.ClearOverride());
            Assert.Equal(5, value.Value);

            string error = null;
            // A null element fails the check and fills the error text.
            Assert.False(Validator.CheckList(new List<Object> { new GameObject("a"), null }, ref error));
            Assert.Equal("Has null elements !", error);

            var asset = ScriptableObject.CreateInstance<LinkResolver>();
            Resources.Register("Data/Resolver", asset);
            var request = RentetorResources.LoadAsync<LinkResolver>("Data/Resolver");
            Frames(1);
            // One frame is enough for the asynchronous load to finish with the registered asset.
            Assert.True(request.isDone);
            Assert.Same(asset, request.asset);

            var host = new GameObject("Host").AddComponent<Image>();
            var clone = host.SafeInstantiate(host.gameObject);
            // The clone is a new object that still carries an Image.
            Assert.NotSame(host.gameObject, clone);
            Assert.NotNull(clone.GetComponent<Image>());

            var layers = ScriptableObject.CreateInstance<LayerMaskReference>();
            layers.SetObject(1 << 31);
            // Bit 31 is the int's sign bit; it still maps to layer 31.
            Assert.Equal(31, layers.GetLayer());

            var cameraGo = new GameObject("Camera") { tag = "MainCamera" };
            var camera = cameraGo.AddComponent<Camera>();
            // The camera tagged MainCamera is the one returned as main.
            Assert.Same(camera, CameraUtility.main);

            var name = ScriptableObject.CreateInstance<LinkResolver>();
            name.name = "A.b";
            Assert.Equal("A.b", name.EditorName);
        }
    }
}
