/*
 * Extension helpers that draw a random value from an IntRange and shift or clamp both of its ends.
 */
using UnityEngine;

public static class IntRangeExtensions
{
	public static int Random(this IntRange range)
	{
		if (range.min == range.max)
		{
			return range.min;
		}
		else
		{
			// Adding one to max lets the draw include it, so min 2 and max 5 give a value from 2
			// to 5.
			return UnityEngine.Random.Range(range.min, range.max + 1);//!Range is exclusive
		}
	}
	public static IntRange Clamp(this IntRange range, int min, int max)
	{
		range.min = Mathf.Clamp(range.min, min, max);
		range.max = Mathf.Clamp(range.max, min, max);
		return range;
	}
	public static IntRange Offset(this IntRange range, int offset)
	{
		range.min += offset;
		range.max += offset;
		return range;
	}
}
