/*
 * Holds an integer sequence, its length, and a modified-flag array two entries longer than the
 * data.
 */
using UnityEngine;

namespace Rentetor.Tools
{
	internal class DiffData
	{
		internal int Length;
		internal int[] data;
		internal bool[] modified;

		internal DiffData(int[] initData)
		{
			data = initData;
			Length = initData.Length;
			modified = new bool[Length + 2];
		}
	}
}
