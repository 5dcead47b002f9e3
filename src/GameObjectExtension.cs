using System;
using System.Collections.Generic;
using Rentetor.Tools;
using Object = UnityEngine.Object;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Null and lifetime checks here go through the cached native pointer rather than the overloaded ==
/// operator, so a destroyed object reads as null even through a plain object reference.
/// </summary>
public static class GameObjectExtension {
    private static readonly ValueGetter<Object, IntPtr> UnityObjectCachedPtrFieldGetter;
    static GameObjectExtension() {
        // When the field is not found the getter stays null, and every later IsNull, IsNotNull and
        // Safe call throws NotSupportedException instead of falling back.
        if (typeof(Object).GetField("m_CachedPtr", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) is var m_CachedPtrField and not null) {
            UnityObjectCachedPtrFieldGetter = m_CachedPtrField.CreateInstanceFieldGetter<Object, IntPtr>();
        }
    }

    /// <summary> Determines whether the specified obj is null, taking Unity's lifetime-checks into account. </summary>
    public static bool SafeIsUnityNull(this Object obj) {
        // If the reference is null, then we're done
        if ( (object)obj == null ) return true;

        // If the m_CachedPtr field couldn't be found, we can't perform the check.
        if ( UnityObjectCachedPtrFieldGetter == null )
            throw new NotSupportedException("Could not find the field 'm_CachedPtr' in the class UnityEngine.Object; cannot perform a special null check.");

        // Now, get the m_CachedPtr field's value as an IntPtr; whether it's zero or not will indicate whether the Unity object has actually been instantiated or destroyed in memory.
        return UnityObjectCachedPtrFieldGetter(ref obj) == IntPtr.Zero;
    }

    public static T AddMissingComponent<T>(this GameObject gameObject) where T : Component {
        var component = gameObject.GetComponent<T>();
        // Returns the existing component when there is one, so repeated calls never stack
        // duplicates of T.
        if ( component != null ) return component;
        return gameObject.AddComponent<T>();
    }

    public static void SafeSetActive(this GameObject gameObject, bool toggle) {
        // Goes through IsNotNull, so a destroyed but still referenced object is skipped rather
        // than throwing.
        if ( gameObject.IsNotNull() ) gameObject.SetActive(toggle);
    }

    public static void SafeSetLayerRecursively(this GameObject gameObject, int layer) {
        if ( gameObject == null ) return;
        
        // The layer is set on this object before its children, so every descendant ends up on the
        // same layer; an inactive child is changed too.
        gameObject.layer = layer;
        int childCount = gameObject.transform.childCount;
        for ( int childIndex = 0; childIndex < childCount; childIndex++ ) {
            gameObject.transform.GetChild(childIndex).gameObject.SafeSetLayerRecursively(layer);
        }
    }

    public static void ToggleActive(this GameObject gameObject) {
        // activeSelf is read rather than activeInHierarchy, so an object under an inactive parent
        // still flips its own flag.
        if ( gameObject != null ) gameObject.SafeSetActive(!gameObject.activeSelf);
    }

    public static T AddComponentEx<T>(this GameObject gameObject) where  T: Component {
        if (gameObject == null) return null;
        return gameObject.AddComponent<T>();
    }

    /// <summary> If the given object is considered "destroyed" by Unity, then this extension method will return null. Otherwise, the object itself is returned as normal.
    /// This allows using the null-conditional and null-coalescing operators on Unity objects, which would otherwise ignore Unity's custom lifetime-checks.
    /// </summary>
    /// <param name="obj"> A potential null object. It may have been "destroyed" by Unity. This method returns <paramref name="obj"/> ONLY if it is still
    /// alive in Unity's memory, and returns null otherwise. </param>
    public static T Safe<T>(this T obj) where T : Object {
		// Returning a real null lets ?. and ?? work, since those operators bypass Unity's
		// overloaded equality and would otherwise treat a destroyed object as alive.
		return obj.SafeIsUnityNull() ? null : obj;
	}

    /// <summary>
    /// Shortcut to Safe on the asset of a given LazyLoadReference.
    /// </summary>
    public static T Safe<T>(this LazyLoadReference<T> obj) where T : Object {
        return obj.asset.Safe();
    }

