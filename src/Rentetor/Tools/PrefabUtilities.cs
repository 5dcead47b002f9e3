/*
 * Clones a prefab with Object.Instantiate only while the application is playing; a null prefab or
 * edit mode returns null.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace Rentetor.Tools {
	public static class PrefabUtilities {
		public static T SafeInstantiate<T>( this MonoBehaviour mono, T prefab ) where T : Object {
			if ( prefab == null ) return null;
			T r = null;

			if ( Application.isPlaying ) r = Object.Instantiate( prefab );

			return r;
		}
	}
}
