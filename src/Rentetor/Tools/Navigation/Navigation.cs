/*
 * Serializable set of four explicit neighbours, one per move direction. Each setter raises
 * OnNavigationChange only when the stored value really changes. GetNavigable and SetNavigable map
 * a MoveDirection onto those properties, so they raise the event too. Values edited directly in
 * the serialized fields do not raise the event.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Values;

namespace Rentetor.Tools.Navigation;

[Serializable]
public class Navigation {
	public event Action OnNavigationChange {
		add => _onNavigationChange += value;
		remove => _onNavigationChange -= value;
	}

	[SerializeField]
	private Navigable _left;
	[SerializeField]
	private Navigable _right;
	[SerializeField]
	private Navigable _up;
	[SerializeField]
	private Navigable _down;

	private Action _onNavigationChange;

	public Navigable Left {
		get => _left;
		set {
			// Setting the same neighbour again does not notify.
			if(_left != value) {
				_left = value;
				_onNavigationChange?.Invoke();
			}
		}
	}
	public Navigable Right {
		get => _right;
		set {
			if(_right != value) {
				_right = value;
				_onNavigationChange?.Invoke();
			}
		}
	}
	public Navigable Up {
		get => _up;
		set {
			if(_up != value) {
				_up = value;
				_onNavigationChange?.Invoke();
			}
		}
	}
	public Navigable Down {
		get => _down;
		set {
			if(_down != value) {
				_down = value;
				_onNavigationChange?.Invoke();
			}
		}
	}

	/// <summary>
	/// MoveDirection.None and any other value give the default value.
	/// </summary>
	public Navigable GetNavigable(MoveDirection dir) =>
		dir switch {
			MoveDirection.Left  => Left,
			MoveDirection.Up    => Up,
			MoveDirection.Right => Right,
			MoveDirection.Down  => Down,
			_                   => default
		};

	public void SetNavigable(MoveDirection dir, Navigable nav ) {
		switch(dir) {
			case MoveDirection.Left:
				Left = nav;
				break;
			case MoveDirection.Up:
				Up = nav;
				break;
			case MoveDirection.Right:
				Right = nav;
				break;
			case MoveDirection.Down:
				Down = nav;
				break;
			// Directions without a neighbour slot are ignored and raise no event.
			default:
				break;
		}
	}
}
