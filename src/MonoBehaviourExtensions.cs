/*
 * Extension methods on Unity components and game objects: immediate-mode GUI boxes placed at a
 * world position, at screen anchors or over a RectTransform's screen rect; null-guarded
 * activation, enabling, parenting and destruction; and a hierarchy ancestry test. The lookup and
 * pooling helpers go through SafeGO to reach the owning GameObject and forward to same-named
 * GameObject methods, so a null component reaches them as a null GameObject. The destroy helpers
 * pick Destroy in play mode and DestroyImmediate otherwise.
 */
using Rentetor.Tools;
using System.Collections.Generic;
using UnityEngine;

public static class MonoBehaviourExtensions
{
    #region GUI
    public static void GuiBox(this MonoBehaviour behaviour, string content)
    {
        behaviour.GuiBox(new GUIContent(content));
    }

    /// <summary>
    /// Places the box at the object's world position as seen by Camera.main, through IMGUIUtility.
    /// </summary>
    public static void GuiBox(this MonoBehaviour behaviour, GUIContent content)
    {
        IMGUIUtility.GUIBox(behaviour.transform.position, content, Camera.main);
    }

    /// <summary>
    /// Anchors are screen fractions with y measured from the bottom, turned into GUI pixels with y
    /// from the top: on a 1920x1080 screen, anchors (0.25, 0.75) give (480, 270). The rect is sized
    /// to fit the content in the given style and drawn as an empty box with the styled label over
    /// it. Like any GUI call, it must run inside OnGUI.
    /// </summary>
    public static void GuiBox(this MonoBehaviour behaviour, GUIContent content, GUIStyle style, Vector2 anchors)
    {
        Vector2 position = new Vector2(Screen.width * anchors.x, Screen.height * (1 - anchors.y));
        Vector2 size = style.CalcSize(content);
        Rect rect = new Rect(position, size);
        GUI.Box(rect, GUIContent.none);
        GUI.Label(rect, content, style);
    }

    public static void GuiBox(this RectTransform transform, GUIContent content)
    {
        GUI.Box(RectTransformToScreenSpace(transform), content);
    }

    /// <summary>
    /// Treats transform.position as screen pixels with y up, flips y into GUI space and shifts by
    /// the pivot so the rect starts at its top-left corner. Example: on a 1080-pixel-high screen,
    /// position (500, 1000), a size of 200x100 after lossy scale and pivot (0.5, 0.5) give x 400
    /// and y 80 - 50 = 30.
    /// </summary>
    public static Rect RectTransformToScreenSpace(RectTransform transform)
    {
        Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
        Rect rect = new Rect(transform.position.x, Screen.height - transform.position.y, size.x, size.y);
        rect.x -= (transform.pivot.x * size.x);
        rect.y -= ((1.0f - transform.pivot.y) * size.y);
        return rect;
    }
    #endregion

    /// <summary>
    /// Reads activeSelf, the object's own flag, so a child of an inactive parent can still report
    /// true.
    /// </summary>
    public static bool SafeGetGameobjectActiveSelf(this Component behaviour) => behaviour.IsNotNull() && behaviour.gameObject.activeSelf;
    public static void SafeSetGameobjectActive(this Component behaviour, bool toggle)
    {
        if (behaviour != null)
        {
            behaviour.gameObject.SafeSetActive(toggle);
        }
    }

    public static void SafeSetEnabled(this Behaviour behaviour, bool toggle)
    {
        if (behaviour != null)
        {
            behaviour.enabled = toggle;
        }
    }

    public static void SafeSetEnabled(this Renderer renderer, bool toggle)
    {
        if (renderer != null)
        {
            renderer.enabled = toggle;
        }
    }

    /// <summary>
    /// Flips the object's own active flag; for a null component nothing changes.
    /// </summary>
    public static void ToggleActive(this Component component)
    {
        component.SafeSetGameobjectActive(!component.SafeGetGameobjectActiveSelf());
    }

    #region Helper for GameobjectExtension
    /// <summary>
    /// A null component, or one whose Safe() result is null, short-circuits through ?. to a null
    /// GameObject, which the forwarding methods below receive as is.
    /// </summary>
    public static GameObject SafeGO(this Component behaviour) => behaviour.Safe()?.gameObject.Safe();

    public static void GetComponentsInChildren<T>(this Component behaviour, bool includeInactive, bool includeSelf, List<T> components) =>
        behaviour.SafeGO().GetComponentsInChildren(includeInactive, includeSelf, components);

    #region TryGetComponentInChidlren
    public static bool TryGetComponentInChildren<T>(this Component behaviour, bool includeInactive, out T component) =>
        behaviour.SafeGO().TryGetComponentInChildren(includeInactive, out component);
    #endregion

    #region TryGetComponentInParent
    public static bool TryGetComponentInParent<T>(this Component behaviour, bool includeInactive, out T component) =>
        behaviour.SafeGO().TryGetComponentInParent(includeInactive, out component);
    #endregion

    #region PoolComponentsInParent
    public static PoolableList<T> PoolComponentsInParent<T>(this Component behaviour, bool includeInactive, out List<T> components) =>
        behaviour.SafeGO().PoolComponentsInParent(includeInactive, out components);

    public static PoolableList<T> PoolComponentsInParent<T>(this Component behaviour, bool includeInactive) =>
        behaviour.SafeGO().PoolComponentsInParent<T>(includeInactive);
    #endregion