    /// <summary> Works like a regular x == null check, except that it also takes Unity's custom null checks into account (UnityObject.Safe), such as Destroy and DestroyImmediate.
    /// Use this if you simply want to gracefully avoid all null exceptions and you care vastly more about the gameObject being considered "destroyed" than you do about it
    /// being null as per usual. If you only care about the C# reference, then you may use ReferenceEquals instead. </summary>
    public static bool IsNull(this Object obj) {
        return obj.SafeIsUnityNull();
    }

    /// <summary> Returns the opposite of IsNull. </summary>
    public static bool IsNotNull(this Object obj) {
        return !obj.IsNull();
    }

    /// <summary> It's still alive, but it won't be for long. It has been scheduled to be removed by Unity - but typically it has not yet, likely this frame. You therefore can no longer use it. </summary>
    public static bool IsDestroying(this Object obj) {
        // An object whose scene is no longer loaded is counted as being destroyed even though its
        // pointer is still valid.
        if ( obj is GameObject go ) {
            if ( go.IsNull() ) // If it is null, it has already been destroyed.
                return true;
            
            // If the scene isn't loaded, it has been scheduled for destruction.
            return !go.scene.isLoaded;
        }
        
        if ( obj is Component co ) {
            // A component is "being destroyed" if its entire gameObject is being destroyed.
            return IsDestroying(co.gameObject);
        }

        // Objects that are neither GameObjects nor Components, such as assets, only count as
        // destroying once they are already gone.
        return obj.IsNull();
    }

    public static bool IsEnabled<T>(this T obj) where T : Object {
        if ( obj.IsNull() )
            return false;

        if ( obj is Behaviour behaviour ) // typically a MonoBehaviour or AudioSource
            return behaviour.enabled;

        if ( obj is UnityEngine.Renderer renderer )
            return renderer.enabled;

        // Any other Component, for example a Collider or Transform, reports enabled here even if
        // it has its own flag, because only Behaviour and Renderer are checked.
        return true; // the object does not specify an enabled flag, so by default it is always enabled.
    }

    public static bool IsActiveAndEnabled<T>(this T obj) where T : Object {
        if ( obj.IsNull() )
            return false;

        if ( obj is GameObject gameObject )
            return gameObject.activeInHierarchy;

        if ( obj is Behaviour behaviour ) // typically a MonoBehaviour or AudioSource
            return behaviour.isActiveAndEnabled;

        // A Renderer lands here because it is not a Behaviour; it must both sit in an active
        // hierarchy and have its own enabled flag set.
        if ( obj is Component c ) { // A renderer or Collider, for example
            if ( c.gameObject.activeInHierarchy == false )
                return false; // the mesh does not exist at all until the gameObject is active.

            return c.IsEnabled();
        }

        return true; // the object does not specify an enabled flag, so by default it is always enabled.
    }

    public static void GetComponentsInChildren<T>(this GameObject gameObject, bool includeInactive, bool includeSelf, List<T> components) {
        if ( IsNull(gameObject) ) {
            // The list is cleared even on a null object so callers never see leftover entries from
            // an earlier use.
            components.Clear();
            return;
        }

        if ( includeSelf ) {
            // With includeSelf, Unity's overload fills the list itself, including this object's
            // own components.
            gameObject.GetComponentsInChildren(includeInactive, components);
            return;
        }

        components.Clear();
        
        // Each child's results are appended after the clear above, so the order is each direct
        // child's subtree in child order.
        foreach (Transform childTransform in gameObject.transform.Children<Transform>()) {
            childTransform.FillComponentsInChildren(includeInactive, components);
        }
    }
    
    /// <summary> Searches the current scene for components of given type. </summary>
    public static bool TryGetComponent<T>(this Scene scene, bool includeInactive, out T component) {
        GameObject[] roots = scene.GetRootGameObjects();

        // Roots are searched in the order GetRootGameObjects returns them, and the first match
        // wins.
        foreach ( GameObject root in roots ) {
            if ( root.TryGetComponentInChildren(includeInactive, out component) )
                return true;
        }

        component = default;
        return false;
    }

