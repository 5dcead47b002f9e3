using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools
{
	public static class RandomHelper
	{
		public static bool Roll100(int probabilityInPercentage)
		{
			if (probabilityInPercentage <= 0)
			{
				return false;
			}

			if (probabilityInPercentage >= 100)
			{
				return true;
			}

			// The int Range excludes its upper end, so this gives 0 to 99, which is 100 values.
			// The chance of success is then p/100; for example 50 gives 50/100.
			int roll = Random.Range(0, 100);
			Debug.Log($"Roll100: {probabilityInPercentage}%, rolled {roll}");
			return roll < probabilityInPercentage;
		}

		public static Vector3 NoisePosition(Vector3 position, float maxRadius)
		{
			Vector3 plane = Random.insideUnitSphere;
			float sphereRadius = Random.Range(0f, maxRadius);

			return position + (sphereRadius * plane);
		}

		public static Vector3 NoiseDirection(Vector3 direction, float maxAngle)
		{
			Quaternion rotation = Quaternion.LookRotation(direction);
			Vector3 circle = rotation * Random.insideUnitCircle;
			float angleRadius = Random.Range(0f, maxAngle);

			// The angle is in radians. A magnitude delta of 0 keeps the length of direction.
			return Vector3.RotateTowards(direction, circle, angleRadius, 0f);
		}

		/// <summary>
		/// The int Range excludes max, so inclusive adds one to make y possible. For example (2,5)
		/// gives 2 to 5.
		/// </summary>
		public static int RandomRange(this Vector2Int range, bool inclusive = false)
		{
			int max = range.y;
			if (inclusive)
			{
				max += 1;
			}

			return Random.Range(range.x, max);
		}

		public static int RandomRange(int min, int max)
		{
			return Random.Range(min, max);
		}

		/// <summary>
		/// The float Range can return both ends.
		/// </summary>
		public static float RandomRange(this Vector2 range)
		{
			return Random.Range(range.x, range.y);
		}

		/// <param name="availableEntriesCount">
		///		Dictionary with entries as Key and values of count of this entry.
		///		This avoid having duplicates or zeroes in the list of random entries.
		///</param>
		/// <param name="picksCount">The amount of total entries to pick.</param>
		public static void PickFromAvailablePool<T>(this Dictionary<T, int> availableEntriesCount, int picksCount, List<T> pickedEntries)
		{
			// Each key with a positive count appears once, so every remaining key is equally
			// likely on each pick whatever its count. The caller's counts are decremented in
			// place.
			using (PoolableList<T>.Pool(out var availableEntries))
			{
				int availableCount = 0;
				foreach (var entry in availableEntriesCount)
				{
					availableCount += entry.Value;

					if (entry.Value <= 0)
					{
						continue;
					}

					availableEntries.Add(entry.Key);
				}

				// we are picking more than the pool offers, we can't pick more than availables.
				picksCount = Mathf.Min(picksCount, availableCount);

				for (int i = 0; i < picksCount; i++)
				{
					var entry = availableEntries.Random();

					pickedEntries.Add(entry);

					availableEntriesCount[entry] -= 1;

					if (availableEntriesCount[entry] <= 0)
					{
						availableEntries.Remove(entry);
					}
				}
			}
		}

		public static bool FlipCoin()
		{
			// This yields 0 or 1.
			int value = Random.Range(0, 2);
			return value > 0;
		}
	}
}