    #region PoolComponentsInChildren
    public static PoolableList<T> PoolComponentsInChildren<T>(this Component behaviour, bool includeInactive, out List<T> components) =>
        behaviour.SafeGO().PoolComponentsInChildren(includeInactive, out components);

    public static PoolableList<T> PoolComponentsInChildren<T>(this Component behaviour, bool includeInactive, bool includeSelf, out List<T> components) =>
        behaviour.SafeGO().PoolComponentsInChildren(includeInactive, includeSelf, out components);

    public static PoolableList<T> PoolComponentsInChildren<T>(this Component behaviour, bool includeInactive) =>
        behaviour.SafeGO().PoolComponentsInChildren<T>(includeInactive);
    #endregion

    #region FillComponents
    public static void FillComponents<T>(this Component behaviour, bool includeInactive, List<T> toFill) =>
        behaviour.SafeGO().FillComponents<T>(includeInactive, toFill);

    public static void FillComponentsInParent<T>(this Component behaviour, bool includeInactive, List<T> toFill) =>
        behaviour.SafeGO().FillComponentsInParent<T>(includeInactive, toFill);

    public static void FillComponentsInChildren<T>(this Component behaviour, bool includeInactive, List<T> toFill) =>
        behaviour.SafeGO().FillComponentsInChildren<T>(includeInactive, toFill);
    #endregion

    #region PoolComponents
    public static PoolableList<T> PoolComponents<T>(this Component behaviour, out List<T> components) =>
        behaviour.SafeGO().PoolComponents(out components);

    public static PoolableList<T> PoolComponents<T>(this Component behaviour, bool includeInactive, out List<T> components) =>
        behaviour.SafeGO().PoolComponents(includeInactive, out components);

    public static PoolableList<T> PoolComponents<T>(this Component behaviour, bool includeInactive) =>
        behaviour.SafeGO().PoolComponents<T>(includeInactive);

    public static PoolableList<T> PoolComponents<T>(this Component behaviour) =>
        behaviour.SafeGO().PoolComponents<T>();

    #endregion
    #endregion

    #region Parenting
    /// <summary>
    /// Reparents only when the parent differs; SetParent with its default keeps the world position,
    /// so local position, rotation and scale are recomputed for the new parent.
    /// </summary>
    public static void SafeSetParent(this Component behaviour, Transform parent)
    {
        if (behaviour.IsNull())
        {
            return;
        }

        Transform selfTransform = behaviour.transform;
        if (selfTransform.parent != parent)
        {
            selfTransform.SetParent(parent);
        }
    }

    public static void SafeSetLastSibling(this Component behaviour)
    {
        if (behaviour.IsNull())
        {
            return;
        }
        behaviour.transform.SetAsLastSibling();
    }
    #endregion

    #region Instantiate & Destroy
    public static T InstantiateAsPrefab<T>(this Component component, T prefab, Transform parent) where T : Component
    {
        return Object.Instantiate(prefab, parent);
    }

    public static GameObject InstantiateAsPrefab(this Component component, GameObject prefab, Transform parent)
    {
        return Object.Instantiate(prefab, parent);
    }

    /// <summary>
    /// Destroy waits until the end of the frame and cannot be used outside play mode, so edit-mode
    /// objects go through DestroyImmediate instead.
    /// </summary>
    public static void SafeDestroy(this GameObject go)
    {
        if (go == null)
        {
            return;
        }

        if (Application.IsPlaying(go))
        {
            Object.Destroy(go);
        }
        else
        {
            Object.DestroyImmediate(go);
        }
    }

    public static void DestroyGO(this Component component)
    {
        if (component == null)
        {
            return;
        }
        component.gameObject.SafeDestroy();
    }

    /// <summary>
    /// Removes only the component, and decides with the global Application.isPlaying flag rather
    /// than the per-object check that SafeDestroy uses.
    /// </summary>
    public static void DestroyComponent(this Component component)
    {
        if (component == null)
        {
            return;
        }

        if (Application.isPlaying)
        {
            Object.Destroy(component);
        }
        else
        {
            Object.DestroyImmediate(component);
        }
    }

    /// <summary>
    /// Calls to this method are dropped wherever UNITY_EDITOR is not defined.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void RentetorSetDirty(this Component component)
    {
        if (component == null)
        {
            return;
        }
    }
    #endregion
    #region DEBUG/EDITOR

    public static void Ping(this Component component)
    {
        if (component == null)
        {
            return;
        }
        component.gameObject.Ping();
    }

    public static void Ping(this GameObject gameObject)
    {
        if (gameObject == null)
        {
            return;
        }
    }
    #endregion

    #region Hierarchy
    public static bool IsDescendantOf(this GameObject gameObject, GameObject ancestorCandidate) => IsDescendantOf(gameObject?.transform, ancestorCandidate?.transform);

    /// <summary>
    /// Starts at the object itself but compares each step's parent, so only strict ancestors match:
    /// a transform is never its own descendant, and a child of A returns true for A and for every
    /// ancestor of A. If either argument is null, the result is false.
    /// </summary>
    public static bool IsDescendantOf(this Transform gameObject, Transform ancestorCandidate)
    {
        if (gameObject == null || ancestorCandidate == null)
        {
            return false;
        }
        Transform parent = gameObject;
        while (parent != null)
        {
            if (parent.parent == ancestorCandidate)
            {
                return true;
            }
            parent = parent.parent;
        }
        return false;
    }
    #endregion
}
