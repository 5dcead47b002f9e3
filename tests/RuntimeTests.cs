/*
 * These tests advance frames through the base fixture and check what Unity runtime services
 * visibly do. They cover coroutine scheduling, pausing, stopping and uniqueness, waits, threaded
 * routines, object and prefab pools, interface messages, priority and activation components, tick
 * and clock selection, random scopes, tweens and log capture. The constructor subscribes to
 * Unity's log event, so a test can compare the exact messages logged during it. Dispose
 * unsubscribes, clears every coroutine pause flag and restores the time scale, so a test that
 * changes these does not affect the next one. The small types at the top are pool elements and
 * message targets whose counters make call counts checkable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools;
using Rentetor.Tools.Framerate;
using Rentetor.Tools.GUI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Playables;
using UnityEngine.ResourceManagement.AsyncOperations;
using Values;
using Xunit;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Rentetor.Tests
{
    /// <summary>
    /// A pool element that counts its Prepare and ResetElement calls. The pool tests read the two
    /// counters to learn how often an instance was handed out and how often it was reset.
    /// </summary>
    public class RuntimeCounted : IPoolable
    {
        public int Prepared;
        public int Reset;

        public void Prepare() => Prepared++;

        public void ResetElement() => Reset++;
    }

    /// <summary>
    /// A component used as a prefab for the behaviour pools. A test sets Value on the prefab and
    /// then checks that every spawned copy carries that same value.
    /// </summary>
    public class RuntimePooledItem : MonoBehaviour, IPoolable
    {
        [SerializeField]
        public int Value;

        public void Prepare()
        {
        }

        public void ResetElement()
        {
        }
    }

    /// <summary>
    /// A separator type for the interleaving test. A component check for this subclass tells
    /// separators apart from items. A check for the base type would match both, because this type
    /// derives from it.
    /// </summary>
    public class RuntimePooledSeparator : RuntimePooledItem
    {
    }

    /// <summary>
    /// A ScriptableObject element for the asset pooler test. It is also registered as a loadable
    /// resource in the async-load test.
    /// </summary>
    public class RuntimePooledAsset : ScriptableObject, IPoolable
    {
        public void Prepare()
        {
        }

        public void ResetElement()
        {
        }
    }

    /// <summary>
    /// A message interface whose handler returns a value. InterfaceMessage.Execute can therefore
    /// hand back a result through its out parameter.
    /// </summary>
    public interface IRuntimePing : IInterfaceMessageHandler
    {
        int Ping();
    }

    /// <summary>
    /// One component implements three handler interfaces and keeps a separate counter for each. A
    /// single object can then show which of the ping, child-activation and transform-change
    /// messages reached it.
    /// </summary>
    public class RuntimePinged : MonoBehaviour, IRuntimePing, IChildActivationChangedHandler, ITransformChangedHandler
    {
        public int Count;
        public int ChildChanges;
        public int TransformChanges;
        public bool Throw;

        /// <summary>
        /// Count is incremented before the throw check, so a handler set to throw still records
        /// that it was called. The return value is Count * 10, so the first successful ping returns
        /// 10. The messaging test expects exactly that result.
        /// </summary>
        public int Ping()
        {
            Count++;
            if (Throw)
                throw new InvalidOperationException("boom");
            return Count * 10;
        }

        public void OnChildActivationChanged() => ChildChanges++;

        public void OnTransformChanged() => TransformChanges++;
    }

    public class RuntimeDummy : MonoBehaviour
    {
    }

    // Game code that runs an action once from its Update, inside a host frame.
    public class RuntimeUpdateCall : MonoBehaviour
    {
        public Action OnUpdate;

        /// <summary>
        /// Clearing the action after invoking it makes it run in a single frame, even though Update
        /// is called every frame.
        /// </summary>
        private void Update()
        {
            OnUpdate?.Invoke();
            OnUpdate = null;
        }
    }

    /// <summary>
    /// Execute does nothing, so the operation stays pending until the test calls Complete itself.
    /// This lets the test check that the wait holds until that call.
    /// </summary>
    public class RuntimePendingOperation : AsyncOperationBase<string>
    {
        protected override void Execute()
        {
        }
    }

    /// <summary>
    /// Runtime services (coroutines, pools, messaging, activation, tick and time, randomness,
    /// tweens, log capture), each run from the stand-in host.
    /// </summary>
    public class RuntimeTests : HostTest
    {
        /// <summary>
        /// Holds (type, message) pairs in the order they were logged. Several tests compare this
        /// list with an exact sequence, so any extra log fails those assertions.
        /// </summary>
        private readonly List<(LogType type, string message)> _logs = new List<(LogType, string)>();

        public RuntimeTests()
        {
            Application.logMessageReceived += OnLog;
        }

        public override void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            // ~0 sets every bit, so this clears any coroutine pause flag a test left set. The time
            // scale is reset because some tests set it to 0 or 0.5.
            CoroutineHelper.Unpause(~0);
            Time.timeScale = 1f;
            base.Dispose();
        }

        private void OnLog(string message, string stackTrace, LogType type) => _logs.Add((type, message));

        /// <summary>
        /// Adds a coroutine runner and advances one frame before returning. Routines started
        /// afterwards therefore find a runner that has already gone through a frame.
        /// </summary>
        private static CoroutineRunner NewRunner()
        {
            var runner = new GameObject("Runner").AddComponent<CoroutineRunner>();
            Frames(1);
            return runner;
        }

        /// <summary>
        /// Records Time.frameCount once per step and then yields null. The list length counts how
        /// many steps ran, and the values show which frames they ran in. A count of zero or less
        /// records nothing.
        /// </summary>
        private static IEnumerator Steps(List<int> frames, int count)
        {
            for (int i = 1; i <= count; i++)
            {
                frames.Add(Time.frameCount);
                yield return null;
            }
        }

        // ---- coroutine scheduler ----

        [Fact]
        public void Coroutine_FirstStepRunsInStartThenOneStepAFrameAndTheWaitEndsWithIt()
        {
            // The first step runs inside StartCoroutine itself, which is why exactly one entry
            // exists before any frame is advanced. The returned wait stays true until the routine
            // has ended.
            NewRunner();
            var frames = new List<int>();

            var wait = CoroutineHelper.StartCoroutine(Steps(frames, 3));
            Assert.Single(frames);
            Assert.True(wait.keepWaiting);

            // Six frames are more than the three steps need. Consecutive entries one frame apart
            // show that the routine takes one step per frame.
            Frames(6);

            Assert.Equal(3, frames.Count);
            Assert.Equal(1, frames[2] - frames[1]);
            Assert.False(wait.keepWaiting);

            // Started from game code inside a frame, a routine yielding null twice steps on each
            // of the next frames and its wait ends on the frame it ends.
            var twice = new List<int>();
            WaitForRentetorCoroutine inFrame = null;
            int stepsInStart = 0;
            // The action runs during the next frame's Update. There the first step runs at once,
            // so stepsInStart is 1, and the second step runs on the following frame. The wait ends
            // one frame later still, when the iterator's final MoveNext returns false.
            new GameObject("Game").AddComponent<RuntimeUpdateCall>().OnUpdate = () =>
            {
                inFrame = CoroutineHelper.StartCoroutine(Steps(twice, 2));
                stepsInStart = twice.Count;
            };
            Frames(1);
            Assert.Equal(1, stepsInStart);
            Frames(1);
            Assert.Equal(new[] { twice[0], twice[0] + 1 }, twice);
            Assert.True(inFrame.keepWaiting);
            Frames(1);
            Assert.False(inFrame.keepWaiting);
        }

        [Fact]
        public void Coroutine_PauseFreezesOnlyTheRoutinesOfItsFlag()
        {
            // The routines carry flags 1 and 2, and the third has no flag. Pause(1) is called
            // before any frame, so the first routine keeps only the step it ran at start. The
            // other two keep stepping. Unpause(1) lets the first continue.
            NewRunner();
            var one = new List<int>();
            var two = new List<int>();
            var none = new List<int>();
            CoroutineHelper.StartCoroutine(Steps(one, 5), 1);
            CoroutineHelper.StartCoroutine(Steps(two, 5), 2);
            CoroutineHelper.StartCoroutine(Steps(none, 5));

            CoroutineHelper.Pause(1);
            Frames(3);
            Assert.Single(one);
            Assert.True(two.Count > 1);
            Assert.True(none.Count > 1);

            CoroutineHelper.Unpause(1);
            Frames(2);
            Assert.True(one.Count > 1);
        }

        [Fact]
        public void Coroutine_StopByNameOrByFlagEndsTheRoutineAndItsWait()
        {
            NewRunner();
            var byName = new List<int>();
            var byFlag = new List<int>();
            // The first routine is stopped through the Name of the routine behind its wait, and
            // the second through its flag 4. Each list keeps only its start-time step. Both waits
            // report ended, and the name is no longer registered.
            var wait = CoroutineHelper.StartCoroutine(Steps(byName, 5));
            var flagged = CoroutineHelper.StartCoroutine(Steps(byFlag, 5), 4);
            string name = wait.Routine.Name;
            Assert.True(CoroutineHelper.HasRoutine(name));

            CoroutineHelper.StopCoroutine(name);
            CoroutineHelper.Stop(4);
            Frames(3);

            Assert.False(CoroutineHelper.HasRoutine(name));
            Assert.False(wait.keepWaiting);
            Assert.False(flagged.keepWaiting);
            Assert.Single(byName);
            Assert.Single(byFlag);
        }

        [Fact]
        public void Coroutine_UniqueRefusesASecondRoutineOfTheSameNameWithoutTakingFromThePool()
        {
            NewRunner();
            var first = new List<int>();
            var second = new List<int>();
            // The third argument asks for a unique start. A second Steps routine counts as the
            // same name, so the test expects it to be refused. The refused call hands back a wait
            // that has already ended and runs no step. The pool's UsedCount is unchanged, which
            // shows no RentetorCoroutine was taken for it.
            var wait = CoroutineHelper.StartCoroutine(Steps(first, 3), 0, true);
            int used = StaticPooler<RentetorCoroutine>.Pool.UsedCount;

            var refused = CoroutineHelper.StartCoroutine(Steps(second, 3), 0, true);

            Assert.Empty(second);
            Assert.False(refused.keepWaiting);
            Assert.True(wait.keepWaiting);
            Assert.Equal(used, StaticPooler<RentetorCoroutine>.Pool.UsedCount);
        }

        [Fact]
        public void Coroutine_DirectSpeedRunsToTheEndInOneCall()
        {
            NewRunner();
            var frames = new List<int>();

            // With DIRECT speed, all four steps run inside the start call. The list is therefore
            // full and the wait has ended before any frame passes.
            var wait = CoroutineHelper.StartCoroutine(Steps(frames, 4), 0, false, CoroutineSpeed.DIRECT);

            Assert.Equal(4, frames.Count);
            Assert.False(wait.keepWaiting);
        }

        [Fact]
        public void Coroutine_EndOfRoutineResumesInTheSameFrame()
        {
            NewRunner();
            var frames = new List<int>();
            // Yielding EndOfRoutine makes the next step run in the same frame as the step before
            // it. The two recorded frame counts are therefore equal.
            IEnumerator Routine()
            {
                yield return null;
                frames.Add(Time.frameCount);
                yield return CoroutineHelper.EndOfRoutine;
                frames.Add(Time.frameCount);
            }

            CoroutineHelper.StartCoroutine(Routine());
            Frames(3);

            Assert.Equal(2, frames.Count);
            Assert.Equal(frames[0], frames[1]);
        }

        [Fact]
        public void Coroutine_WithoutRunnerATemporaryRunnerIsMadeAndDroppedOnceARealOneExists()
        {
            // No runner is created here, so starting a routine makes a temporary runner object,
            // which then runs the routine to its end. Once a real runner exists and another
            // routine has run for a frame, the test expects the temporary object to be gone.
            var frames = new List<int>();

            var wait = CoroutineHelper.StartCoroutine(Steps(frames, 2));

            Assert.NotNull(GameObject.Find("(TEMPORARY) CoroutineRunner"));
            Frames(3);
            Assert.Equal(2, frames.Count);
            Assert.False(wait.keepWaiting);

            NewRunner();
            CoroutineHelper.StartCoroutine(Steps(frames, 1));
            Frames(1);
            Assert.Null(GameObject.Find("(TEMPORARY) CoroutineRunner"));
        }

        // ---- waits ----

        [Fact]
        public void Wait_CallbackResumesTheRoutineWithItsResult()
        {
            NewRunner();
            Action<string> callback = null;
            WaitForCallbackCoroutine<string> pooled = null;
            string result = null;
            // Pool hands out a pooled wait together with the callback that completes it. Calling
            // the callback resumes the routine within the call itself, before any frame passes.
            // That is why the result is already set and the outer wait has ended right after the
            // call.
            IEnumerator Routine()
            {
                pooled = WaitForCallbackCoroutine<string>.Pool(out callback);
                yield return pooled;
                result = pooled.Result;
            }

            var wait = CoroutineHelper.StartCoroutine(Routine());
            Frames(3);
            Assert.Null(result);
            Assert.True(wait.keepWaiting);

            callback("pancake");

            Assert.Equal("pancake", result);
            Assert.False(wait.keepWaiting);
            // Back in its pool, the wait no longer carries the old result.
            Assert.Null(pooled.Result);
        }

        /// <summary>
        /// After the callback, the routine keeps running for two more null yields. Meanwhile the
        /// loop takes up to 100 waits from the pool until it gets back the same instance. Once the
        /// routine ends, that instance must still be waiting for its new owner. Ending the routine
        /// therefore must not reset or free the wait a second time.
        /// </summary>
        [Fact]
        public void Wait_CallbackWaitIsNotFreedAgainWhenItsRoutineEndsLater()
        {
            NewRunner();
            Action callback = null;
            WaitForCallbackCoroutine first = null;
            IEnumerator Routine()
            {
                first = WaitForCallbackCoroutine.Pool(out _, out callback);
                yield return first;
                yield return null;
                yield return null;
            }

            CoroutineHelper.StartCoroutine(Routine());
            Frames(1);
            callback();
            // A new user takes the same pooled wait while the first routine still runs.
            var taken = new List<WaitForCallbackCoroutine>();
            for (int i = 0; i < 100 && !taken.Contains(first); i++)
                taken.Add(WaitForCallbackCoroutine.Pool());
            Assert.Contains(first, taken);
            Frames(4);

            Assert.True(first.keepWaiting);
            taken.ForEach(w => w.Dispose());
        }

        [Fact]
        public void Wait_SecondsFollowTheirClockAndSkipEndsThem()
        {
            // A time scale of zero stops the scaled clock, so the scaled wait cannot finish. The
            // unscaled wait runs out over three frames. The single-argument ten-second wait ends
            // only because Skip is called.
            Time.timeScale = 0f;
            var scaled = new RentetorWaitForSeconds(ETime.Time, 0.25f);
            var unscaled = new RentetorWaitForSeconds(ETime.Unscaled, 0.25f);
            var skipped = new RentetorWaitForSeconds(10f);

            Frames(3);
            skipped.Skip();

            Assert.True(scaled.keepWaiting);
            Assert.False(unscaled.keepWaiting);
            Assert.False(skipped.keepWaiting);
        }

        [Fact]
        public void Wait_AsyncOperationAndResourceRequestEndWhenTheyComplete()
        {
            NewRunner();
            var operation = new RuntimePendingOperation();
            // The pending operation is started through the Addressables resource manager to get a
            // handle to wait on. The routine waits on that handle first and on the resource
            // request second. The outer wait therefore holds until the test completes the
            // operation.
            var handle = Addressables.ResourceManager.StartOperation(operation, default);
            var asset = ScriptableObject.CreateInstance<RuntimePooledAsset>();
            Resources.Register("config", asset);
            var request = Resources.LoadAsync("config");
            UnityEngine.Object loaded = null;
            IEnumerator Routine()
            {
                yield return new WaitForAsyncOperation(handle);
                yield return request.WaitForResource();
                loaded = request.asset;
            }

            var wait = CoroutineHelper.StartCoroutine(Routine());
            Frames(3);
            Assert.True(wait.keepWaiting);

            operation.Complete("done", true, (string)null);
            Frames(3);

            Assert.Same(asset, loaded);
            Assert.False(wait.keepWaiting);
            // Once the request is done, a fresh WaitForResource enumerator ends at its first
            // MoveNext.
            Assert.False(request.WaitForResource().MoveNext());
        }

        // ---- threaded routines ----

        private static IEnumerator Spin(int[] counts, int index)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 3000)
            {
                Interlocked.Increment(ref counts[index]);
                Thread.Sleep(1);
                yield return null;
            }
        }

        // Whether the counter still moves once a step in progress has had time to finish.
        private static bool Moving(int[] counts, int index)
        {
            // The 30 ms sleep lets a step already in progress finish before the baseline is read.
            // The method then reports whether the counter changes at any point within the next 500
            // ms.
            Thread.Sleep(30);
            int before = Volatile.Read(ref counts[index]);
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 500)
            {
                if (Volatile.Read(ref counts[index]) != before)
                    return true;
                Thread.Sleep(5);
            }
            return false;
        }

        [Fact]
        public void Async_OneRoutinePerNameAndANewOneCancelsTheOld()
        {
            NewRunner();
            var counts = new int[2];
            var first = Spin(counts, 0);
            // The name comes from the first iterator. Spin iterators share that name, which lets a
            // later start collide with this routine.
            string name = first.ToString();

            CoroutineHelper.StartCoroutineAsync(first);
            Assert.True(Moving(counts, 0));
            // A unique start leaves the running one alone.
            CoroutineHelper.StartCoroutineAsync(Spin(counts, 1), true);
            Assert.True(Moving(counts, 0));
            CoroutineHelper.StartCoroutineAsync(Spin(counts, 1));

            Assert.True(CoroutineHelper.HasRoutineAsync(name));
            Assert.Single(CoroutineHelper.GetAsyncRoutinesList());
            Assert.False(Moving(counts, 0));
            Assert.True(Moving(counts, 1));

            // Stopping by name removes the routine from the list, and its counter stops moving.
            CoroutineHelper.StopCoroutineAsync(name);
            Assert.False(CoroutineHelper.HasRoutineAsync(name));
            Assert.False(Moving(counts, 1));
        }

        [Fact]
        public void Async_ARoutineThatEndsByItselfLeavesTheList()
        {
            NewRunner();
            var routine = Steps(new List<int>(), 2);
            CoroutineHelper.StartCoroutineAsync(routine);

            // Frames are advanced until the routine has ended on its own, with a limit of two
            // seconds so the test cannot hang. The assertion fails only if the routine is still
            // listed after that limit.
            var watch = Stopwatch.StartNew();
            while (CoroutineHelper.HasRoutineAsync(routine.ToString()) && watch.ElapsedMilliseconds < 2000)
                Frames(1);

            Assert.False(CoroutineHelper.HasRoutineAsync(routine.ToString()));
        }

        // ---- plain pools and pooled collections ----

        [Fact]
        public void Pool_ReusesFreedInstancesAndPooledCollections()
        {
            // Freeing and getting again returns the same instance. Prepared is 2, one for each
            // Get, and Reset is 1, for the single Free.
            var a = StaticPooler<RuntimeCounted>.Get();
            a.Free();
            var b = StaticPooler<RuntimeCounted>.Get();
            Assert.Same(a, b);
            Assert.Equal(2, b.Prepared);
            Assert.Equal(1, b.Reset);

            // Copies the array into a pooled list that is handed back when the using block ends.
            using (new[] { 3, 1, 3 }.Pool(out List<int> list))
                Assert.Equal(new[] { 3, 1, 3 }, list);

            var five = new List<RuntimeCounted>();
            // Grows the list to five pooled elements. The two past index 2 are saved before the
            // list shrinks back to three. The check that each was reset once shows they were freed
            // to the pool.
            five.FreeOrGetCount(5);
            var extra = five.GetRange(3, 2);
            five.FreeOrGetCount(3);
            Assert.Equal(3, five.Count);
            Assert.All(extra, e => Assert.Equal(1, e.Reset));
        }

        [Fact]
        public void Pool_ProtectedElementIsRecycledOnlyWhenReleased()
        {
            var pooler = new ConcretePooler<RuntimeCounted>(0);
            var x = pooler.Get();

            // While the element is protected, Free neither resets it nor makes it available, so
            // Get returns another instance. Disposing the protection carries out the deferred
            // free: Reset becomes 1 and the next Get returns x.
            using (pooler.Protect(x))
            {
                pooler.Free(x);
                Assert.Equal(0, x.Reset);
                Assert.NotSame(x, pooler.Get());
            }

            Assert.Equal(1, x.Reset);
            Assert.Same(x, pooler.Get());
        }

        [Fact]
        public void Pool_DisabledPoolerAllocatesOnEveryGet()
        {
            var pooler = new ConcretePooler<RuntimeCounted>(0);
            // A disabled pooler allocates on every Get and keeps nothing on Free, so TotalCount
            // stays 0. The finally block re-enables it even when an assertion fails.
            pooler.DebugSetDisabled(true);
            try
            {
                var x = pooler.Get();
                pooler.Free(x);
                Assert.NotSame(x, pooler.Get());
                Assert.Equal(0, pooler.TotalCount);
            }
            finally
            {
                pooler.DebugSetDisabled(false);
            }
        }

        [Fact]
        public void Pool_LogPoolerReportsNewInstancesAndGoesBackToItsPool()
        {
            var pooler = new ConcretePooler<PoolableList<int>>(0);
            // The scope logs one warning when it ends if the pooler created instances during it.
            // Two Gets from an empty pool give "created 2 instances! 0 -> 2!". The second scope
            // creates nothing, so it logs nothing. The unchanged UsedCount shows the LogPooler
            // from that scope went back to its own pool.
            using (LogPooler.Get(pooler, "load", LogType.Warning))
            {
                pooler.Get();
                pooler.Get();
            }
            int used = StaticPooler<LogPooler>.Pool.UsedCount;
            using (LogPooler.Get(pooler, "quiet", LogType.Warning))
            {
            }

            Assert.Equal(new[] { (LogType.Warning, "load | PoolableList<Int32> created 2 instances! 0 -> 2!") }, _logs);
            Assert.Equal(used, StaticPooler<LogPooler>.Pool.UsedCount);
        }

        [Fact]
        public void Pool_CollectionsCopyFilterAndComeBackEmpty()
        {
            var source = new List<int> { 3, 1, 3 };
            HashSet<int> set;
            List<int> matches;
            Dictionary<string, int> dictionary;
            System.Text.StringBuilder builder;
            PoolableWrapper<int> wrapper;
            // Each helper copies or filters into a pooled collection: the hash set drops the
            // duplicate 3, and the filter keeps values over 1, so two threes. When the using
            // blocks end, every collection is returned and cleared. The final asserts read the
            // same objects to show they come back empty.
            using (source.PoolHash(out set))
            using (source.PoolMatches(v => v > 1, out matches))
            using (new Dictionary<string, int> { ["a"] = 1 }.PoolDictionary(out dictionary))
            using (PoolableStringBuilder.Pool(out builder))
            using (wrapper = PoolableWrapper<int>.Pool())
            {
                builder.Append("x");
                wrapper.value = 4;
                Assert.Equal(new HashSet<int> { 3, 1 }, set);
                Assert.Equal(new[] { 3, 3 }, matches);
                Assert.Equal(1, dictionary["a"]);
                Assert.Equal(4, (int)wrapper);
            }

            Assert.Empty(set);
            Assert.Empty(matches);
            Assert.Empty(dictionary);
            Assert.Equal(0, builder.Length);
            Assert.Equal(0, wrapper.value);
        }

        // ---- prefab pools ----

        private static BehaviourPooler<T> PrefabPooler<T>(T prefab, Transform root, Transform storage) where T : MonoBehaviour, IPoolable
        {
            var pooler = new BehaviourPooler<T>(0);
            Set(pooler, "_prefab", prefab);
            Set(pooler, "_root", root);
            Set(pooler, "_storageRoot", storage);
            return pooler;
        }

        [Fact]
        public void PrefabPool_ItemsAndSeparatorsInterleaveAndFreedOnesGoToStorage()
        {
            var prefab = new GameObject("Item").AddComponent<RuntimePooledItem>();
            prefab.Value = 7;
            var separator = new GameObject("Separator").AddComponent<RuntimePooledSeparator>();
            var root = new GameObject("Root").transform;
            var storage = new GameObject("Storage");
            storage.SetActive(false);
            var items = PrefabPooler(prefab, root, storage.transform);
            var separators = PrefabPooler(separator, root, storage.transform);
            var itemList = new List<RuntimePooledItem>();
            var separatorList = new List<RuntimePooledSeparator>();

            // Four items with separators between them give 7 children in alternating order. Item i
            // sits at index 2i and separator i at index 2i + 1. The items are copies of the
            // prefab: each has Value 7, and the prefab itself is not in the list.
            items.FreeOrGetCount(itemList, 4, separators, separatorList);

            Assert.Equal(7, root.childCount);
            for (int i = 0; i < 7; i++)
                Assert.Equal(i % 2 == 1, root.GetChild(i).GetComponent<RuntimePooledSeparator>() != null);
            for (int i = 0; i < 4; i++)
                Assert.Same(itemList[i].transform, root.GetChild(2 * i));
            for (int i = 0; i < 3; i++)
                Assert.Same(separatorList[i].transform, root.GetChild(2 * i + 1));
            Assert.All(itemList, item => Assert.Equal(7, item.Value));
            Assert.DoesNotContain(prefab, itemList);

            var freed = itemList[3];
            // Shrinking to two items leaves item, separator, item, which is 3 children. The freed
            // fourth item is moved under the inactive storage object, so it is inactive in the
            // hierarchy.
            items.FreeOrGetCount(itemList, 2, separators, separatorList);

            Assert.Equal(3, root.childCount);
            Assert.Same(storage.transform, freed.transform.parent);
            Assert.False(freed.gameObject.activeInHierarchy);
        }

        [Fact]
        public void PrefabPool_WithoutStorageFreedItemsAreDeactivatedOrKeptInAPersistentRoot()
        {
            var prefab = new GameObject("Item").AddComponent<RuntimePooledItem>();
            var root = new GameObject("Root").transform;
            // With no storage root, one pooler is set to deactivate freed items and the other to
            // keep them in the persistent scene. The deactivated item stays under the root and is
            // active again when it is taken back out.
            var disabling = PrefabPooler(prefab, root, null);
            Set(disabling, "_disableGameobject", true);
            var persistent = PrefabPooler(prefab, root, null);
            Set(persistent, "_dontDestroyOnLoad", true);

            var hidden = disabling.Get();
            disabling.Free(hidden);
            var kept = persistent.Get();
            persistent.Free(kept);

            Assert.False(hidden.gameObject.activeSelf);
            Assert.Same(root, hidden.transform.parent);
            Assert.Equal("DontDestroyOnLoad", kept.gameObject.scene.name);
            Assert.False(kept.gameObject.activeInHierarchy);
            Assert.Same(hidden, disabling.Get());
            Assert.True(hidden.gameObject.activeSelf);
        }

        [Fact]
        public void PrefabPool_DestroyedElementsAreReplaced()
        {
            var prefab = new GameObject("Item").AddComponent<RuntimePooledItem>();
            var items = PrefabPooler(prefab, new GameObject("Root").transform, null);
            var assets = new ScriptableObjectPooler<RuntimePooledAsset>();
            var item = items.Get();
            var asset = assets.Get();
            items.Free(item);
            assets.Free(asset);

            // Unity destroys objects at the end of the frame, so one frame is advanced before the
            // poolers are used again. Each pooler finds its stored element destroyed, logs the
            // null-poolable message once and hands out a new element, for two messages in total.
            UnityEngine.Object.Destroy(item.gameObject);
            UnityEngine.Object.Destroy(asset);
            Frames(1);

            Assert.NotNull(items.Get());
            Assert.NotNull(assets.Get());
            Assert.Equal(2, _logs.FindAll(l => l.message == "Poolable is null, get a new one").Count);
        }

        [Fact]
        public void PrefabPool_PoolerComponentSpawnsUnderItsRoot()
        {
            var prefab = new GameObject("Cell").AddComponent<PoolableTransform>();
            var root = new GameObject("Cells").transform;
            var component = Add<TransformPoolerComponent>("Spawner");
            Set(component.Pooler, "_prefab", prefab);
            Set(component.Pooler, "_root", root);

            // The component's pooler spawns three cells under the root it was given, and its Items
            // list holds those three.
            component.FreeOrGetCount(3);

            Assert.Equal(3, component.Items.Count);
            Assert.Equal(3, root.childCount);
            Assert.All(component.Items, item => Assert.Same(root, item.transform.parent));
        }

        // ---- interface messaging ----

        [Fact]
        public void Message_OnlyEnabledHandlersRunAndAThrowingOneDoesNotStopTheOthers()
        {
            var go = new GameObject("Target");
            var throwing = go.AddComponent<RuntimePinged>();
            var disabled = go.AddComponent<RuntimePinged>();
            var last = go.AddComponent<RuntimePinged>();
            throwing.Throw = true;
            disabled.enabled = false;

            // Execute calls every enabled handler on the object. The throwing one counts its call,
            // and its exception is logged as an Exception entry instead of reaching the test. The
            // disabled one is skipped. The last one still runs, and its first ping gives the
            // result 10.
            bool sent = InterfaceMessage.Execute<int, IRuntimePing>(go, h => h.Ping(), out int result);

            Assert.True(sent);
            Assert.Equal(new[] { 1, 0, 1 }, new[] { throwing.Count, disabled.Count, last.Count });
            Assert.Equal(10, result);
            Assert.Contains(_logs, l => l.type == LogType.Exception && l.message.Contains("boom"));
        }

        [Fact]
        public void Message_ChildrenAllGetItAndParentsStopAtTheFirstHandlingLevel()
        {
            var root = new GameObject("Root").AddComponent<RuntimePinged>();
            var middle = new GameObject("Middle").AddComponent<RuntimePinged>();
            var leafA = new GameObject("LeafA").AddComponent<RuntimePinged>();
            var leafB = new GameObject("LeafB").AddComponent<RuntimePinged>();
            var hidden = new GameObject("Hidden").AddComponent<RuntimePinged>();
            middle.transform.SetParent(root.transform);
            leafA.transform.SetParent(middle.transform);
            leafB.transform.SetParent(middle.transform);
            hidden.transform.SetParent(root.transform);
            hidden.gameObject.SetActive(false);

            // The transform message reaches the root and every active descendant. The inactive
            // child gets nothing.
            Assert.True(InterfaceMessage.ExecuteInChildren(root.gameObject, TransformInterfaceMessage.TransformChangeHandler));
            // The parent search starts above leafA and stops at Middle, the first level that
            // handles the ping. Root and leafA keep a count of 0.
            Assert.True(leafA.gameObject.ExecuteInParent<IRuntimePing>(h => h.Ping()));

            Assert.Equal(new[] { 1, 1, 1, 1, 0 }, new[] { root.TransformChanges, middle.TransformChanges, leafA.TransformChanges, leafB.TransformChanges, hidden.TransformChanges });
            Assert.Equal(new[] { 0, 1, 0 }, new[] { root.Count, middle.Count, leafA.Count });
        }

        [Fact]
        public void Message_ChildActivationReachesTheDirectParent()
        {
            var parent = new GameObject("Parent").AddComponent<RuntimePinged>();
            var child = new GameObject("Child");
            child.transform.SetParent(parent.transform);
            // The child reports its activation changes to its direct parent: turning it off and on
            // gives 2. The counter is zeroed first so that only these two changes count. The
            // parentless object is deactivated to check that it raises no exception.
            child.AddComponent<OnChildActivationChangedMessage>();
            var lonely = new GameObject("Root").AddComponent<OnChildActivationChangedMessage>();
            parent.ChildChanges = 0;

            child.SetActive(false);
            child.SetActive(true);
            lonely.gameObject.SetActive(false);

            Assert.Equal(2, parent.ChildChanges);
            Assert.DoesNotContain(_logs, l => l.type == LogType.Exception);
        }

        // ---- activation and priority ----

        private static ComponentPriority Priority(PriorityList list, string name, int priority, out RuntimeDummy target)
        {
            // The object is created inactive, so the list, priority and target are filled in
            // before the component first becomes active. It is activated only at the end.
            var go = new GameObject(name);
            go.SetActive(false);
            target = go.AddComponent<RuntimeDummy>();
            var component = go.AddComponent<ComponentPriority>();
            Set(component, "_priorityList", list);
            Set(component, "_priority", priority);
            Set(component, "_activeComponent", target);
            go.SetActive(true);
            return component;
        }

        [Fact]
        public void Priority_OnlyTheHighestEntryIsOnAndTheNextTakesOverWhenItLeaves()
        {
            var list = ScriptableObject.CreateInstance<PriorityList>();
            // Entry A has priority 1 and B has priority 5. Only the higher entry's target is
            // enabled. Disabling B's priority component hands activation back to A's target.
            Priority(list, "A", 1, out var a);
            var b = Priority(list, "B", 5, out var bTarget);

            Assert.False(a.enabled);
            Assert.True(bTarget.enabled);

            b.enabled = false;

            Assert.True(a.enabled);
            Assert.False(bTarget.enabled);
        }

        [Fact]
        public void Activation_ChildrenChainAndPlatformComponentsSetTheirTargets()
        {
            var target = new GameObject("Target");
            var watcher = Add<ActivateGameObjectIfChildren>("Watcher", ("_gameObjects", new List<GameObject> { target }));
            var behaviour = new GameObject("Chained").AddComponent<RuntimeDummy>();
            var chain = Add<BehaviorsChainActivation>("Chain", ("_behaviours", new List<Behaviour> { behaviour }));
            var kept = new GameObject("Kept");
            kept.SetActive(false);
            var doomed = new GameObject("Doomed");
            Add<PlatformActivation>("Standalone", ("_activeInStandalone", true), ("_activeGameObjects", new List<GameObject> { kept }));
            Add<PlatformActivation>("Other", ("_destroyGameObject", true), ("_activeGameObjects", new List<GameObject> { doomed }));

            // The watched target is active only while the watcher has at least one child, and it
            // turns off again when the child is unparented.
            Assert.False(target.activeSelf);
            var child = new GameObject("Child");
            child.transform.SetParent(watcher.transform);
            Assert.True(target.activeSelf);
            child.transform.SetParent(null);
            Assert.False(target.activeSelf);

            Assert.True(behaviour.enabled);
            // Disabling the chain component also disables the behaviours it chains.
            chain.enabled = false;
            Assert.False(behaviour.enabled);

            // The platform components act within a frame. One activates the kept object, and the
            // other destroys its object. The test compares against null, which Unity's equality
            // returns as true once an object is destroyed.
            Frames(1);
            Assert.True(kept.activeSelf);
            Assert.True(doomed == null);
        }

        // ---- tick and time ----

        private static Tick NewTick(float duration)
        {
            // Wraps the duration in a FloatValue asset and passes it as the tick's frame duration.
            var value = ScriptableObject.CreateInstance<FloatValue>();
            Set(value, "_value", duration);
            return Add<Tick>("Tick", ("_frameDuration", value));
        }

        [Fact]
        public void Tick_TenthDurationWithQuarterDeltaGivesTwoTicksInOneFrame()
        {
            NewTick(0.1f);
            int ticks = 0;
            Action onTick = () => ticks++;
            // The handler is registered twice but is called once per tick: a 0.25 s frame over a
            // 0.1 s duration gives 2 whole ticks and 2 calls. The finally block unregisters it,
            // because the registration is static and would otherwise stay after the test.
            Tick.Register(onTick, true);
            Tick.Register(onTick, true);
            try
            {
                int start = Tick.CurrentFrame;
                Frames(1, 0.25f);

                Assert.Equal(2, Tick.CurrentFrame - start);
                Assert.Equal(2, ticks);
            }
            finally
            {
                Tick.Register(onTick, false);
            }
        }

        [Fact]
        public void Tick_DirectorAdvancesByTheFrameDurationOnEachTickOnlyWhilePlaying()
        {
            NewTick(0.1f);
            var asset = ScriptableObject.CreateInstance<StandIn.TimedPlayableAsset>();
            asset.SetDuration(5d);
            var director = new GameObject("Director").AddComponent<PlayableDirector>();
            director.playableAsset = asset;
            director.Play();
            var driver = Add<PlayableDirectorTick>("Driver", ("_director", director));

            // Two ticks of 0.1 advance the director to 0.2, and the driver has switched it to
            // manual updates. A paused director does not advance. A resumed director whose driver
            // is disabled does not advance either.
            Frames(1, 0.25f);
            Assert.Equal(DirectorUpdateMode.Manual, director.timeUpdateMode);
            Assert.Equal(0.2, director.time, 5);

            director.Pause();
            Frames(1, 0.25f);
            Assert.Equal(0.2, director.time, 5);

            director.Resume();
            driver.enabled = false;
            Frames(1, 0.25f);
            Assert.Equal(0.2, director.time, 5);
        }

        [Fact]
        public void Time_FlagsPickTheirClocks()
        {
            // A time scale of 0.5 makes the scaled and unscaled clocks differ. Each flag
            // combination must then match its own Unity clock. The None flag returns the value
            // passed in, 0.02.
            Time.timeScale = 0.5f;
            Frames(4, 0.1f);

            Assert.Equal(Time.fixedUnscaledDeltaTime, (EDeltaTime.FixedTime | EDeltaTime.Unscaled).DeltaTime());
            Assert.Equal(Time.smoothDeltaTime, (EDeltaTime.SmoothTime | EDeltaTime.Unscaled).DeltaTime());
            Assert.Equal(Time.unscaledDeltaTime, EDeltaTime.Unscaled.DeltaTime());
            Assert.Equal(0.02f, EDeltaTime.None.DeltaTime(0.02f));
            Assert.Equal(Time.timeAsDouble, ETime.Time.GetTimeAsDouble());
            Assert.Equal(Time.unscaledTimeAsDouble, ETime.Unscaled.GetTimeAsDouble());
            Assert.NotEqual(Time.timeAsDouble, Time.unscaledTimeAsDouble);
            Assert.Equal(Time.fixedUnscaledTimeAsDouble, ETime.FixedUnscaledTime.GetTimeAsDouble());
            Assert.Equal(Time.realtimeSinceStartupAsDouble, ETime.RealTimeSinceStartup.GetTimeAsDouble());
        }

        [Fact]
        public void Time_SmoothDampModesAndStep()
        {
            // A negative max speed sets the Unscaled flag and is stored as its absolute value, 5.
            // A third argument fixes the delta at 0.02. A plain float converts with the Time flag
            // only. SmoothDeltaTime gives back a copy using SmoothTime. Setting Flags changes
            // which clock DeltaTime reads.
            var unscaled = new SSmoothDamp(0.3f, -5f);
            var fixedStep = new SSmoothDamp(0.3f, 10f, 0.02f);
            SSmoothDamp smooth = 0.3f;
            smooth = smooth.SmoothDeltaTime();
            var changed = new SSmoothDamp(0.3f);
            changed.Flags = EDeltaTime.FixedTime | EDeltaTime.Unscaled;
            Frames(1, 0.1f);

            Assert.Equal(EDeltaTime.Time, new SSmoothDamp(0.3f).Flags);
            Assert.Equal(EDeltaTime.Time | EDeltaTime.Unscaled, unscaled.Flags);
            Assert.Equal(5f, unscaled.MaxSpeed);
            Assert.Equal(0.02f, fixedStep.DeltaTime);
            Assert.Equal(EDeltaTime.SmoothTime, smooth.Flags);
            Assert.Equal(Time.fixedUnscaledDeltaTime, changed.DeltaTime);
            float velocity = 0f;
            // One 0.02 s step from 0 toward 1 with a 0.3 s smooth time gives a small positive
            // value and a positive velocity.
            float stepped = fixedStep.Step(0f, 1f, ref velocity);
            Assert.InRange(stepped, 0.0001f, 0.2f);
            Assert.True(velocity > 0f);
        }

        [Fact]
        public void Framerate_CounterShowsTheRateAndTheCapIsApplied()
        {
            new GameObject("Counter").AddComponent<FPSCounter>();
            Add<SetTargetFPS>("Cap", ("_target", 45));

            // Frames of 0.02 s make the counter show 50 in a label. The cap component sets the
            // target frame rate to 45 and turns off vSync.
            Frames(2, 0.02f);

            Assert.Contains("50", StandIn.GuiDriver.Texts(StandIn.GuiControlKind.Label));
            Assert.Equal(45, Application.targetFrameRate);
            Assert.Equal(0, QualitySettings.vSyncCount);
        }

        // ---- randomness ----

        [Fact]
        public void Random_SameSeedScopesGiveTheSameValueAndRestoreTheOuterState()
        {
            Random.InitState(7);
            var outer = Random.state;
            float first;
            float second;

            // Each scope seeds Random with 42 while it is open and restores the outer state when
            // it is disposed. The two scopes therefore draw the same first value and leave the
            // global state as it was.
            using (new RandomScope(42))
                first = Random.value;
            Assert.Equal(outer, Random.state);
            using (new RandomScope(42))
                second = Random.value;

            Assert.Equal(first, second);
            Assert.Equal(outer, Random.state);
        }

        [Fact]
        public void Random_ThreadAssetSavesAndReloadsItsStream()
        {
            var asset = ScriptableObject.CreateInstance<RandomThreadAsset>();
            asset.InitSeed(42);
            asset.GetRandomSeed();
            var outer = Random.state;

            // The asset keeps its own random stream. Its state is saved after one draw, and a
            // reloaded asset then gives the same next two values. Its draws leave the global
            // Random state untouched.
            string json = asset.Serialize();
            var expected = new[] { asset.GetRandomSeed(), asset.GetRandomSeed() };
            var reloaded = ScriptableObject.CreateInstance<RandomThreadAsset>();
            reloaded.Deserialize(json);

            Assert.Equal(expected, new[] { reloaded.GetRandomSeed(), reloaded.GetRandomSeed() });
            Assert.NotEqual(expected[0], expected[1]);
            Assert.Equal(outer, Random.state);
        }

        [Fact]
        public void Random_HelperPicksAndRanges()
        {
            var counts = new Dictionary<string, int> { ["a"] = 2, ["b"] = 1 };
            var picked = new List<string>();
            var seen = new HashSet<int>();

            // Asking for 5 picks when only 3 are available (a twice, b once) yields 3 picks and
            // uses up every count.
            counts.PickFromAvailablePool(5, picked);
            for (int i = 0; i < 200; i++)
                seen.Add(new Vector2Int(2, 5).RandomRange(true));

            Assert.Equal(3, picked.Count);
            Assert.Equal(2, picked.FindAll(p => p == "a").Count);
            Assert.All(counts.Values, c => Assert.Equal(0, c));
            Assert.Equal(new HashSet<int> { 2, 3, 4, 5 }, seen);
            Assert.False(RandomHelper.Roll100(0));
            Assert.True(RandomHelper.Roll100(100));
        }

        // ---- tweens ----

        [Fact]
        public void Tween_AnchoredPositionEndsExactlyOnTheDestination()
        {
            NewRunner();
            var rect = new GameObject("Rect", typeof(RectTransform)).GetComponent<RectTransform>();
            var destination = new Vector2(10.3f, -7.7f);
            // The curve reaches only 0.5 at its end. The tween still finishes exactly on the
            // destination, which the final assert checks after enough frames to cover 0.35 s.
            var halfway = AnimationCurve.Linear(0f, 0f, 1f, 0.5f);

            var wait = CoroutineHelper.StartCoroutine(rect.LerpAnchoredPosition(0.35f, destination, halfway));
            Frames(2);
            Assert.NotEqual(destination, rect.anchoredPosition);
            Frames(5);

            Assert.False(wait.keepWaiting);
            Assert.Equal(destination, rect.anchoredPosition);
        }

        [Fact]
        public void Tween_SizeWithoutDurationAndTimelineWaitWithItsEarlyAction()
        {
            NewRunner();
            var rect = new GameObject("Rect", typeof(RectTransform)).GetComponent<RectTransform>();
            var asset = ScriptableObject.CreateInstance<StandIn.TimedPlayableAsset>();
            asset.SetDuration(1d);
            var director = new GameObject("Director").AddComponent<PlayableDirector>();
            director.playableAsset = asset;
            director.Play();
            var actions = new List<double>();

            // A zero-duration size tween applies its value inside the start call. The timeline
            // wait calls its action once, 0.3 s before the 1 s end, so at a director time between
            // 0.7 and 0.8. Thirteen 0.1 s frames, 1.3 s in all, carry it past the end.
            CoroutineHelper.StartCoroutine(rect.LerpSizeDelta(0f, new Vector2(30f, 40f)));
            var wait = CoroutineHelper.StartCoroutine(director.WaitForCompletion(() => actions.Add(director.time), 0.3f));
            Assert.Equal(new Vector2(30f, 40f), rect.sizeDelta);

            Frames(5, 0.1f);
            Assert.True(wait.keepWaiting);
            Frames(8, 0.1f);

            Assert.False(wait.keepWaiting);
            Assert.Single(actions);
            Assert.InRange(actions[0], 0.7, 0.8);
        }

        // ---- log capture ----

        [Fact]
        public void Log_WarningInsideAScopeIsCapturedNotPrinted()
        {
            using (var log = LogString.Pool())
            {
                // A scope opened with false captures the warning without printing it, so only the
                // later log reaches _logs. The captured text is compared after removing carriage
                // returns, so line endings do not matter.
                using (log.GetScope(false))
                    Debug.LogWarning("x");
                Debug.Log("after");

                Assert.Single(log.Logs);
                Assert.Equal(LogType.Warning, log.Logs[0].LogType);
                Assert.Equal("Warning\nx\n\n", log.ToString().Replace("\r", string.Empty));
            }

            Assert.Equal(new[] { (LogType.Log, "after") }, _logs);
        }

        [Fact]
        public void Log_ScopesFilterDisableAndPropagate()
        {
            using (var log = LogString.Pool())
            {
                // An Error-level scope filters the warning out, and a disabled scope drops the
                // error. The default capture scope both records and prints its error. Afterwards
                // the logger is enabled again and its filter is back at Log.
                using (new SLogScope(LogType.Error))
                    Debug.LogWarning("filtered");
                using (new SLogScope(false))
                    Debug.LogError("disabled");
                using (log.GetScope())
                    Debug.LogError("both");

                Assert.Equal("both", Assert.Single(log.Logs).Message);
            }

            Assert.Equal(new[] { (LogType.Error, "both") }, _logs);
            Assert.True(Debug.unityLogger.logEnabled);
            Assert.Equal(LogType.Log, Debug.unityLogger.filterLogType);
        }

        // The utility drops its own frame and its caller's, as called from a logging helper.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static List<string> TraceFromHelper() => StackTraceUtility.GetStackTraceStringList();

        [Fact]
        public void Log_EnableFormatAndStackTrace()
        {
            // The format is filled with the object's name for {2} and the frame count, 0, for {1}.
            // With the helper's frame dropped, the first stack entry is this test method.
            Add<DebugLogStringOnEnable>("Logger", ("_type", LogType.Warning), ("_enableFormat", "{2} on at frame {1}"));

            var frames = TraceFromHelper();

            Assert.Contains((LogType.Warning, "Logger on at frame 0"), _logs);
            Assert.Equal("RuntimeTests.Log_EnableFormatAndStackTrace at RuntimeTests.cs:", frames[0]);
        }
    }
}
