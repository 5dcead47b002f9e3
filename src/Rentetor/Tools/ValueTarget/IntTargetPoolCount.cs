/*
 * Treats the int as a count. It resizes the pooled IntTarget items to that count, with separators
 * taken from a second pooler, and gives each item its own index.
 */
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
	internal class IntTargetPoolCount : IntTarget
	{
		[SerializeField] private IntTargetPoolerComponent _pooler;
		[SerializeField] private TransformPoolerComponent _separatorPooler;

		protected override void UpdateTarget(int value)
		{
			if (_pooler.IsNull())
				return;
			_pooler.FreeOrGetCount(value, _separatorPooler);
			var items = _pooler.Items;
			// For value 3, the items receive 0, 1 and 2.
			for (int i = 0; i < value; i++)
				items[i].SetValue(i);
		}
	}
}
