/*
 * A list asset of competing PriorityComponents that also records which one is active. It raises
 * the list's change notification only when Active changes to a different component.
 */
using UnityEngine;
using Values;

namespace Rentetor.Tools
{
	[CreateAssetMenu(menuName = "Rentetor/Values/PriorityList")]
	public class PriorityList : ListValue<PriorityComponent>
	{
		private PriorityComponent _active;

		public PriorityComponent Active
		{
			get => _active;
			set
			{
				bool needNotify = _active != value;
				_active = value;
				if (needNotify)
				{
					CallOnValueChanged();
				}
			}
		}
	}
}
