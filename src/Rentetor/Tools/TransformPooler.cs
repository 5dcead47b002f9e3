using System;
using UnityEngine;

namespace Rentetor.Tools
{
	/// <summary>
	/// Serializable so a component can hold it as a field that is edited in the inspector.
	/// </summary>
	[Serializable]
	public class TransformPooler : BehaviourPooler<PoolableTransform>
	{
		public TransformPooler(int initialCount) : base(initialCount)
		{
		}
	}

	public class TransformPoolerComponent : BehaviourPoolerComponent<PoolableTransform, TransformPooler>
	{
		// This is left empty to easily create a non generic version from a generic type.
	}
}
