/*
 * Pauses or resumes every state machine in a configured list while tracking in a lazily created
 * list which ones it has paused. Null entries are skipped. A machine's Paused flag is written only
 * when RegisterElement returns true for that list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
	[CreateAssetMenu(fileName = "FsmPause", menuName = "Rentetor/FSM/FsmPause")]
	public class FsmPause : RentetorScriptableObject
	{
		[SerializeField] private List<FiniteStateMachine> _fsms;

		private List<FiniteStateMachine> _paused;
		private List<FiniteStateMachine> Paused => _paused ??= new();

		public void Pause(bool pause)
		{
			foreach (var fsm in _fsms)
				Pause(pause, fsm);
		}

		private void Pause(bool pause, FiniteStateMachine fsm)
		{
			if (fsm.IsNull())
				return;

			if (!Paused.RegisterElement(fsm, pause))
				return;

			fsm.Paused = pause;
		}
	}
}