    /// <summary> Grabs the first component of the given type from this gameObject.
    /// This is inactive-aware! If the request includes inactive gameObjects, normal GetComponent is used. Otherwise a manual search is performed to give us the info we need.
    /// For full functionality, however, consider using PoolComponents and getting the full list of components. </summary>
    public static bool TryGetComponent<T>(this GameObject gameObject, bool includeInactive, out T component) {
        if ( IsNull(gameObject) ) {
            component = default;
            return false;
        }
        
        if ( includeInactive )
            return gameObject.TryGetComponent(out component);

        // With includeInactive false, each component is checked against the active-and-enabled
        // rule, so a disabled Behaviour on an active object is skipped.
        using ( gameObject.PoolComponents(out List<T> components) ) {
            foreach ( T searchComponent in components ) {
                if (IsActive(searchComponent)) {
                    component = searchComponent;
                    return true;
                }
            }
        }

        component = default;
        return false;
    }

    /// <summary> Grabs the first component of the given type from this gameObject or one of its children.
    /// This is inactive-aware! If the request includes inactive gameObjects, normal GetComponent is used. Otherwise a manual search is performed to give us the info we need.
    /// For full functionality, however, consider using PoolComponents and getting the full list of components. </summary>
    public static bool TryGetComponentInChildren<T>(this GameObject gameObject, bool includeInactive, out T component) {
        if ( IsNull(gameObject) ) {
            component = default;
            return false;
        }

        if ( includeInactive ) {
            component = gameObject.GetComponentInChildren<T>(true);
            return component != null;
        }

        using ( gameObject.PoolComponentsInChildren(false, out List<T> pooledComponents) ) {
            // SafeGetWithDefault(0) is expected to yield the default on an empty list, so an empty
            // result returns false rather than throwing.
            component = pooledComponents.SafeGetWithDefault(0);
            return component != null;
        }
    }

    /// <summary> Grabs the first component of the given type from this gameObject or one of its parents.
    /// For full functionality, however, consider using PoolComponents and getting the full list of components. </summary>
    public static bool TryGetComponentInParent<T>(this GameObject gameObject, bool includeInactive, out T component) {
        if ( IsNull(gameObject) ) {
            component = default;
            return false;
        }

        using ( gameObject.PoolComponentsInParent(includeInactive, out List<T> pooledComponents) ) {
            component = pooledComponents.SafeGetWithDefault(0);
            return component != null;
        }
    }

    /// <summary> Activate this pool whenever finding a list of components that you will not immediately use, and dispose it right afterwards. e.g.:
    /// using(gameObject.PoolComponents<ComponentT>(out List<ComponentT> components)) { if components.Count > 0 { doThingWithComponents(components); } } </summary>
    public static PoolableList<T> PoolComponents<T>(this GameObject gameObject, out List<T> components) {
        // The pool is taken before the null check, so callers always get something to dispose,
        // even when the list stays empty.
        var pool = PoolableList<T>.Pool(out components);
        if ( IsNull(gameObject) ) return pool;

        gameObject.GetComponents(components);
        return pool;
    }

    /// <summary> Like PoolComponents, but when you don't need the list of components. </summary>
    public static PoolableList<T> PoolComponents<T>(this GameObject gameObject) {
        return gameObject.PoolComponents<T>(out _);
    }

    /// <summary> Activate this pool whenever finding a list of components that you will not immediately use, and dispose it right afterwards. e.g.:
    /// using(gameObject.PoolComponents<ComponentT>(includeInactive, out List<ComponentT> components)) { if components.Count > 0 { doThingWithComponents(components); } } </summary>
    public static PoolableList<T> PoolComponents<T>(this GameObject gameObject, bool includeInactive, out List<T> components) {
        var pool = gameObject.PoolComponents(out components);
        if (includeInactive) return pool;

        // RemoveInactive filters per component by active and enabled state, not only by the
        // GameObject's active flag.
        RemoveInactive(components);
        return pool;
    }

    /// <summary> Like PoolComponents, but when you don't need the list of components. </summary>
    public static PoolableList<T> PoolComponents<T>(this GameObject gameObject, bool includeInactive) {
        return gameObject.PoolComponents<T>(includeInactive, out _);
    }

    /// <summary> Activate this pool whenever finding a list of components that you will not immediately use, and dispose it right afterwards. e.g.:
    /// using(gameObject.PoolComponentsInParent<ComponentT>(includeInactive, out List<ComponentT> components)) { if components.Count > 0 { doThingWithComponents(components); } } </summary>
    public static PoolableList<T> PoolComponentsInParent<T>(this GameObject gameObject, bool includeInactive, out List<T> components) {
        var pool = PoolableList<T>.Pool(out components);
        if ( IsNull(gameObject) ) return pool;

        gameObject.GetComponentsInParent(includeInactive, components);
        // Unity already skips inactive parent objects here, and RemoveInactive then also drops
        // disabled components on active ones.
        if (includeInactive) return pool;

        RemoveInactive(components);
        return pool;
    }
    
