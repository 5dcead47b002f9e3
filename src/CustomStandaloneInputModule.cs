using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A <see cref="StandaloneInputModule"/> for which we can add ignored raycast targets.
/// Also provides some usefull stuff.
/// </summary>
public class CustomStandaloneInputModule : StandaloneInputModule
{
    [SerializeField]
    private List<GameObject> _ignoreForRaycast;

    /// <summary>
    /// Every enabled module registers here, and the first live one in enable order serves the
    /// static accessors below.
    /// </summary>
    private static List<CustomStandaloneInputModule> _instances;

    private static List<CustomStandaloneInputModule> Instances => _instances ??= new List<CustomStandaloneInputModule>(10);

    private static CustomStandaloneInputModule Instance
    {
        get
        {
            // Destroyed modules compare equal to null under Unity's overloaded equality, so they
            // are skipped rather than returned.
            foreach (var instance in Instances)
            {
                if (instance != null)
                    return instance;
            }

            return null;
        }
    }

    /// <summary>
    /// Pointer data of the left mouse button.
    /// </summary>
    public static PointerEventData CurrentEventData
    {
        get
        {
            // Throws if no module is enabled, since Instance is then null; returns null when the
            // left button has no pointer data yet.
            Instance.m_PointerData.TryGetValue(kMouseLeftId, out var eventData);
            return eventData;
        }
    }

    /// <summary>
    /// The object currently under the pointer, or null if there is none or if it is ignored.
    /// </summary>
    public static GameObject CurrentRaycast
    {
        get
        {
            var raycast = CurrentEventData?.pointerCurrentRaycast.gameObject;
            // An ignored target reads as nothing under the pointer, so callers treat it like empty
            // space.
            if (raycast == null || Instance.IsIgnored(raycast))
                return null;

            return raycast;
        }
    }

    public static bool IsCurrentRaycastUI
    {
        get
        {
            // Reads CurrentRaycast twice; both reads resolve against the same pointer data within
            // one call.
            if (CurrentRaycast == null)
                return false;

            return CurrentRaycast.GetComponent<UIBehaviour>() != null;
        }
    }

    public static bool Dragging
    {
        get
        {
            var eventData = CurrentEventData;
            if (eventData == null)
                return false;

            // True only while a click is still possible and the press landed on an ignored object.
            if (eventData.eligibleForClick)
                return Instance.IsIgnored(eventData.pointerCurrentRaycast.gameObject);

            return false;
        }
    }

    #region MonoBehaviour

    protected override void OnEnable()
    {
        base.OnEnable();
        // OnEnable and OnDisable keep the list in step with the enabled state, so a disabled
        // module never answers the static queries.
        Instances.Add(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Instances.Remove(this);
    }

    protected override void OnDestroy()
    {
        // Calls the base OnDisable rather than the base OnDestroy; Remove on an already-removed
        // instance does nothing.
        base.OnDisable();
        Instances.Remove(this);
    }

    #endregion MonoBehaviour

    /// <summary>
    /// Test if the current raycast is a child of one of the transform given.
    /// </summary>
    public static bool IsRaycastChildOf(List<Transform> parents)
    {
        var current = CurrentRaycast?.transform;
        if (current == null)
            return false;

        // Starts at the parent, so the hit object itself is never tested against the list.
        for (var parent = current.parent; parent != null; parent = parent.parent)
        {
            if (parents.Contains(parent))
                return true;
        }

        return false;
    }

    #region Utility

    /// <summary>
    /// Throws if the serialized list was never assigned.
    /// </summary>
    private bool IsIgnored(GameObject go) => _ignoreForRaycast.Contains(go);

    #endregion Utility
}
