/*
 * Steps several sprite renderers through their sprite lists in lockstep, using one shared index
 * that Prev and Next move by one. SetUp wraps that index around the longest list, and shorter
 * lists pass the out-of-range index to SafeGetWithDefault.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools
{
	internal class SyncAnimsTest : MonoBehaviour
	{
		[System.Serializable]
		private class Anim
		{
			public SpriteRenderer renderer;
			public List<Sprite> sprites;
		}

		[SerializeField]
		private List<Anim> _anims;

		private int _current;

		private void Prev()
		{
			--_current;
			SetUp();
		}

		private void Next()
		{
			++_current;
			SetUp();
		}

		private void SetUp()
		{
			if (_anims.IsNullOrEmpty())
			{
				return;
			}

			int maxCount = 0;
			foreach (var anim in _anims)
			{
				maxCount = Mathf.Max(maxCount, anim.sprites.Count);
			}

			// For example, with a longest list of 4, an index of -1 becomes 3, and an index of 4
			// becomes 0.
			if (_current < 0)
			{
				_current = maxCount - 1;
			}
			else if (_current >= maxCount)
			{
				_current = 0;
			}

			foreach (var anim in _anims)
			{
				anim.renderer.SafeSetSprite(anim.sprites.SafeGetWithDefault(_current));
			}
		}
	}
}