    /// <summary> Like PoolComponentsInParent, but when you don't need the list of components. </summary>
    public static PoolableList<T> PoolComponentsInParent<T>(this GameObject gameObject, bool includeInactive) {
        return gameObject.PoolComponentsInParent<T>(includeInactive, out _);
    }

    /// <summary> Activate this pool whenever finding a list of components that you will not immediately use, and dispose it right afterwards. e.g.:
    /// using(gameObject.PoolComponentsInChildren<ComponentT>(includeInactive, out List<ComponentT> components)) { if components.Count > 0 { doThingWithComponents(components); } } </summary>
    public static PoolableList<T> PoolComponentsInChildren<T>(this GameObject gameObject, bool includeInactive, out List<T> components) {
        var pool = PoolableList<T>.Pool(out components);
        if ( IsNull(gameObject) ) return pool;

        gameObject.GetComponentsInChildren(includeInactive, components);
        return pool;
    }

    /// <summary> Like PoolComponentsInChildren, but when you don't need the list of components. </summary>
    public static PoolableList<T> PoolComponentsInChildren<T>(this GameObject gameObject, bool includeInactive) {
        return gameObject.PoolComponentsInChildren<T>(includeInactive, out _);
    }

    /// <summary> Activate this pool whenever finding a list of components that you will not immediately use, and dispose it right afterwards.
    /// If includeSelf is false, only the components of the children (and their descendants) are gathered. </summary>
    public static PoolableList<T> PoolComponentsInChildren<T>(this GameObject gameObject, bool includeInactive, bool includeSelf, out List<T> components) {
        var pool = PoolableList<T>.Pool(out components);
        gameObject.GetComponentsInChildren(includeInactive, includeSelf, components);
        return pool;
    }

    /// <summary> Activate this pool whenever finding a list of components that you will not immediately use, and dispose it right afterwards.
    /// Gathers the components of this gameObject and of its descendants down to childDepth levels. A negative childDepth gathers nothing. </summary>
    public static PoolableList<T> PoolComponentsInChildren<T>(this GameObject gameObject, bool includeInactive, int childDepth, out List<T> components) {
        var pool = PoolableList<T>.Pool(out components);
        if ( IsNull(gameObject) )
            return pool;
        if ( childDepth < 0 )
            return pool;

        // Depth 0 gathers only this object's own components; each extra level adds one generation
        // of children.
        gameObject.FillComponents(includeInactive, components);

        if ( childDepth < 1 )
            return pool;

        Transform transform = gameObject.transform;
        int childCount = transform.childCount;
        for ( int index = 0; index < childCount; index++ ) {
            GameObject child = transform.GetChild(index).gameObject;

            // Passing childDepth - 1 makes the recursion stop once the depth drops below zero. For
            // example, a depth of 2 gathers the object, its children and its grandchildren.
            child.FillComponentsInChildren(includeInactive, childDepth - 1, components);
        }

        return pool;
    }

    /// <summary> Like PoolComponentsInChildren, but when you don't need the list of components. </summary>
    public static PoolableList<T> PoolComponentsInChildren<T>(this GameObject gameObject, bool includeInactive, int childDepth) {
        return gameObject.PoolComponentsInChildren<T>(includeInactive, childDepth, out _);
    }

    /// <summary> Automatically calls GetComponents, and performs an AddRange automatically to put the retrieved components into the given list.
    /// Uses the pool in PoolComponents. </summary>
    public static void FillComponents<T>(this GameObject gameObject, bool includeInactive, List<T> components) {
        if ( IsNull(gameObject) )
            return;

        // The pooled list is copied into the caller's list before the using block ends, because
        // disposing returns the pooled list for reuse.
        using ( gameObject.PoolComponents(includeInactive, out List<T> pooledComponents) ) {
            components.AddRange(pooledComponents);
        }
    }

