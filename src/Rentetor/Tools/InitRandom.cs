/*
 * On Awake, seeds Unity's global Random from the current clock ticks and passes the same seed to
 * the master RandomThreadAsset when one is assigned.
 */
using UnityEngine;

namespace Rentetor.Tools
{
	internal class InitRandom : MonoBehaviour
	{
		[SerializeField]
		private RandomThreadAsset _masterRandom;

		private void Awake()
		{
			int seed = (int)System.DateTime.Now.Ticks;
			Random.InitState(seed);

			if (_masterRandom.IsNull())
			{
				return;
			}

			_masterRandom.InitSeed(seed);
		}
	}
}
