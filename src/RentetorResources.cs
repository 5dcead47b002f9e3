/*
 * Static pass-throughs to Unity's Resources.Load and Resources.LoadAsync by resource path.
 */
using UnityEngine;

public class RentetorResources
{
	public static T Load<T>(string name) where T : Object => Resources.Load<T>(name);
	public static ResourceRequest LoadAsync<T>(string name) where T : Object => Resources.LoadAsync<T>(name);
}