    /// <summary> Automatically calls GetComponentsInChildren, and performs an AddRange automatically to put the retrieved components into the given list.
    /// Uses the pool in PoolComponentsInChildren. </summary>
    public static void FillComponentsInChildren<T>(this GameObject gameObject, bool includeInactive, List<T> components) {
        if ( IsNull(gameObject) )
            return;

        using ( gameObject.PoolComponentsInChildren(includeInactive, out List<T> pooledComponents) ) {
            components.AddRange(pooledComponents);
        }
    }

    /// <summary> Gathers the components of this gameObject and of its descendants down to childDepth levels, and adds them to the given list.
    /// Uses the pool in PoolComponentsInChildren. </summary>
    public static void FillComponentsInChildren<T>(this GameObject gameObject, bool includeInactive, int childDepth, List<T> components) {
        if ( IsNull(gameObject) )
            return;

        using ( gameObject.PoolComponentsInChildren(includeInactive, childDepth, out List<T> pooledComponents) ) {
            components.AddRange(pooledComponents);
        }
    }

    /// <summary> Automatically calls GetComponentsInParent, and performs an AddRange automatically to put the retrieved components into the given list.
    /// Uses the pool in PoolComponentsInParent. </summary>
    public static void FillComponentsInParent<T>(this GameObject gameObject, bool includeInactive, List<T> components) {
        if ( IsNull(gameObject) )
            return;

        using ( gameObject.PoolComponentsInParent(includeInactive, out List<T> pooledComponents) ) {
            components.AddRange(pooledComponents);
        }
    }

    /// <summary> For each object of the given collection: if it is a GameObject, yields all of its components of type T; if it is itself of type T, yields it; otherwise it is skipped.
    /// 
    /// Example usage:
    /// 
    /// var isVisibleQuery = from isVisibleObj in isVisibleObjects.Intersect(renderedObjects)
	/// 		where SceneVisibilityManager.instance.IsHidden(isVisibleObj.gameObject) == false
	/// 		from renderers in FilterComponents<Renderer>(isVisibleObj.gameObject.SingleEnumerator())
	/// 		where renderers.IsActiveAndEnabled()
	/// 		select isVisibleObj;
    /// </summary>
    public static IEnumerable<T> FilterComponents<T>(this IEnumerable<Object> objs) where T : Object {
        foreach ( Object obj in objs ) {
            switch ( obj ) {
                case GameObject gameObject: {
                    // Disposal only happens when enumeration finishes or the enumerator is
                    // disposed; an abandoned, undisposed enumeration keeps the pooled list out.
                    using ( PoolableList<T>.Pool(out List<T> pooledComponents) ) {
                        gameObject.GetComponents(pooledComponents);
                        foreach (T item in pooledComponents) {
                            yield return item;
						}
					}

                    break;
				}
                // A GameObject matches the first case even when T is GameObject, so it yields its
                // components of type T, not itself.
                case T t:
                    yield return t;
                    break;
			}
		}
	}

    private static bool IsActive<T>(T obj) {
        // Non-Unity values, such as interface implementations, always count as active.
        if ( obj is not Object unityObj ) return true;

        return unityObj.IsActiveAndEnabled();
    }

    /// <summary> Removes inactive components and GameObjects from the given list. </summary>
    private static void RemoveInactive<T>(List<T> objs) {
        // Iterating backwards keeps the remaining indices valid while items are removed.
        for (int index = objs.Count - 1; index >= 0; index--) {
            if (IsActive(objs[index]) == false) {
                objs.RemoveAt(index);
            }
        }
    }

    /// <summary> Instantiates the given prefab. </summary>
    public static T InstantiatePlaymodeOnly<T>(this Object obj, T prefab) where T : Object {
        return Object.Instantiate(prefab);
	}

    /// <summary> Gets the name of a Unity object. If the object were destroyed, a call to ToString would actually return the type of the object followed by "(Destroyed)", instead of the name of the object.
    /// This calls Safe() on it so that a destroyed object returns "destroyed", and a null non-Unity object returns "null". </summary>
    public static string GetName<T>(this T obj) {
        if ( obj is Object unityObj ) {
	        // The quotes are part of the returned text, so a destroyed object reads as "destroyed"
	        // with the quotes included.
	        return unityObj.Safe()?.name ?? "\"destroyed\"";
        }

        return obj?.ToString() ?? "\"null\"";
    }
}
