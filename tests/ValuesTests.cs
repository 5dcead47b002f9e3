/*
 * Exercises shared value assets, fixed-or-shared value fields, value targets that write component
 * properties, chains of operation targets, easing, pooling, typed input, scene references and
 * driven-property paths, each through a test that builds its objects in code and checks them with
 * xUnit assertions. Most tests follow one pattern: make an asset or getter to act as a sink, make
 * the component under test with Make given field-name and value pairs, then push a value and read
 * it back from the sink or the driven property. Many assertions come right after Make, so those
 * tests rely on the component having written its current value by then. Easing and input tests
 * call Frames between steps, so their results depend on the frame counts passed.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools;
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.References;
using Rentetor.Tools.ValueTarget;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Values;
using Xunit;

namespace Rentetor.Tests
{
    /// <summary>
    /// Jobs of the shared values, value targets, property paths and references, each run
    /// from the stand-in host on components built in code.
    /// </summary>
    public class ValuesTests : HostTest
    {
        /// <summary>
        /// Makes a shared asset of the given value type and sets it before returning, so the test
        /// starts from a known value instead of the type default; no listener is registered yet, so
        /// nothing is notified here.
        /// </summary>
        private static TValue Shared<TValue, T>(T value) where TValue : Value<T>
        {
            var asset = Asset<TValue>();
            asset.Set(value);
            return asset;
        }

        /// <summary>
        /// Starts the field fixed at 0 and then points it at the asset, so every read and write
        /// afterwards goes through the asset, as the fixed-or-shared test below checks.
        /// </summary>
        private static FloatValueRef SharedRef(FloatValue asset)
        {
            var valueRef = new FloatValueRef(0);
            valueRef.SetShared(asset);
            return valueRef;
        }

        /// <summary>
        /// Each helper builds a getter whose value field is fixed to the start value given; tests
        /// read it with GetValue to see what a chain wrote into it, or call SetValue on it to
        /// change an operand that a chain is listening to.
        /// </summary>
        private static FloatTargetGetter FloatGetter(float v = 0) => Make<FloatTargetGetter>(("_valueRef", new FloatValueRef(v)));
        private static IntTargetGetter IntGetter(int v = 0) => Make<IntTargetGetter>(("_valueRef", new IntValueRef(v)));
        private static StringTargetGetter StringGetter(string v = null) => Make<StringTargetGetter>(("_valueRef", new StringValueRef(v)));
        private static BoolTargetGetter BoolGetter(bool v = false) => Make<BoolTargetGetter>(("_valueRef", new BoolValueRef(v)));
        private static ColorTargetGetter ColorGetter(Color v) => Make<ColorTargetGetter>(("_valueRef", new ColorValueRef(v)));

        // ---- shared value assets ----

        [Fact]
        public void SharedValue_SetNotifiesOnce_SameValueIsSilent_ResetGivesDefault()
        {
            var f = Asset<FloatValue>();
            int calls = 0;
            // The last argument true registers the callback; the same call with false unregisters
            // it, as the next test shows.
            f.Register(null, () => calls++, true);

            f.Set(3);
            Assert.Equal(1, calls);
            Assert.Equal(3f, f.GetValue);

            // Setting the value it already holds leaves the count at 1, so listeners only hear
            // real changes.
            f.SafeSetIfValueChanged(3);
            Assert.Equal(1, calls);

            // Reset returns to the type default 0 and counts as a change, so calls reaches 2.
            f.Reset();
            Assert.Equal(0f, f.GetValue);
            Assert.Equal(2, calls);
        }

        [Fact]
        public void SharedValue_ListenerDestroyedAfterRegisteringIsDroppedNotCalled_UnregisterStopsCalls()
        {
            var i = Asset<IntValue>();
            var owner = new GameObject("owner");
            int ownerCalls = 0, freeCalls = 0;
            Action free = () => freeCalls++;
            // This callback is owned by a GameObject; once the owner is destroyed it is dropped
            // and never runs, while the null-owned one still does.
            i.Register(owner, () => ownerCalls++, true);
            i.Register(null, free, true);

            UnityEngine.Object.DestroyImmediate(owner);
            i.Set(1);
            // Registering the same action with false removes it, so Set(2) reaches no listener and
            // freeCalls stays at 1.
            i.Register(null, free, false);
            i.Set(2);

            Assert.Equal(0, ownerCalls);
            Assert.Equal(1, freeCalls);
        }

        // ---- shared list assets ----

        [Fact]
        public void SharedList_AddNotifiesOnce_OutOfRangeGivesDefault_ProductMultiplies()
        {
            var list = Asset<FloatListValue>();
            int calls = 0;
            list.Register(null, () => calls++, true);

            // The first Add notifies once; the second Add happens after the count is checked.
            list.Add(Shared<FloatValue, float>(2));
            Assert.Equal(1, calls);
            list.Add(Shared<FloatValue, float>(3));

            // Index 5 is past the two entries and gives null rather than throwing.
            Assert.Null(list.Get(5));
            // The product multiplies the entries' values: 2 × 3 = 6.
            Assert.Equal(6f, list.GetProduct());
        }

        [Fact]
        public void SharedList_RegisterValueAddsOnceAndRemoves_EmptyProductIsOne()
        {
            var list = Asset<FloatListValue>();
            var x = Asset<FloatValue>();
            // An empty list has a product of 1, the identity of multiplication, not 0.
            Assert.Equal(1f, list.GetProduct());

            list.RegisterValue(x, true);
            // Registering the same asset a second time does not duplicate it, so the count stays
            // 1.
            list.RegisterValue(x, true);
            Assert.Equal(1, list.Count);

            // Passing false takes the asset back out of the list.
            list.RegisterValue(x, false);
            Assert.False(list.Contains(x));
        }

        // ---- fixed-or-shared fields ----

        [Fact]
        public void ValueRef_FixedThenSharedReadsAndWritesTheAsset()
        {
            var valueRef = new FloatValueRef(2);
            // The cast to float reads the fixed value 2 while no asset is attached.
            Assert.Equal(2f, (float)valueRef);

            var asset = Shared<FloatValue, float>(5);
            // Once shared, reads come from the asset (5, not the earlier 2) and SetValue writes
            // into the asset, which then reads 7.
            valueRef.SetShared(asset);
            Assert.Equal(5f, valueRef.GetValue);

            valueRef.SetValue(7);
            Assert.Equal(7f, asset.GetValue);
        }

        [Fact]
        public void ValueRef_ListenKeepsOneSubscriptionAndMovesItWithTheReference()
        {
            var a = Asset<FloatValue>("a");
            var b = Asset<FloatValue>("b");
            var listener = new GameObject("listener");
            var valueRef = SharedRef(a);
            FloatValue registered = null;
            int calls = 0;
            Action callback = () => calls++;

            // The ref argument records which asset holds the subscription; the first call returns
            // true for a new registration and the second false because it is already in place, so
            // a.Set(1) is heard once.
            Assert.True(valueRef.ListenValueRef(listener, callback, ref registered, true));
            Assert.False(valueRef.ListenValueRef(listener, callback, ref registered, true));
            a.Set(1);
            Assert.Equal(1, calls);

            valueRef.SetShared(b);
            // After the field points at b, calling again moves the subscription: a.Set(2) is no
            // longer heard, b.Set(2) is, giving 2 calls, and registered now holds b.
            valueRef.ListenValueRef(listener, callback, ref registered, true);
            a.Set(2);
            b.Set(2);
            Assert.Equal(2, calls);
            Assert.Same(b, registered);

            // Passing false unregisters and clears registered to null, so b.Set(3) is not counted.
            valueRef.ListenValueRef(listener, callback, ref registered, false);
            b.Set(3);
            Assert.Equal(2, calls);
            Assert.Null(registered);
        }

        // ---- ResetValues ----

        [Fact]
        public void ResetValues_OnDisableResetsTheValueWithANotification()
        {
            var value = Shared<IntValue, int>(5);
            int calls = 0;
            value.Register(null, () => calls++, true);
            // The component gets one value to reset, an empty array of references, and the flag
            // that asks for a reset on disable.
            var reset = Make<ResetValues>(("_values", new Value[] { value }), ("_references", new Reference[0]), ("_resetOnDisable", true));
            // The value is still 5 while the component is enabled, so creating it resets nothing.
            Assert.Equal(5, value.GetValue);

            // Disabling the component is what triggers the reset: the value goes to 0 with one
            // notification.
            reset.enabled = false;

            Assert.Equal(0, value.GetValue);
            Assert.Equal(1, calls);
        }

        // ---- value targets driving properties ----

        [Fact]
        public void FloatTargetCanvasGroup_FollowsTheSharedValueUntilAFixedValueIsSet()
        {
            var asset = Shared<FloatValue, float>(.5f);
            var group = new GameObject("group").AddComponent<CanvasGroup>();
            // The alpha takes .5 straight after Make, then follows each change of the asset.
            var target = Make<FloatTargetCanvasGroup>(("_group", group), ("_valueRef", SharedRef(asset)));
            Assert.Equal(.5f, group.alpha);

            asset.Set(.2f);
            Assert.Equal(.2f, group.alpha);

            // SetValue on the target gives it the fixed value 1, so the later asset change to .3
            // no longer reaches the alpha.
            target.SetValue(1);
            Assert.Equal(1f, group.alpha);
            asset.Set(.3f);
            Assert.Equal(1f, group.alpha);
        }

        [Fact]
        public void ValueTarget_DisabledStopsFollowing_ReenabledPushesTheCurrentValue()
        {
            var asset = Shared<FloatValue, float>(.5f);
            var group = new GameObject("group").AddComponent<CanvasGroup>();
            var target = Make<FloatTargetCanvasGroup>(("_group", group), ("_valueRef", SharedRef(asset)));

            // While disabled the alpha stays .5 although the asset moves to .2; enabling again
            // writes the current .2 at once.
            target.enabled = false;
            asset.Set(.2f);
            Assert.Equal(.5f, group.alpha);

            target.enabled = true;
            Assert.Equal(.2f, group.alpha);
        }

        [Fact]
        public void ValueTargets_WriteSliderRangeLayoutPaddingAndRectPadding()
        {
            var slider = new GameObject("slider").AddComponent<Slider>();
            // Here x is 5 and y is 2, yet the slider ends with min 2 and max 5, so for this vector
            // y becomes the minimum and x the maximum.
            Make<Vector2TargetSliderRange>(("_slider", slider), ("_valueRef", new Vector2ValueRef(new Vector2(5, 2))));
            Assert.Equal(2f, slider.minValue);
            Assert.Equal(5f, slider.maxValue);

            // Padding (15) and spacing (48): padding is rounded half to even, spacing kept.
            var layout = new GameObject("layout").AddComponent<HorizontalLayoutGroup>();
            // The two flags are combined with OR into one mask, so a single value of 2.5 reaches
            // both padding and spacing.
            Make<FloatTargetLayoutGroup>(("_layoutGroup", layout), ("_targetFlag", 15 | 48), ("_valueRef", new FloatValueRef(2.5f)));
            Assert.Equal(2, layout.padding.left);
            Assert.Equal(2.5f, layout.spacing);

            // PaddingLeft 10 with pivot .5: the value replaces size and position, not adds.
            var rect = new GameObject("rect").AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(100, 100);
            rect.anchoredPosition = new Vector2(40, 0);
            // The asserts fix the outcome: size x becomes -10, the negative of the value, and
            // position x becomes 5, half of it, with neither the earlier 100 nor 40 kept.
            Make<FloatTargetRectTransform>(("_rect", rect), ("_targetFlag", 1), ("_valueRef", new FloatValueRef(10)));
            Assert.Equal(-10f, rect.sizeDelta.x);
            Assert.Equal(5f, rect.anchoredPosition.x);
        }

        [Fact]
        public void FloatTargetRectTransform_PositionZMovesTheRectInDepth()
        {
            var rect = new GameObject("rect").AddComponent<RectTransform>();
            // Flag bit 10 selects depth, so the value 7 lands in anchoredPosition3D.z.
            Make<FloatTargetRectTransform>(("_rect", rect), ("_targetFlag", 1 << 10), ("_valueRef", new FloatValueRef(7)));

            Assert.Equal(7f, rect.anchoredPosition3D.z);
        }

        [Fact]
        public void FloatTargetTMPText_EachFontSizeFlagSetsOnlyItsOwnSize()
        {
            var text = new GameObject("text").AddComponent<TextMeshProUGUI>();
            text.fontSize = 1;
            text.fontSizeMin = 1;
            text.fontSizeMax = 1;
            // FontSize | FontSizeMin
            var target = Make<FloatTargetTMPText>(("_text", text), ("_targetFlag", (1 << 4) | (1 << 5)), ("_valueRef", new FloatValueRef(20)));
            // Bits 4 and 5 set fontSize and fontSizeMin to 20, while fontSizeMax keeps its
            // starting 1.
            Assert.Equal(20f, text.fontSize);
            Assert.Equal(20f, text.fontSizeMin);
            Assert.Equal(1f, text.fontSizeMax);

            // Changing the flag after creation to bit 7 makes the next SetValue write only
            // fontSizeMax (30), leaving fontSize at the earlier 20.
            Set(target, "_targetFlag", 1 << 7);
            target.SetValue(30);
            Assert.Equal(30f, text.fontSizeMax);
            Assert.Equal(20f, text.fontSize);
        }

        // ---- write back into shared assets ----

        [Fact]
        public void IntTargetValue_WritesTheAssetAndNotifiesItsListeners()
        {
            var asset = Asset<IntValue>();
            int calls = 0;
            asset.Register(null, () => calls++, true);
            var target = Make<IntTargetValue>(("_target", asset), ("_valueRef", new IntValueRef(0)));
            // The count is cleared after Make, so whatever the target did while being created is
            // not counted; only the SetValue below is checked.
            calls = 0;

            target.SetValue(4);

            Assert.Equal(4, asset.GetValue);
            Assert.Equal(1, calls);
        }

        // ---- value chains ----

        [Fact]
        public void FloatTargetOperation_PowComputesAndFollowsTheOtherOperand()
        {
            var other = FloatGetter(3);
            var sink = FloatGetter();
            // Operation 4 is the power case named by the test: the value 2 raised to the other
            // operand 3 gives 8.
            var op = Make<FloatTargetOperation>(("_operation", 4), ("_value", other), ("_target", sink), ("_valueRef", new FloatValueRef(0)));

            op.SetValue(2);
            Assert.Equal(8f, sink.GetValue());

            // Changing the operand re-runs the operation with the last value: 2 to the power 4 is
            // 16.
            other.SetValue(4);
            Assert.Equal(16f, sink.GetValue());
        }

        [Fact]
        public void FloatTargetOperation_DivideByZeroAndInvertOfZeroGiveZero()
        {
            var sink = FloatGetter(-1);
            // Operation -3 is the division case named by the test: the value 6 divided by the
            // operand 0 puts 0, not infinity, into the sink seeded with -1, already at creation.
            var op = Make<FloatTargetOperation>(("_operation", -3), ("_value", FloatGetter(0)), ("_target", sink), ("_valueRef", new FloatValueRef(6)));
            Assert.Equal(0f, sink.GetValue());

            // Operation -1 is the inverse case named by the test; the sink is reset to -1 first,
            // so the 0 read after setting the value 0 is newly written.
            Set(op, "_operation", -1);
            sink.SetValue(-1);
            op.SetValue(0);
            Assert.Equal(0f, sink.GetValue());
        }

        [Fact]
        public void IntTargetProgress_GivesTheShareOfTheRange_EmptyRangeGivesZero()
        {
            var max = IntGetter(30);
            var sink = FloatGetter();
            // With min 10 and max 30, the value 20 gives (20 - 10) / (30 - 10) = .5.
            var progress = Make<IntTargetProgress>(("_min", IntGetter(10)), ("_max", max), ("_target", sink), ("_valueRef", new IntValueRef(0)));

            progress.SetValue(20);
            Assert.Equal(.5f, sink.GetValue());

            // With max lowered to equal min the range is empty, and the sink gets 0 instead of a
            // division by zero.
            max.SetValue(10);
            Assert.Equal(0f, sink.GetValue());
        }

        [Fact]
        public void StringOperationConcat_SkipsEmptyEntriesAndJoinsWithTheSeparator()
        {
            var sink = StringGetter();
            // The middle entry is skipped, so no doubled separator appears and the three entries
            // join to a,b.
            Make<StringOperationConcat>(
                ("_entries", new List<StringTargetGetter> { StringGetter("a"), StringGetter(""), StringGetter("b") }),
                ("_separator", StringGetter(",")),
                ("_target", sink));

            Assert.Equal("a,b", sink.GetValue());
        }

        [Fact]
        public void ColorTargetOperation_WhiteLerpMovesTowardWhite()
        {
            var sink = ColorGetter(Color.clear);
            // Operator 4 is the white lerp named by the test: each colour channel moves toward 1
            // by .5, so .2 becomes .2 + (1 - .2) × .5 = .6, and alpha 1 stays 1.
            Make<ColorTargetOperation>(("_operator", 4), ("_color", ColorGetter(new Color(.5f, .5f, .5f, .5f))), ("_target", sink), ("_valueRef", new ColorValueRef(new Color(.2f, .2f, .2f, 1))));

            Assert.Equal(new Color(.6f, .6f, .6f, 1), sink.GetValue());
        }

        [Fact]
        public void StringTargetSmartFormat_PutsTheValueUnderItsName()
        {
            var sink = StringGetter();
            // The format names the id n, so the value set is placed where {n} stands.
            var format = Make<StringTargetSmartFormat>(("_target", sink), ("_id", "n"), ("_format", "Hi {n}"), ("_valueRef", new StringValueRef("")));

            format.SetValue("Bob");

            Assert.Equal("Hi Bob", sink.GetValue());
        }

        // ---- lookups by key or index ----

        [Fact]
        public void IntTargetItemFromList_CycleWrapsTheIndex_WithoutCycleItClampsToTheLast()
        {
            var sheets = new List<SpriteListValueRef>();
            for (int i = 0; i < 3; i++)
                sheets.Add(new SpriteListValueRef(new List<Sprite> { NewSprite("s" + i) }));
            var sink = Make<SpriteSheetTargetGetter>(("_valueRef", new SpriteListValueRef(new List<Sprite>())));
            var pick = Make<IntTargetSpriteSheetFromList>(("_list", sheets), ("_target", sink), ("_cycle", new BoolValueRef(true)), ("_valueRef", new IntValueRef(0)));

            // With cycle on, index 4 wraps to 4 mod 3 = 1 and picks s1.
            pick.SetValue(4);
            Assert.Equal("s1", sink.GetValue()[0].name);

            Set(pick, "_cycle", new BoolValueRef(false));
            // With cycle off, index 10 is clamped to the last index 2 and picks s2.
            pick.SetValue(10);
            Assert.Equal("s2", sink.GetValue()[0].name);
        }

        [Fact]
        public void IntTargetTableColor_WithoutAnEntrySendsTransparentBlack()
        {
            var sink = ColorGetter(Color.red);
            // No table entry exists for index 3, so the sink, seeded red, becomes transparent
            // black.
            Make<IntTargetTableColor>(("_target", sink), ("_valueRef", new IntValueRef(3)));

            Assert.Equal(new Color(0, 0, 0, 0), sink.GetValue());
        }

        // ---- boolean logic ----

        [Fact]
        public void ListOperations_EmptyAndIsTrue_EmptyOrIsFalse_AndFollowsItsEntries()
        {
            var andSink = BoolGetter(false);
            // Empty entry lists give And true and Or false, the identity of each, overwriting the
            // opposite seeds.
            Make<AndOperation>(("_entries", new List<BoolTargetGetter>()), ("_target", andSink));
            var orSink = BoolGetter(true);
            Make<OrOperation>(("_entries", new List<BoolTargetGetter>()), ("_target", orSink));
            Assert.True(andSink.GetValue());
            Assert.False(orSink.GetValue());

            var a = BoolGetter(true);
            var b = BoolGetter(true);
            var sink = BoolGetter(false);
            Make<AndOperation>(("_entries", new List<BoolTargetGetter> { a, b }), ("_target", sink));
            Assert.True(sink.GetValue());
            // Changing one entry re-evaluates the And: true and false gives false.
            b.SetValue(false);
            Assert.False(sink.GetValue());
        }

        [Fact]
        public void IntTargetCompare_LessComparesWithTheOtherGetterAndFollowsIt()
        {
            var other = IntGetter(5);
            var sink = BoolGetter(false);
            // Comparer 3 is the less-than case named by the test: 3 < 5 is true, and once the
            // other getter drops to 2, 3 < 2 is false.
            var compare = Make<IntTargetCompare>(("_comparer", 3), ("_compare", other), ("_target", sink), ("_valueRef", new IntValueRef(0)));

            compare.SetValue(3);
            Assert.True(sink.GetValue());

            other.SetValue(2);
            Assert.False(sink.GetValue());
        }

        [Fact]
        public void BoolTargetNotTarget_PassesTheInverse()
        {
            var sink = BoolGetter(false);
            // The starting value false already reaches the sink inverted, as true.
            var not = Make<BoolTargetNotTarget>(("_target", sink), ("_valueRef", new BoolValueRef(false)));
            Assert.True(sink.GetValue());

            not.SetValue(true);
            Assert.False(sink.GetValue());
        }

        // ---- observing a target ----

        [Fact]
        public void TargetGetter_RegisteredCallbackGetsTheValueSet()
        {
            var getter = FloatGetter();
            float got = -1;
            // The callback receives the new value as its argument, not just a signal.
            getter.SafeRegister(null, v => got = v, true);

            getter.SetValue(3);

            Assert.Equal(3f, got);
        }

        [Fact]
        public void SafeRegister_SwapsTheRegistrationToTheNewGetter()
        {
            var a = IntGetter();
            var b = IntGetter();
            IntTargetGetter registered = null;
            var got = new List<int>();
            Action<int> callback = got.Add;

            // The ref argument tracks which getter holds the callback; the second call on a keeps
            // a single registration, so a.SetValue(1) records 1 once.
            a.SafeRegister(ref registered, null, callback, true);
            a.SafeRegister(ref registered, null, callback, true);
            a.SetValue(1);
            // Registering on b moves the callback off a, so a's 2 is missed and b's 3 is recorded.
            b.SafeRegister(ref registered, null, callback, true);
            a.SetValue(2);
            b.SetValue(3);
            // Passing false unregisters from b, so 4 is missed and the list ends as 1 then 3.
            b.SafeRegister(ref registered, null, callback, false);
            b.SetValue(4);

            Assert.Equal(new[] { 1, 3 }, got);
        }

        // ---- easing ----

        [Fact]
        public void FloatTargetSmoothDamp_EasesToTheSharedValueEachTimeItChanges()
        {
            var asset = Shared<FloatValue, float>(0);
            var sink = FloatGetter();
            // The smoothing field is given .1; the target eases toward whatever the shared asset
            // holds.
            Make<FloatTargetSmoothDamp>(("_smooth", new SmoothDampValueRef(.1f)), ("_target", sink), ("_valueRef", SharedRef(asset)));

            asset.Set(1);
            // After one frame the sink is strictly between start and goal; after 60 more it reads
            // exactly 1.
            Frames(1);
            Assert.InRange(sink.GetValue(), .01f, .99f);
            Frames(60);
            Assert.Equal(1f, sink.GetValue());

            // A new shared value starts the easing again, this time back down to 0.
            asset.Set(0);
            Frames(60);
            Assert.Equal(0f, sink.GetValue());
        }

        [Fact]
        public void ColorTargetCrossFade_FadesToTheColorAndStopsWhenDisabled()
        {
            var sink = ColorGetter(Color.black);
            var fade = Make<ColorTargetCrossFade>(("_target", sink), ("_valueRef", new ColorValueRef(Color.black)));

            fade.SetValue(Color.red);
            // After two frames red is only partly reached; ten more frames end on red exactly.
            Frames(2, .05f);
            Assert.InRange(sink.GetValue().r, .01f, .99f);
            Frames(10, .05f);
            Assert.Equal(Color.red, sink.GetValue());

            fade.SetValue(Color.blue);
            Frames(2, .05f);
            // Disabling mid-fade freezes the sink at the colour it had, which stays the same over
            // the next ten frames.
            fade.enabled = false;
            var stopped = sink.GetValue();
            Frames(10, .05f);
            Assert.Equal(stopped, sink.GetValue());
        }

        [Fact]
        public void Lerp_YieldsEachStepAndEndsExactlyOnTheValue()
        {
            var target = FloatGetter(0);
            var steps = new List<float>();

            // The using block disposes the enumerator even if an assertion throws inside the loop.
            using (var lerp = target.Lerp(1, 10))
            {
                while (lerp.MoveNext())
                {
                    steps.Add(lerp.Current);
                    Frames(1, .3f);
                }
            }

            // Rounding to three places absorbs float error in the steps, which rise by 3 each;
            // after the loop the value is exactly 10, not the last step 9.
            Assert.Equal(new[] { 0f, 3f, 6f, 9f }, steps.ConvertAll(s => (float)Math.Round(s, 3)));
            Assert.Equal(10f, target.GetValue());
        }

        // ---- pooled repeated items ----

        [Fact]
        public void IntTargetPoolCount_PoolsOneItemPerCountSetToItsIndex_WithSeparatorsBetween()
        {
            var root = new GameObject("root").transform;
            var prefab = new GameObject("item");
            // The prefab is inactive while its getter is added and filled, so the getter is not
            // enabled before its value field is set.
            prefab.SetActive(false);
            // Items start at -1, so the indexes 0, 1, 2 asserted below must come from the count
            // component.
            Set(prefab.AddComponent<IntTargetGetter>(), "_valueRef", new IntValueRef(-1));
            prefab.SetActive(true);
            var separator = new GameObject("separator").AddComponent<PoolableTransform>();

            var itemPooler = new IntTargetPooler(0);
            Set(itemPooler, "_prefab", prefab.GetComponent<IntTargetGetter>());
            Set(itemPooler, "_root", root);
            var separatorPooler = new TransformPooler(0);
            Set(separatorPooler, "_prefab", separator);
            Set(separatorPooler, "_root", root);
            var items = Make<IntTargetPoolerComponent>(("_pooler", itemPooler), ("_items", new List<IntTarget>()));
            var separators = Make<TransformPoolerComponent>(("_pooler", separatorPooler), ("_items", new List<PoolableTransform>()));

            var count = Make<IntTargetPoolCount>(("_pooler", items), ("_separatorPooler", separators), ("_valueRef", new IntValueRef(0)));
            // Count 3 gives three items and two separators between them, five children of root in
            // all, with the first separator as child 1, between item 0 and item 1.
            count.SetValue(3);

            Assert.Equal(new[] { 0, 1, 2 }, items.Items.ConvertAll(i => i.GetValue()));
            Assert.Equal(2, separators.Items.Count);
            Assert.Equal(5, root.childCount);
            Assert.Same(separators.Items[0].transform, root.GetChild(1));
        }

        // ---- two-way int input ----

        [Fact]
        public void IntTargetInput_TypedNumberReachesTheTarget_TextIsIgnored_IncomingValueWritesTheField()
        {
            var field = new GameObject("field").AddComponent<TMP_InputField>();
            var sink = IntGetter(-1);
            var input = Make<IntTargetInput>(("_target", sink), ("_inputField", field), ("_valueRef", new IntValueRef(0)));

            Type(field, "42");
            // Typing 42 and Return passes the number 42 to the sink.
            Assert.Equal(42, sink.GetValue());

            // The text is cleared first so the next characters stand alone; letters do not parse
            // as a number, so the sink keeps 42.
            field.text = "";
            Type(field, "abc");
            Assert.Equal(42, sink.GetValue());

            // A value coming in from the other side writes its text form into the field.
            input.SetValue(7);
            Assert.Equal("7", field.text);
        }

        private static void Type(TMP_InputField field, string text)
        {
            // The field is activated and a frame passes before any key event; each character then
            // goes in as a key-down event, and Return ends the entry.
            field.ActivateInputField();
            Frames(1);
            foreach (var c in text)
                field.ProcessEvent(new Event { type = EventType.KeyDown, character = c });
            field.ProcessEvent(new Event { type = EventType.KeyDown, keyCode = KeyCode.Return });
        }

        // ---- id to name ----

        [Fact]
        public void StringTargetId_NamesTheObject_UniqueIdTargetPushesTheId()
        {
            // With _setName true the value also becomes the GameObject's name, besides being the
            // UniqueId.
            var id = Make<StringTargetId>(("_setName", true), ("_valueRef", new StringValueRef("hero")));
            Assert.Equal("hero", id.gameObject.name);
            Assert.Equal("hero", id.UniqueId);

            var sink = StringGetter();
            // The id component's UniqueId is pushed into the sink.
            Make<IdTargetString>(("_id", id), ("_target", sink));
            Assert.Equal("hero", sink.GetValue());
        }

        /// <summary>
        /// A concrete subclass so the generic base can be added as a component by Make.
        /// </summary>
        private class IdTargetString : UUniqueIdTargetString<StringTargetId> { }

        // ---- shared scene references ----

        [Fact]
        public void RegisterCamera_PublishesTheCameraOnce_ResetClearsIt()
        {
            var reference = Asset<CameraReference>();
            int calls = 0;
            reference.Register(null, () => calls++, true);
            var cam = new GameObject("cam").AddComponent<Camera>();

            // Registering publishes the camera and notifies once.
            Make<RegisterCamera>(("_camera", cam), ("_cameraReference", reference));
            Assert.Same(cam, reference.Object);
            Assert.True(reference.HasValue);
            Assert.Equal(1, calls);

            // Setting the same camera again, directly or through a second RegisterCamera, notifies
            // nothing.
            reference.SetObject(cam);
            Assert.Equal(1, calls);
            Make<RegisterCamera>(("_camera", cam), ("_cameraReference", reference));
            Assert.Equal(1, calls);

            // Reset clears the object and notifies, making two calls.
            reference.Reset();
            Assert.Null(reference.Object);
            Assert.Equal(2, calls);
        }

        [Fact]
        public void RectTransformReference_StackPublishesTheTop_NullPopsIt()
        {
            var reference = Asset<RectTransformReference>();
            // In stack mode each set pushes; the published object is the top, and setting null
            // pops it, so A comes back.
            Set(reference, "_isStack", true);
            var a = new GameObject("A").AddComponent<RectTransform>();
            var b = new GameObject("B").AddComponent<RectTransform>();

            reference.SetObject(a);
            reference.SetObject(b);
            Assert.Same(b, reference.Object);

            reference.SetObject(null);
            Assert.Same(a, reference.Object);
        }

        [Fact]
        public void RegisterGameObject_PublishesWhileEnabledAndWithdrawsWhenDisabled()
        {
            var reference = Asset<GameObjectReference>();
            var published = new GameObject("published");
            var register = Make<RegisterGameObject>(("_gameObject", published), ("_reference", reference));
            Assert.Same(published, reference.Object);

            // Disabling the registering component withdraws the published object, leaving null.
            register.enabled = false;

            Assert.Null(reference.Object);
        }

        [Fact]
        public void LayerReference_SetsItsLayerOnTheObjectAndAllChildren()
        {
            var layer = Asset<LayerReference>();
            Set(layer, "_intLayer", 5);
            // The layer 5 set on the asset is carried into the instantiated copy, which is the one
            // used.
            var copy = UnityEngine.Object.Instantiate(layer);
            var root = new GameObject("root");
            var child = new GameObject("child");
            child.transform.SetParent(root.transform);

            // The layer is applied to the root and its child alike.
            copy.SetLayerRecursively(root);

            Assert.Equal(5, root.layer);
            Assert.Equal(5, child.layer);
        }

        [Fact]
        public void BindTransformToReference_ReparentsUnderTheReferencedTransform()
        {
            var reference = Asset<TransformReference>();
            var bound = Make<BindTransformToReference>(("_reference", reference));
            var parent = new GameObject("parent").transform;

            // Setting the reference reparents the bound transform under it; Reset detaches it
            // again to no parent.
            reference.SetObject(parent);
            Assert.Same(parent, bound.transform.parent);

            reference.Reset();
            Assert.Null(bound.transform.parent);
        }

        [Fact]
        public void ContextualReference_PicksTheValueOfTheActiveContext_ElseTheDefault()
        {
            var mobile = Asset<StringValue>("mobile");
            var context = Asset<StringValueReference>();
            // The active context is the mobile asset, which has a configuration giving true.
            context.SetObject(mobile);
            var contextual = Asset<ContextualBoolValueRefReference>();
            Set(contextual, "_defaultObject", new BoolValueRef(false));
            Set(contextual, "_activeContextReference", context);
            Set(contextual, "_configurations", new[] { new ContextualBoolValueRefReference.Config { Context = mobile, Object = new BoolValueRef(true) } });

            Assert.True((bool)contextual.Object);

            // With no active context no configuration matches, so the default false is used.
            context.Reset();
            Assert.False((bool)contextual.Object);
        }

        // ---- driven-property paths ----

        [Fact]
        public void FillDrivenProperty_NamesTheSerializedFieldsATargetDrives()
        {
            var tracked = new HashSet<SDrivenProperty>();
            var slider = new GameObject("slider").AddComponent<Slider>();
            // Each target adds the component and serialized field names it writes into the shared
            // set.
            Make<Vector2TargetSliderRange>(("_slider", slider), ("_valueRef", new Vector2ValueRef(Vector2.zero))).FillDrivenProperty(tracked);
            var text = new GameObject("text").AddComponent<TextMeshProUGUI>();
            Make<StringTargetTMP>(("_target", text), ("_valueRef", new StringValueRef(""))).FillDrivenProperty(tracked);

            Assert.Contains(new SDrivenProperty(slider, "m_MinValue"), tracked);
            Assert.Contains(new SDrivenProperty(slider, "m_MaxValue"), tracked);
            Assert.Contains(new SDrivenProperty(text, "m_text"), tracked);
            // Maps the property name FoldValue to the field path _foldValue.
            Assert.Equal("_foldValue", RentetorPropertyPaths.GetSetterPropertyPath("FoldValue"));
        }
    }
}
