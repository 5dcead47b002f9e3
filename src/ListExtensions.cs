/*
 * Extension methods for lists, hash sets and other collections that pick random elements, add and
 * remove with null and duplicate filtering, compare, copy and format contents. Uniform picks draw
 * from UnityEngine.Random unless a System.Random is passed in, and weighted picks go through
 * TryRandom, which sums clamped integer weights and walks them against one draw. Scratch lists
 * come from PoolableList.Pool inside using blocks, so they are disposed when the method returns.
 * Most methods treat a null or empty collection as a normal input and return default, false, zero
 * or -1 rather than indexing it. Several methods build on each other here, such as PopRandom on
 * Random, RemoveOutstideRange on the two range trims and MoveElement on Cycle.
 */
using Rentetor.Tools;
using Rentetor.Tools.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.Pool;



public static partial class ListExtensions
{
    #region RANDOM
    /// <summary>
    /// Get a random object from a list
    /// </summary>
    /// <typeparam name="T"> Type of your list </typeparam>
    /// <param name="list"></param>
    /// <returns></returns>
    public static T Random<T>(this List<T> list)
    {
        // Null or empty gives default(T), so a caller can't tell an empty list from a picked
        // default element.
        if(list.IsNullOrEmpty()) return default(T);
        // With one element the draw is skipped, and the result is the same as Range(0, 1), which
        // can only give 0.
        if(list.Count == 1)   return list[0];
        // The integer overload of UnityEngine.Random.Range excludes its max, so rand stays in
        // 0..Count-1.
        int rand = UnityEngine.Random.Range(0, list.Count);
        return list[rand];
    }

    /// <summary>
    /// pick is chosen exactly as in Random(list), and the returned value is always default.
    /// </summary>
    public static SDisposableDummy Random<T>(this List<T> list, out T pick) {
        pick = Random(list);
        return default;
    }

    /// <summary>
    /// Get a random object from a list
    /// </summary>
    /// <typeparam name="T"> Type of your list </typeparam>
    /// <param name="list"></param>
    /// <returns></returns>
    public static T PopRandom<T>(this List<T> list)
    {
        // The element is chosen first and then removed by value, so with duplicates the first
        // equal entry is removed, which may not be the one at the drawn index.
        T rand = list.Random<T>();
        // On a null list Random already returned default, and the null-conditional call skips the
        // removal.
        list?.Remove(rand);
        return rand;
    }

    public static T RandomExcluding<T>(this List<T> list, T toExclude)
    {
        // Wraps the single value in a pooled list so the list-based overload below does the work,
        // and the pooled list is disposed when this method returns.
        using var _ = PoolableList<T>.Pool(out var exclusions);
        exclusions.Add(toExclude);
        return list.RandomExcluding(exclusions);
    }

    /// <summary>
    /// Collects the indices of allowed elements and draws one of them uniformly. Example: list
    /// [a,b,c,d] with toExclude [b,d] gives goods [0,2], and a draw of 1 from goods returns
    /// list[2], which is c.
    /// </summary>
    public static T RandomExcluding<T>(this List<T> list, List<T> toExclude)
    {
        if(list.IsNullOrEmpty()) return default;
        // With nothing to exclude this is a plain uniform pick.
        if(toExclude.IsNullOrEmpty())
            return list.Random();
        //Get indexes ok
        using var goods = PoolableList<int>.Pool();
        for (int i = 0, count = list.Count; i < count; i++)
        {
            // Contains on toExclude is a linear scan, so the cost is list count times exclusion
            // count.
            if(!toExclude.Contains(list[i]))
                goods.List.Add(i);
        }
        // When every element is excluded the result is default, the same as for an empty list.
        if(goods.List.Count == 0) return default;
        int rand = goods.List.Random<int>();
        return list[rand];
    }
    
    /// <summary>
    /// Same index-collecting approach as the list overload, but an element is dropped when the
    /// predicate returns true for it. A null predicate means no exclusions.
    /// </summary>
    public static T RandomExcluding<T>(this List<T> list, Predicate<T> exclusionCondition)
    {
        if(list.IsNullOrEmpty()) return default;
        if(exclusionCondition == null)
            return list.Random();
        //Get indexes ok
        using var _ = PoolableList<int>.Pool(out var goods);
        for (int i = 0, count = list.Count; i < count; i++)
        {
            if(!exclusionCondition.Invoke(list[i]))
                goods.Add(i);
        }
        if(goods.Count == 0) return default;
        int rand = goods.Random();
        return list[rand];
    }


    /// <summary>
    /// Get a random object from a list, note that you must define the system.random
    /// </summary>
    /// <typeparam name="T"> Type of your list </typeparam>
    /// <param name="list"></param>
    /// <param name="random">system.Random</param>
    /// <returns></returns>
    public static T Random<T>(this List<T> list, System.Random random)
    {
        // The caller owns the System.Random instance, so a fixed seed repeats the same sequence of
        // picks. Next(0, Count) excludes Count, so the index is always valid.
        if(list.IsNullOrEmpty()) return default(T);
        int rand = random.Next(0, list.Count);
        return list[rand];
    }

    /// <summary>
    /// Like Random() but out the index of the collection
    /// </summary>
    public static T Random<T>(this List<T> list, out int index)
    {
        // index is -1 on null or empty input, so callers can tell that case apart from a real pick
        // of a default value.
        if(list.IsNullOrEmpty()) 
        {
            index = -1;
            return default(T);
        }
        index = UnityEngine.Random.Range(0, list.Count);
        return list[index];
    }

    /// <summary>
    /// Like Random() but out the index of the collection, note that you must define the system.random
    /// </summary>
    public static T Random<T>(this List<T> list, System.Random random, out int index)
    {
        // Same contract as the index overload above, but the draw comes from the supplied
        // System.Random.
        if(list.IsNullOrEmpty()) 
        {
            index = -1;
            return default(T);
        }
        index = random.Next(0, list.Count);
        return list[index];
    }

    /// <summary>
    /// Single-pass weighted pick: each item replaces the current result when a draw in [0, temp +
    /// weight] lands at or above the running total temp. Example with weights 1 and 3: the first
    /// item is always taken, then the second replaces it when the draw in [0, 4] is at least 1,
    /// about three times in four. An empty list returns default.
    /// </summary>
    [LObsolete("Try to use the TryRandom API with int weight. We avoid using float weight due to inconsistency in the random")]
    public static T Random<T>(this List<T> enumerable, Func<T, float> weightFunc)
    {
        var temp = 0f;
        var result = default(T);
        foreach (var item in enumerable)
        {
            var weight = weightFunc(item);
            if(UnityEngine.Random.Range(0f, temp + weight) >= temp)
                result = item;
            temp += weight;
        }
        return result;
    }
    
