/*
 * Component wrapper for a pooler of IntTarget behaviours, as used by IntTargetPoolCount.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Rentetor.Tools.ValueTarget
{
	internal class IntTargetPoolerComponent : BehaviourPoolerComponent<IntTarget, IntTargetPooler>
	{
		
	}
}
