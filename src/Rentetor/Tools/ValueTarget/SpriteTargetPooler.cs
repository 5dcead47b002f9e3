using System;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
	/// <summary>
	/// Serializable pooler of SpriteTarget behaviours. Its constructor passes the initial pool size
	/// to BehaviourPooler.
	/// </summary>
	[Serializable]
	public class SpriteTargetPooler : BehaviourPooler<SpriteTarget>
	{
		public SpriteTargetPooler(int initialCount) : base(initialCount) { }
	}
}