    /// <summary>
    /// Fills picked through FillRandoms and returns the disposable PoolableList that Pool returned
    /// for picked, so picked is used within that value's lifetime.
    /// </summary>
    public static PoolableList<T> PoolRandoms<T>(this List<T> source, int picks, out List<T> picked) {
        var pick = PoolableList<T>.Pool(out picked);
        source.FillRandoms(picks, picked);
        return pick;
    }

    /// <summary>
    /// Draws up to picks distinct elements into picked. Removing each pick from availables keeps it
    /// from being drawn again in later rounds.
    /// </summary>
    public static void FillRandoms<T>(this List<T> source, int picks, List<T> picked) {
        using var _ = source.Pool(out var availables);
        
        // picked may receive fewer than picks items: picking stops once availables runs out, and
        // null items are skipped by AddNotNullNoDuplicate.
        for (int i = 0; i < picks && availables.Count > 0; i++)
        {
            var pick = availables.Random();
            availables.Remove(pick);
            picked.AddNotNullNoDuplicate(pick);
        }
    }
    #endregion

    #region LIST
    /// <summary>
    /// Fisher-Yates shuffle in place: n walks down from the end, and each slot n swaps with a
    /// random slot k in 0..n (Range excludes n + 1). Example with 3 items: slot 2 swaps with one of
    /// 0..2, then slot 1 with one of 0..1. Lists of 0 or 1 items are left as they are.
    /// </summary>
    public static void Shuffle<T>(this List<T> list)
    {
        int n = list.Count;
        while (n > 1) 
        {
            n--;
            int k = UnityEngine.Random.Range(0, n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
    
    /// <summary>
    /// Same shuffle as the generic version, for non-generic IList, with elements handled as object.
    /// </summary>
    public static void Shuffle(this IList list)
    {
        int n = list.Count;
        while (n > 1) 
        {
            n--;
            int k = UnityEngine.Random.Range(0, n + 1);
            object value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    /// <summary>
    /// Plain element swap; both indices must be valid, since the list indexer is used without
    /// checks.
    /// </summary>
    public static void Swap<T>(this List<T> list, int indexA, int indexB)
    {
        var a = list[indexA];
        list[indexA] = list[indexB];
        list[indexB] = a;
    }
    #endregion

    /// <summary>
    /// Passing null as the weight function gives every element weight 1, so these two shortcuts
    /// make uniform picks through the weighted path.
    /// </summary>
    public static bool TryRandomPop<T>(this List<T> list, out T item) => list.TryRandomPop(null, out item);
    public static bool TryRandom<T>(this List<T> list, out T item, out int index) => list.TryRandom(null, out item, out index);

    /// <summary>
    /// Picks through TryRandom and removes by the returned index, so with duplicates the exact
    /// drawn entry is removed. The list is left unchanged when no pick is made.
    /// </summary>
    public static bool TryRandomPop<T>(this List<T> list, Func<T, int> getWeight, out T item)
    {
        if(!list.TryRandom(getWeight, out item, out var index)) return false;
        list.RemoveAt(index);
        return true;
    }
    /// <summary>
    /// Weighted pick with integer weights: each weight is clamped to at least 0 and summed into
    /// acc, then one draw in 0..acc-1 is walked down the weights. Example with weights [2, 0, 3]:
    /// acc is 5, and a draw of 3 becomes 1 after the first entry, stays 1 after the second and goes
    /// negative at the third, so index 2 is returned.
    /// </summary>
    public static bool TryRandom<T>(this List<T> list, Func<T, int> getWeight, out T item, out int index)
    {
        if(list.IsNullOrEmpty())
        {
            item = default;
            index = -1;
            return false;
        }
        // Weights are stored so getWeight runs only once per element, even though the list is
        // walked twice.
        using var _ = PoolableList<int>.Pool(out var weights);
        var count = list.Count;
        var acc = 0;
        for (int i = 0; i < count; i++)
        {
            var weight = getWeight != null? getWeight(list[i]) : 1;
            weight = Mathf.Clamp(weight, 0, int.MaxValue);
            acc += weight;
            weights.Add(weight);
        }
        // When every weight is zero there is nothing to pick, and the result matches the
        // empty-list case.
        if(acc <= 0)
        {
            item = default;
            index = -1;
            return false;
        }
        // RandomRange excludes acc, so value is at most acc - 1 and the walk always reaches a
        // negative value before the end.
        int value = RandomRange(0, acc);
        for (int i = 0; i < count; i++)
        {
            // Weights are clamped at zero, as in acc. An entry with weight 0 (or below) can never
            // make value negative, so it is never picked.
            value -= weights[i];
            if(value < 0)
            {
                item = list[i];
                index = i;
                return true;
            }
        }
        // Reached only if the walk never went below zero.
        item = default;
        index = -1;
        return false;
    }

    /// <summary>
    /// Elements with no key in weights get GetValueOrDefault's 0 and are never picked. A null or
    /// empty dictionary falls back to a uniform pick.
    /// </summary>
    public static bool TryRandomDictionary<T>(this List<T> list, Dictionary<T, int> weights, out T item, out int index) {
        if(weights.IsNullOrEmpty()) 
            return list.TryRandom(out item, out index);
        return list.TryRandom(t => weights.GetValueOrDefault(t), out item, out index);
    }

    /// <summary>
    /// Integer Range, so max is excluded: RandomRange(0, 5) gives 0 to 4.
    /// </summary>
    public static int RandomRange(int min, int max) => UnityEngine.Random.Range(min, max);

    /// <summary>
    /// return if this list is null or empty
    /// </summary>
    public static bool IsNullOrEmpty<T>(this List<T> list) => list == null || list.Count == 0;
    public static bool IsNullOrEmpty(this string str) => string.IsNullOrEmpty(str);
    /// <summary>
    /// Null or empty counts as whitespace. Otherwise the first non-whitespace character returns
    /// false.
    /// </summary>
    public static bool IsNullOrWhitespace(this string str) {
        if(!str.IsNullOrEmpty())
        {
        	for (int i = 0; i < str.Length; i++) 
        	{
        		if(!char.IsWhiteSpace(str[i]))
        			return false;
        	}
        }
        return true;
    }
    /// <summary>
    /// The collection-specific overloads read Count directly rather than enumerating.
    /// </summary>
    public static bool IsNullOrEmpty<T>(this Stack<T> stack) => stack == null || stack.Count == 0;
    public static bool IsNullOrEmpty<T>(this HashSet<T> hashset) => hashset == null || hashset.Count == 0;
    public static bool IsNullOrEmpty<T>(this IReadOnlyList<T> list) => list == null || list.Count == 0;
    public static bool IsNullOrEmpty<T>(this IList<T> list) => list == null || list.Count == 0;
    public static bool IsNullOrEmpty<T>(this ICollection<T> list) => list == null || list.Count == 0;

    /// <summary>
    /// Fallback for plain sequences: it starts a fresh enumerator and reports empty when the first
    /// MoveNext fails.
    /// </summary>
    public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable) => 
        enumerable == null || !enumerable.GetEnumerator().MoveNext();

    /// <summary>
    /// True once any non-null element is found. A list holding only nulls returns false.
    /// </summary>
    public static bool HasElementNotNull<T>(this List<T> list)
    {
        if(list.IsNullOrEmpty()) return false;
        for (int i = 0, count = list.Count; i < count; i++)
        {
            if(list[i] != null) return true;
        }
        return false;
    }

    /// <summary>
    /// Appends up to length items from source starting at start and returns how many were added.
    /// Example: a 5-item source with start 3 and length 10 trims length to 2 and adds items 3 and
    /// 4.
    /// </summary>
    public static int AddRange<T>(this List<T> list, IList<T> source, int start, int length) {
        if(list == null) return 0;
        var sourceLength = source.SafeCount();
        // A start at or past the end adds nothing, and a null source counts as 0 items through
        // SafeCount.
        if(start >= sourceLength) return 0;
        length = Mathf.Min(length, sourceLength - start);
        for (int index = start; index < start+length; index++)
        {
            list.Add(source[index]);
        }
        return length;
    }

    /// <summary>
    /// Contains makes each add a linear scan, so building a list this way costs quadratic time.
    /// </summary>
    public static void AddNotNullNoDuplicate<T>(this List<T> list, T element)
    {
        if(list == null || element == null || list.Contains(element)) return;
        list.Add(element);
    }

    /// <summary>
    /// Like AddNotNullNoDuplicate, but the null check goes through IsNull(), restricted to
    /// UnityEngine.Object types.
    /// </summary>
    public static void UnityAddNotNullNoDuplicate<T>(this List<T> list, T element) where T : UnityEngine.Object
    {
        if (list == null || element.IsNull() || list.Contains(element)) return;
        list.Add(element);
    }

    /// <summary>
    /// Each element goes through AddNotNullNoDuplicate, so nulls and values already in list,
    /// including repeats within range, are skipped.
    /// </summary>
    public static void AddRangeNotNullNoDuplicate<T>(this List<T> list, List<T> range)
    {
        if(range == null || range.Count == 0) return;
        foreach(var e in range)
            list.AddNotNullNoDuplicate(e);
    }

    public static void AddRangeNotNullNoDuplicate<T>(this List<T> list, T[] range)
    {
        if (range == null || range.Length == 0) return;
        foreach (var e in range)
            list.AddNotNullNoDuplicate(e);
    }

    public static void AddRangeNotNullNoDuplicate<T>(this List<T> list, IEnumerable<T> range)
    {
        if(range == null) return;
        foreach(var e in range)
            list.AddNotNullNoDuplicate(e);
    }

    public static void AddRangeNotNullNoDuplicate<T>(this List<T> list, HashSet<T> range)
    {
        if(range == null) return;
        foreach(var e in range)
            list.AddNotNullNoDuplicate(e);
    }

    /// <summary>
    /// toggle true adds element if it is absent, and toggle false removes it if present. The result
    /// is true only when the list actually changed. The test (index &lt; 0) != toggle returns early
    /// when the list already matches the requested state.
    /// </summary>
    public static bool RegisterElement<T>(this List<T> list, T element, bool toggle)
    {
        if(list == null) return false;
        var index = list.IndexOf(element);
        if ((index < 0) != toggle) return false;
        if(toggle)
        {
            list.Add(element);
            return true;
        }
        list.RemoveAt(index);
        return true;
    }

    /// <summary>
    /// Same add-or-remove contract for any ICollection. The removal path returns Remove's own
    /// result, which is false when the element was absent.
    /// </summary>
    public static bool RegisterElement<T>(this ICollection<T> list, T element, bool toggle)
    {
        if(list == null) return false;
        if(!toggle) return list.Remove(element);
        if(list.Contains(element)) return false;
        list.Add(element);
        return true;
    }

    #region REMOVE
    public static bool RemoveLast<T>(this List<T> list, T item) => list.RemoveLast(item, out _);

    /// <summary>
    /// index is reset to -1 before the null check, so it is -1 on every false return. The last
    /// occurrence is removed, not the first.
    /// </summary>
    public static bool RemoveLast<T>(this List<T> list, T item, out int index)
    {
        index = -1;
        if(list == null) return false;
        index = list.LastIndexOf(item);
        if(index < 0) return false;
        list.RemoveAt(index);
        return true;
    }
    public static void RemoveLast<T>(this List<T> list)
    {
        list.RemoveAndGetLast();
    }

    /// <summary>
    /// Removes from the end, so no elements shift. Null or empty gives default.
    /// </summary>
    public static T RemoveAndGetLast<T>(this List<T> list)
    {
        if(list == null) return default;

        var count = list.Count;
        if(count == 0) return default;

        var item = list[count-1];
        list.RemoveAt(count-1);

        return item;
    }

    /// <summary>
    /// Only null or empty input is guarded; index is passed to the indexer as is.
    /// </summary>
    public static T RemoveAtAndGet<T>(this List<T> list, int index)
    {
        if(list.IsNullOrEmpty()) return default;
        var item = list[index];
        list.RemoveAt(index);
        return item;
    }

    /// <summary>
    /// Removes every element equal to item in one pass and returns how many were removed. The first
    /// loop finds the first match at i; then j skips matches and copies kept elements down to i,
    /// and the tail is cut once. Example: [a,x,b,x,c] with x gives i=1, copies b and c down, and
    /// removes 2 items to leave [a,b,c].
    /// </summary>
    public static int RemoveAll<T>(this List<T> list, T item)
    {
        if(list.IsNullOrEmpty())
            return 0;

        int count = list.Count;
        int i = 0;
        while(i < count && !(item).SafeEquals(list[i])) {
            i++;
        }

        // No match means nothing to compact.
        if(i >= count) return 0;
        
        int j = i + 1;
        while (j < count)
        {
            while(j < count && item.SafeEquals(list[j]))
            {
                j++;
            }

            if(j < count)
                list[i++] = list[j++];
        }

        // After compaction i counts the kept elements, so everything from i on is leftover tail.
        int numElementsToRemove = count - i;
        list.RemoveRange(i, numElementsToRemove);

        return numElementsToRemove;
    }
    
    /// <summary>
    /// Resolves the element to its first index and defers to the index overload. An element that
    /// isn't found gives index -1.
    /// </summary>
    public static void RemoveAllAfterElement<T>(this List<T> list, T element, bool removeElement = false)
    {
        if(list.IsNullOrEmpty())
            return;

        var index = list.IndexOf(element);

        list.RemoveAllAfterElement(index, removeElement);
    }
    /// <summary>
    /// Keeps elements before index, and keeps index itself unless removeElement is true. Example on
    /// 5 items: index 2 with removeElement false keeps 0..2, and with true keeps 0..1.
    /// </summary>
    public static void RemoveAllAfterElement<T>(this List<T> list, int index, bool removeElement = false)
    {
        if(list.IsNullOrEmpty())
            return;

        // The increment turns the cut point into the first index to remove when the element itself
        // is kept.
        if(!removeElement) ++index;
        // A cut point of 0 or less removes everything.
        if(index <= 0) {
            list.Clear();
            return;
        }

        var count = list.Count;
        if(index >= count) return;

        list.RemoveRange(index, count - index);
    }

    /// <summary>
    /// Removes the elements before the first match of element, and the match too when removeElement
    /// is true. Without a match the list is unchanged.
    /// </summary>
    public static void RemoveAllBeforeElement<T>(this List<T> list, T element, bool removeElement)
    {
        if(list.IsNullOrEmpty())
            return;
        
        var index = list.IndexOf(element);
        if(index < 0)
            return;

        var length = removeElement? index + 1 : index;

        list.RemoveRange(0, length);
    }

    /// <summary>
    /// Index-based counterpart: removes the first index items, or index + 1 when removeElement is
    /// true.
    /// </summary>
    public static void RemoveAllBeforeElement<T>(this List<T> list, int index, bool removeElement)
    {
        if(list.IsNullOrEmpty())
            return;

        // Removing the element moves the count of removed items up by one. Example: index 3 with
        // removeElement false removes the first 3 items, as the element-based overload does.
        if(removeElement) ++index;
        // A negative count leaves the list unchanged.
        if(index < 0)
            return;

        var count = list.Count;
        // Reaching or passing Count removes everything, which RemoveRange would reject.
        if(index >= count) {
            list.Clear();
            return;
        }

        list.RemoveRange(0, index); 
    }

    /// <summary>
    /// Keeps only items startIndex..endIndex inclusive. Example on 6 items with 1 and 3: the first
    /// call keeps 0..3, the second removes item 0, leaving the original items 1 to 3.
    /// </summary>
    public static void RemoveOutstideRange<T>(this List<T> list, int startIndex, int endIndex)
    {
        // Order matters: the tail is trimmed first so the indices before it still point to the
        // same items. The second call relies on the fact that startIndex items sit before
        // startIndex.
        list.RemoveAllAfterElement(endIndex);
        list.RemoveAllBeforeElement(startIndex, false);
    }

    /// <summary>
    /// Removes one occurrence per entry of toRemove, so an element present twice in list needs two
    /// entries to vanish fully.
    /// </summary>
    public static void RemoveRange<T>(this List<T> list, List<T> toRemove)
    {
        foreach(var e in toRemove)
            list.Remove(e);
    }

    /// <summary>
    /// Removes the first occurrence and reports whether anything was removed. Null or empty lists
    /// return false.
    /// </summary>
    public static bool TryRemove<T>(this List<T> list, T item) {
        if(list.IsNullOrEmpty()) return false;
        int index = list.IndexOf(item);
        if (index < 0) {
            return false;
        }
        list.RemoveAt(index);
        return true;
    }

    /// <summary>
    /// Same one-occurrence-per-entry behaviour as the List overload, for any sequence.
    /// </summary>
    public static void RemoveRange<T>(this List<T> list, IEnumerable<T> toRemove) {
        foreach(var e in toRemove)
            list.Remove(e);
    }

    #endregion

    #region MOVE

    /// <summary>
    /// Moves element one slot toward the start when up is true, and toward the end otherwise,
    /// wrapping at the ends. Example: [a,b,c] moving c down gives target 0 and [c,a,b]; moving a up
    /// gives target 2, and after removal 2 equals Count, so a is appended for [b,c,a].
    /// </summary>
    public static void MoveElement<T>(this List<T> list, T element, bool up)
    {
        if(list.IsNullOrEmpty() || list.Count == 1 || !list.Contains(element)) return;
        var index = list.IndexOf(element);
        if(index < 0) return;

        // The target index is computed before removal, and Cycle maps up to the previous index.
        index = list.Cycle(index, up);
        list.Remove(element);

        // Insert can take index == Count, but this branch covers that case with Add.
        if(index >= list.Count)
        {
            list.Add(element);
            return;
        }
        list.Insert(index, element);
    }
    #endregion

    /// <summary>
    /// Steps one index back or forward with wrap-around. Example with 4 items: previous from 0
    /// gives 3, and next from 3 gives 0. Empty gives -1, and a single item always gives 0.
    /// </summary>
    public static int Cycle<T>(this List<T> list, int index, bool previous)
    {
        if(list.IsNullOrEmpty())
            return -1;
        if(list.Count == 1) return 0;
        index = previous? index - 1 : index + 1;
        if(index >= list.Count)
            index = 0;
        else if (index < 0)
            index = list.Count - 1;
        return index;
    }

    /// <summary>
    /// Value form of Cycle: it looks up item, steps and returns the neighbour. An item not in the
    /// list gives -1, so next returns the first element and previous the last.
    /// </summary>
    public static T Cycle<T>(this List<T> list, T item, bool previous)
    {
        if(list.IsNullOrEmpty())
            return default;
        if(list.Count == 1) return item;
        var index = list.IndexOf(item);
        index = previous? index - 1 : index + 1;
        if(index >= list.Count)
            index = 0;
        else if (index < 0)
            index = list.Count - 1;
        return list[index];
    }

    /// <summary>
    /// Unlike Cycle there is no wrap: the last element, or an item not in the list, gives default.
    /// </summary>
    public static T Next<T>(this List<T> list, T item)
    {
        if(list.IsNullOrEmpty()) return default;
        var index = list.IndexOf(item);
        if(index < 0) return default;
        return list.SafeGetWithDefault(index+1);
    }

    /// <summary>
    /// Equal when both are null or empty, or when counts match and each position holds equal values
    /// under SafeEquals.
    /// </summary>
    public static bool IdenticalInOrder<T>(this List<T> list, List<T> compare)
    {
        if(list.IsNullOrEmpty() && compare.IsNullOrEmpty()) return true;
        if(list.SafeCount() != compare.SafeCount()) return false;
        for (int i = 0, count = list.Count; i < count; i++)
        {
            if(!list[i].SafeEquals(compare[i])) return false;
        }
        return true;
    }

    /// <summary>
    /// Order-insensitive comparison: counts must match and each element of list is looked up in
    /// compare with Contains.
    /// </summary>
    public static bool Identical<T>(this List<T> list, List<T> compare)
    {
        if(list.IsNullOrEmpty() && compare.IsNullOrEmpty()) return true;
        if(list.SafeCount() != compare.SafeCount()) return false;
        for (int i = 0, count = list.Count; i < count; i++)
        {
            if(!compare.Contains(list[i])) return false;
        }
        return true;
    }
    
    public static bool Identical<T>(this IList<T> list, IList<T> compare)
    {
        if(list.IsNullOrEmpty() && compare.IsNullOrEmpty()) return true;
        if(list.SafeCount() != compare.SafeCount()) return false;
        for (int i = 0, count = list.Count; i < count; i++)
        {
            if(!compare.Contains(list[i])) return false;
        }
        return true;
    }

    /// <summary>
    /// The mixed null-or-empty test returns false when exactly one side has content, which also
    /// keeps the Count reads below off a null.
    /// </summary>
    public static bool Identical<T>(this List<T> list, HashSet<T> compare)
    {
        if(list.IsNullOrEmpty() && compare.IsNullOrEmpty()) return true;
        if(list.IsNullOrEmpty() && !compare.IsNullOrEmpty() || compare.IsNullOrEmpty() && !list.IsNullOrEmpty()) return false;
        if(list.Count != compare.Count) return false;
        for (int i = 0, count = list.Count; i < count; i++)
        {
            if(!compare.Contains(list[i])) return false;
        }
        return true;
    }

    /// <summary>
    /// Same order-insensitive check against an array, looking each array element up in list.
    /// </summary>
    public static bool Identical<T>(this List<T> list, T[] compare)
    {
        if(list.IsNullOrEmpty() && ArrayExtensions.IsNullOrEmpty(compare)) return true;
        if(list.IsNullOrEmpty() && !ArrayExtensions.IsNullOrEmpty(compare) || ArrayExtensions.IsNullOrEmpty(compare) && !list.IsNullOrEmpty()) return false;
        if(list.Count != compare.Length) return false;
        for (int i = 0, count = compare.Length; i < count; i++)
        {
            if(!list.Contains(compare[i])) return false;
        }
        return true;
    }

    /// <summary>
    /// Makes list1 a copy of list2's contents in order and returns it. The returned list is the one
    /// to keep, since a null list1 is replaced by a new list.
    /// </summary>
    public static List<T> Synchronize<T>(this List<T> list1, IList<T> list2)
    {
        // Same reference: clearing first would empty the shared list before the copy, so it
        // returns at once.
        if(list1 == list2) return list1;
        // A null source empties list1 instead of nulling it.
        if(list2 == null)
        {
            if(list1 == null) return null;
            list1.Clear();
            return list1;
        }
        if(list1 == null) list1 = new(list2.Count);
        list1.Clear();
        list1.AddRange(list2);
        return list1;
    }

    /// <summary>
    /// Copies the set's contents into list1, in the set's enumeration order.
    /// </summary>
    public static List<T> Synchronize<T>(this List<T> list1, HashSet<T> list2)
    {
        if(list2 == null)
        {
            if(list1 == null) return null;
            list1.Clear();
            return list1;
        }
        if(list1 == null) list1 = new(list2.Count);
        list1.Clear();
        list1.AddRange(list2);
        return list1;
    }
    
    #region GET & ACQUIRES
    /// <summary>
    /// Clamps index into range instead of failing. Example with 3 items: -2 returns the first item
    /// and 7 returns the last.
    /// </summary>
    public static T SafeGet<T>(this IList<T> list, int index)
    {
        if(list.IsNullOrEmpty()) return default;
        if(index < 0) return list[0];
        if(index >= list.Count) return list[list.Count - 1];
        return list[index];
    }
    public static T SafeGetWithDefault<T>(this IList<T> list, int index) => list.SafeGetWithDefault(index, default);
    /// <summary>
    /// Out-of-range or negative indices return defaultValue rather than clamping as SafeGet does.
    /// </summary>
    public static T SafeGetWithDefault<T>(this IList<T> list, int index, T defaultValue)
    {
        if(list.IsNullOrEmpty() || index < 0 || index >= list.Count)
            return defaultValue;
        return list[index];
    }
    public static T SafeGetWithDefault<T>(this IReadOnlyList<T> list, int index) => list.SafeGetWithDefault(index, default);
    public static T SafeGetWithDefault<T>(this IReadOnlyList<T> list, int index, T defaultValue)
    {
        if(list.IsNullOrEmpty() || index < 0 || index >= list.Count)
            return defaultValue;
        return list[index];
    }
    /// <summary>
    /// List overload of the clamping SafeGet, using Last() for the upper end.
    /// </summary>
    public static T SafeGet<T>(this List<T> list, int index)
    {
        if(list.IsNullOrEmpty()) return default;
        if(index < 0) return list[0];
        if(index >= list.Count) return list.Last();
        return list[index];
    }
    public static T SafeGetWithDefault<T>(this List<T> list, int index) => list.SafeGetWithDefault(index, default);
    public static T SafeGetWithDefault<T>(this List<T> list, int index, T defaultValue)
    {
        if(list.IsNullOrEmpty() || index < 0 || index >= list.Count)
            return defaultValue;
        return list[index];
    }

    /// <summary>
    /// Bounds-checked read: false with default when index is outside 0..Count-1 or the list is null
    /// or empty.
    /// </summary>
    public static bool TryGet<T>(this List<T> list, int index, out T value) {
        if(list.IsNullOrEmpty() || index < 0 || index >= list.Count) {
            value = default;
            return false;
        }
        value = list[index];
        return true;
    }

    /// <summary>
    /// Every element already has type U, so the is-test only rejects null, and this returns the
    /// first non-null element.
    /// </summary>
    public static bool TryGet<U, V>(this V collection, out U value) where V : IEnumerable<U> {
        using var enumerator = collection.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if(enumerator.Current is U) {
                value = enumerator.Current;
                return true;
            }
        }
        value = default;
        return false;
    }

    /// <summary>
    /// Returns the first element whose runtime type is V, cast down from U.
    /// </summary>
    public static bool TryGet<U, V>(this IEnumerable<U> collection, out V value) where V : U {
        if(collection.IsNullOrEmpty()) {
            value = default;
            return false;
        }
        foreach(var c in collection) {
            if(c is V) {
                value = (V)c;
                return true;
            }
        }
        value = default;
        return false;
    }
    
    /// <summary>
    /// Casts and removes U entries to shove into V collection<br/>
    /// Should be used for stripping down MonoBehaviour lists or simple unboxing (from U -> V).<br/>
    /// Indexes for U entries are ignored.
    /// </summary>
    public static void FillCast<U, V>(this IEnumerable<U> entries, ICollection<V> collection)
    => collection.AddRangeCast(entries);

    /// <summary>
    /// Fills list with the cast entries and returns the PoolableList that Pool returned for list,
    /// so list is used within that value's lifetime.
    /// </summary>
    public static PoolableList<V> PoolCast<U, V>(this IEnumerable<U> entries, out List<V> list) {
        var pool = PoolableList<V>.Pool(out list);
        list.AddRangeCast(entries);
        return pool;
    }

    public static bool TryFind<T>(this List<T> list, Predicate<T> predicate, out T result)
    {
        // FindIndex runs the predicate in order, so the first match wins.
        var index = list.FindIndex(predicate);
        result = index < 0 ? default : list[index];

        // A found element that is itself null still reports false.
        if (index < 0 || result == null)
            return false;
        return true;
    }

    public static T Last<T>(this List<T> list)
    {
        if(list.IsNullOrEmpty()) return default;
        return list[list.Count-1];
    }
    /// <summary>
    /// Wraps index by the list length. Example with 3 items: 7 gives 7 % 3 = 1.
    /// </summary>
    public static T GetModulo<T>(this List<T> list, int index) {
        if(list.IsNullOrEmpty()) return default;
        index %= list.Count;
        return list[index];
    }
    #endregion

    /// <summary>
    /// Appends items that pass predicate, skipping nulls and items already in validItems. A null
    /// argument or empty source does nothing.
    /// </summary>
    public static void FillValidItems<T>(this List<T> list, Predicate<T> predicate, List<T> validItems)
    {
        if(predicate == null || list.IsNullOrEmpty() || validItems == null) return;
        foreach (var item in list)
        {
            if(predicate(item))
                validItems.AddNotNullNoDuplicate(item);
        }
    }

    //Safe Contains, can be applied to null lists
    public static bool SafeContains<T>(this IList<T> list, T item) => !list.IsNullOrEmpty() && list.Contains(item);
    /// <summary>
    /// Matches use the given StringComparison, so with OrdinalIgnoreCase "Abc" matches "abc".
    /// </summary>
    public static bool SafeContains(this List<string> list, string item, StringComparison comparison) {
        foreach (var entry in list)
        {
            if(entry.Equals(item, comparison)) return true;
        }
        return false;
    }
    public static bool SafeContains(this IEnumerable<string> list, string item, StringComparison comparison) {
        foreach (var entry in list)
        {
            if(entry.Equals(item, comparison)) return true;
        }
        return false;
    }
    /// <summary>
    /// Null counts as 0, which lets the comparison methods here compare counts before checking for
    /// null.
    /// </summary>
    public static int SafeCount<T>(this List<T> list) {
        if(list == null) return 0;
        return list.Count;
    } 
    public static int SafeCount<T>(this IReadOnlyList<T> list) {
        if(list == null) return 0;
        return list.Count;
    } 

    #region ARRAYS
    /// <summary>
    /// A null list gives the shared empty array rather than null.
    /// </summary>
    public static T[] SafeToArray<T>(this List<T> list) => list == null? Array.Empty<T>() : list.ToArray();
    #endregion

    /// <summary>
    /// Resizes the list size, element will be used to fill everything that once wasin the list, and if going upper
    /// that the actual size of the list, all new spots in the list will use the element provided.
    /// If element is let to default, it will null (or false for bools directly) all entries in the list
    /// </summary>
    /// <param name="list"></param>
    /// <param name="size"></param>
    /// <param name="element"></param>
    /// <typeparam name="T"></typeparam>
    public static void Resize<T>(this List<T> list, int size, T element = default)
    {
        // Only the appended slots receive element; existing entries keep their values. Shrinking
        // cuts the tail from size on.
        var currentSize = list.Count;
        if(size == currentSize) return;

        if(size < currentSize)
        {
            list.RemoveRange(size, currentSize - size);
            return;
        }
        
        //We will need to add objects, prevent List.Add() to resize multiple times marginally
        list.SafeMinCapacity(size);
        
        for (int i = currentSize; i < size; i++)
            list.Add(element);
    }
    
    #region DEBUG

    /// <summary>
    /// Check for duplicate values
    /// </summary>
    public static bool HasUniqueValues<T>(this List<T> list)
    {
        // Each pair is checked once, with j starting after i, and the first equal pair returns
        // false. Lists of 0 or 1 items are unique.
        for (int i = 0; i < list.Count - 1; i++) {
            for (int j = i + 1; j < list.Count; j++) {
                // O(n²) comparison. Null elements are allowed.
                if(EqualityComparer<T>.Default.Equals(list[i], list[j]))
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Joins elements with separator between them but not after the last. Null elements print as
    /// "NULL" and toString replaces ToString for the others. Example: [1, null, 3] with "," gives
    /// "1,NULL,3". Empty input returns resultIfEmpty, or an empty string when that is null.
    /// </summary>
    public static string ConcatToString<T>(this List<T> list, string separator, string resultIfEmpty = null, Func<T, string> toString = null) {
        if(list.IsNullOrEmpty()) return resultIfEmpty ?? string.Empty;
        string result = string.Empty;
        for (int i = 0, count = list.Count; i < count; i++)
        {
            var e = list[i];
            if(e == null) result += "NULL";
            else if (toString != null)
                result += toString(e);
            else
                result += e.ToString();
            if(i < count - 1) result += separator;
        }
        return result;
    }

    /// <summary>
    /// True only for an index inside 0..Count-1 of a non-empty list.
    /// </summary>
    public static bool InRange<T>(this List<T> list, int index)
    {
        if(list.IsNullOrEmpty()) return false;
        return index >= 0 && index < list.Count;
    }
    #endregion

    /// <summary>
    /// True when every element of list2 is in list1. An empty list2 returns false rather than true.
    /// </summary>
    public static bool Contains<T>(this List<T> list1, List<T> list2)
    {
        if(list1.IsNullOrEmpty() || list2.IsNullOrEmpty()) return false;
        foreach (var e in list2)
        {
            if(!list1.Contains(e)) return false;
        }
        return true;
    }
    
    /// <summary>
    /// True on the first element of list2 found in list1. Empty inputs return false.
    /// </summary>
    public static bool ContainsAny<T>(this List<T> list1, List<T> list2)
    {
        if(list1.IsNullOrEmpty() || list2.IsNullOrEmpty()) return false;
        foreach (var e in list2)
        {
            if(list1.Contains(e)) return true;
        }
        return false;
    }

    public static bool ContainsAny<T>(this HashSet<T> list1, List<T> list2)
    {
        if(list1.IsNullOrEmpty() || list2.IsNullOrEmpty()) return false;
        foreach (var e in list2)
        {
            if(list1.Contains(e)) return true;
        }
        return false;
    }

    /// <summary>
    /// Clamps index to 0..Count; Count appends, so any index is accepted.
    /// </summary>
    public static void SafeInsert<T>(this List<T> list, int index, T item)
    {
        if(list == null) return;
        index = Mathf.Clamp(index, 0, list.Count);
        list.Insert(index, item);
    }

    /// <summary>
    /// Keeps only the elements also present in other. An empty or null other clears list, and the
    /// loop then sees no elements, so other is never read.
    /// </summary>
    public static void IntersectWith<T>(this List<T> list, List<T> other) {
        if(list == null) return;
        if(other.IsNullOrEmpty()) list.Clear();
        // The loop runs backwards so RemoveAt doesn't shift the elements still to be visited.
        for (int i = list.Count - 1; i >= 0; --i)
        {
            if(!other.Contains(list[i])) 
                list.RemoveAt(i);
        }
    }

    /// <summary>
    /// Stops at the first shared element. A null list or an empty other gives false.
    /// </summary>
    public static bool AnyIntersectionWith<T>(this List<T> list, List<T> other) {
        if(list == null || other.IsNullOrEmpty()) return false;
        foreach (var item in list)
        {
            if(other.Contains(item)) return true;
        }
        return false;
    }

    /// <summary>
    /// Removes the first occurrence if present and adds the item otherwise, so repeated calls flip
    /// membership.
    /// </summary>
    public static void Toggle<T>(this List<T> list, T item) {
        if(list == null) return;
        if(list.Contains(item))
            list.Remove(item);
        else
            list.Add(item);
    }

    /// <summary>
    /// Returns how many items were new, since HashSet.Add returns false for ones already in the
    /// set.
    /// </summary>
    public static int AddRange<T>(this HashSet<T> list, HashSet<T> range)
    {
        if(list == null || range == null) return 0;
        int result = 0;
        foreach(var item in range) {
            if(list.Add(item))
                result++;
        }
        return result;
    }

    public static int AddRange<T, K>(this HashSet<T> list, Dictionary<K,T>.ValueCollection range)
    {
        if(list == null || range == null) return 0;
        int result = 0;
        foreach(var item in range) {
            if(list.Add(item))
                result++;
        }
        return result;
    }

    /// <summary>
    /// range goes through Safe() before iteration, where the set overloads check range for null
    /// themselves.
    /// </summary>
    public static int AddRange<T>(this HashSet<T> list, IEnumerable<T> range) {
        if(list == null) return 0;
        int result = 0;
        foreach(var item in range.Safe()) {
            if(list.Add(item))
                result++;
        }
        return result;
    }

    /// <summary>
    /// Like AddRange but null items are skipped through AddNotNull, and only newly added items are
    /// counted.
    /// </summary>
    public static int AddRangeNotNull<T>(this HashSet<T> list, IEnumerable<T> range) {
        if(list == null) return 0;
        int result = 0;
        foreach(var item in range.Safe()) {
            if(list.AddNotNull(item))
                result++;
        }
        return result;
    }

    public static int AddRange<T>(this HashSet<T> list, ICollection<T> range) {
        if(list == null) return 0;
        int result = 0;
        foreach(var item in range.Safe()) {
            if(list.Add(item))
                result++;
        }
        return result;
    }

    public static int AddRange<T>(this HashSet<T> list, List<T> range) {
        if(list == null || range == null) return 0;
        int result = 0;
        foreach(var item in range) {
            if(list.Add(item))
                result++;
        }
        return result;
    }

    public static int AddRangeNotNull<T>(this HashSet<T> list, ICollection<T> range) {
        if(list == null) return 0;
        int result = 0;
        foreach(var item in range.Safe()) {
            if(list.AddNotNull(item))
                result++;
        }
        return result;
    }
    
    public static int AddRangeNotNull<T>(this HashSet<T> list, List<T> range) {
        if(list == null) return 0;
        int result = 0;
        foreach(var item in range.Safe()) {
            if(list.AddNotNull(item))
                result++;
        }
        return result;
    }
    public static int AddRangeNotNull<T>(this HashSet<T> list, HashSet<T> range) {
        if(list == null || range == null) return 0;
        int result = 0;
        foreach(var item in range) {
            if(list.AddNotNull(item))
                result++;
        }
        return result;
    }

    public static int AddRangeNotNull<T, K>(this HashSet<T> list, Dictionary<K,T>.ValueCollection range) {
        if(list == null) return 0;
        int result = 0;
        foreach(var item in range.Safe()) {
            if(list.AddNotNull(item))
                result++;
        }
        return result;
    }

    /// <summary>
    /// False for a null set, a null element or an element already in the set.
    /// </summary>
    public static bool AddNotNull<T>(this HashSet<T> list, T element)
    {
        if(list == null || element == null)
            return false;
        return list.Add(element);
    }

    /// <summary>
    /// Returns how many items were actually in the set and removed.
    /// </summary>
    public static int RemoveRange<T>(this HashSet<T> list, IEnumerable<T> range) {
        if(list == null || range == null) return 0;
        int result = 0;
        foreach(var item in range) {
            if(list.Remove(item))
                result++;
        }
        return result;
    }

    public static int RemoveRange<T>(this HashSet<T> list, ICollection<T> range) {
        if(list == null || range == null) return 0;
        int result = 0;
        foreach(var item in range) {
            if(list.Remove(item))
                result++;
        }
        return result;
    }

    public static int RemoveRange<T>(this HashSet<T> list, HashSet<T> range) {
        if(list == null || range == null) return 0;
        int result = 0;
        foreach(var item in range) {
            if(list.Remove(item))
                result++;
        }
        return result;
    }

    /// <summary>
    /// Both obsolete wrappers forward to the HashSet methods, because a set already rejects
    /// duplicates.
    /// </summary>
    [Obsolete("Use AddRangeNotNull instead")]
    public static void AddRangeNotNullNoDuplicate<T>(this HashSet<T> list, List<T> range) => list.AddRangeNotNull(range);
    [Obsolete("Use AddNotNull instead")]
    public static void AddNotNullNoDuplicate<T>(this HashSet<T> list, T element) => list.AddNotNull(element);

    /// <summary>
    /// Counts are compared first, then every item of list must be in compare. Once the counts
    /// match, a null on either side returns false.
    /// </summary>
    public static bool Identical<T>(this HashSet<T> list, HashSet<T> compare) {
        if(list.SafeCount() != compare.SafeCount()) return false;
        if(list == null || compare == null) return false;
        foreach(var item in list) {
            if(!compare.Contains(item)) return false;
        }
        return true;
    }

    /// <summary>
    /// With equal counts and every set item found in compare the result is true. Null sides count
    /// as 0 through SafeCount.
    /// </summary>
    public static bool Identical<T>(this HashSet<T> list, ICollection<T> compare) {
        if(list.SafeCount() != compare.SafeCount()) return false;
        foreach(var item in list.Safe()) {
            if(!compare.Contains(item)) return false;
        }
        return true;
    }

    #region SYNCHRONIZE
    /// <summary>
    /// Clears list1 and refills it from list2, so duplicates in list2 collapse and the set may end
    /// up smaller than the list. A null list1 is replaced by a new set that is returned.
    /// </summary>
    public static HashSet<T> Synchronize<T>(this HashSet<T> list1, IList<T> list2)
    {
        if(list2 == null)
        {
            if(list1 == null) return null;
            list1.Clear();
            return list1;
        }
        if(list1 == null) list1 = new();
        list1.Clear();
        foreach(var entry in list2)
            list1.Add(entry);
        return list1;
    }

    public static HashSet<T> Synchronize<T>(this HashSet<T> list1, List<T> list2)
    {
        if(list2 == null)
        {
            if(list1 == null) return null;
            list1.Clear();
            return list1;
        }
        if(list1 == null) list1 = new();
        list1.Clear();
        foreach(var entry in list2)
            list1.Add(entry);
        return list1;
    }
    /// <summary>
    /// Set-to-set copy with the same null handling: a null source empties list1 rather than nulling
    /// it.
    /// </summary>
    public static HashSet<T> Synchronize<T>(this HashSet<T> list1, HashSet<T> list2)
    {
        if(list2 == null)
        {
            if(list1 == null) return null;
            list1.Clear();
            return list1;
        }
        if(list1 == null) list1 = new();
        list1.Clear();
        foreach(var entry in list2)
            list1.Add(entry);
        return list1;
    }
    #endregion
    /// <summary>
    /// Same output format as the List overload, but the order follows the set's enumeration order.
    /// i counts items so the separator is left off after the last.
    /// </summary>
    public static string ConcatToString<T>(this HashSet<T> list, string separator, string resultIfEmpty = null, Func<T, string> toString = null) {
        if(list.IsNullOrEmpty()) return resultIfEmpty ?? string.Empty;
        string result = string.Empty;
        int i = 0, count = list.Count;
        foreach (var e in list)
        {
            if(e == null) result += "NULL";
            else if (toString != null)
                result += toString(e);
            else
                result += e.ToString();
            if(i++ < count - 1) result += separator;
        }
        return result;
    }

    /// <summary>
    /// Adds every item with no filtering. A null collection or range does nothing.
    /// </summary>
    public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> range)
    {
        if(collection == null || range == null) return;
        foreach(var item in range)
            collection.Add(item);
    }

    /// <summary>
    /// Returns how many items were added after null and duplicate filtering.
    /// </summary>
    public static int AddRangeNotNullNoDuplicate<T>(this ICollection<T> collection, IEnumerable<T> range)
    {
        if(collection == null) return 0;
        var hit = 0;
        foreach(var item in range)
            hit += collection.AddNotNullNoDuplicate(item) ? 1 : 0;
        return hit;
    }
    
    /// <summary>
    /// Generic version for any ICollection that reports whether the element was added.
    /// </summary>
    public static bool AddNotNullNoDuplicate<T>(this ICollection<T> collection, T element)
    {
        if(collection == null || element == null || collection.Contains(element)) return false;
        collection.Add(element);
        return true;
    }

    /// <summary>
    /// Only ever raises Capacity, so a larger capacity is never lowered.
    /// </summary>
    public static void SafeMinCapacity<T>(this List<T> list, int minCapacity)
    {
        if(list == null || list.Capacity >= minCapacity) return;
        list.Capacity = minCapacity;
    }
    
    /// <summary>
    /// Walks the collection with the default equality comparer, which also handles null entries.
    /// </summary>
    public static bool Contains<T>(this IReadOnlyCollection<T> collection, T element)
    {
        if(collection.IsNullOrEmpty()) return false;
        foreach (var e in collection)
        {
            // Null elements are allowed.
            if(EqualityComparer<T>.Default.Equals(e, element)) return true;
        }
        return false;
    }

    public static bool Contains<T>(this IReadOnlyList<T> collection, T element)
    {
        if(collection.IsNullOrEmpty()) return false;
        foreach (var e in collection)
        {
            if(EqualityComparer<T>.Default.Equals(e, element)) return true;
        }
        return false;
    }
    
    /// <summary>
    /// Sorts the provided string based on its corresponding score in the dictionary.
    /// </summary>
    /// <param name="list">The list of string to be sorted.</param>
    /// <param name="scores">
    /// The dictionary containing string-score key-value pairs used for sorting.
    /// </param>
    /// <param name="reverse">Specifies whether the sorting should be performed in reverse (descending) order.</param>
    public static void Sort<T, Y>(this List<T> list, Dictionary<T, Y> scores, bool reverse = false) where Y: IComparable
    {
        // A multiplier of -1 flips each comparison, giving descending order. Every element of list
        // must be a key in scores, since the dictionary indexer is used directly.
        int multiplier = reverse? -1 : 1;
        // Example: scores {a:3, b:1} sorts [a, b] into [b, a]. With reverse true it stays [a, b].
        list.Sort( (entryA, entryB) => 
            multiplier * scores[entryA].CompareTo(scores[entryB])
        );
    }
}
