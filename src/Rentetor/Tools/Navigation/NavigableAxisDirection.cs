/*
 * Handles UI move events by picking the nearest other navigable in the parent NavigationGroup
 * along the move direction and making it the selected object. OnMove gathers candidates into a
 * reused list, turns the event into a direction vector, and asks NavigationUtility.FindClosest for
 * the best match. The _loop flag and a fixed constant are also passed to that call. On a hit it
 * sets eventData.selectedObject and consumes the event. The component also acts as an INavigable
 * whose interactability follows its UIInteractable.
 */
namespace Rentetor.Tools.Navigation
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using Rentetor.Tools.GUI;

    [RequireComponent(typeof(UIInteractable))]
    public class NavigableAxisDirection : UIBehaviour, INavigable, IMoveHandler
    {
        /// <summary>
        /// When true, candidates that report IsInteractable as false are never offered to
        /// FindClosest.
        /// </summary>
        [SerializeField] private bool                   _skipNonInteractable = true;
        [SerializeField] private bool                   _loop;

        private UIInteractable                          _interactable;
        private NavigationGroup                         _navigationGroup;
        private List<Component>                         _navigables;

        private UIInteractable                          Interactable => _interactable ?? (_interactable = GetComponent<UIInteractable>() ?? gameObject.AddComponent<UIInteractable>());
        /// <summary>
        /// Looked up among the parents on first access and cached after that.
        /// </summary>
        private NavigationGroup                         NavigationGroup => _navigationGroup ?? (_navigationGroup = GetComponentInParent<NavigationGroup>());
        /// <summary>
        /// A single list reused by every OnMove to avoid allocating one per event. It is cleared
        /// before each fill.
        /// </summary>
        private List<Component>                         Navigables => _navigables ?? (_navigables = new());

        /// <summary>
        /// Returns true if the current gameobject is interactable immediately.
        /// </summary>
        public bool                                     IsInteractable => Interactable.AllowInteraction == true && isActiveAndEnabled == true;
        GameObject                                      INavigable.gameObject => gameObject;

        public void                                     OnMove(AxisEventData eventData)
        {
            // Events already used by another handler are left alone, as are moves while this
            // component is inactive or disabled.
            if (eventData.used == true || isActiveAndEnabled == false)
            {
                return;
            }

            List<Component> navigables = Navigables;
            navigables.Clear();

            if (TryGetNavigables(_skipNonInteractable, navigables) == false)
            {
                return;
            }

            Component closest = NavigationUtility.FindClosest(transform, navigables, GetDir(eventData), _loop, 0.7071068f);

            if (closest != null)
            {
                // Selection changes through the event data, and the event is marked used only when
                // a target was found.
                eventData.selectedObject = closest.gameObject;
                eventData.Use();
            }
        }

        private bool                                    TryGetNavigables(bool interactableOnly, List<Component> navigables)
        {
            NavigationGroup navigationGroup = NavigationGroup;

            // Relies on the implicit bool conversion, so a missing group makes the method return
            // false and OnMove does nothing.
            if (navigationGroup == true)
            {
                foreach (INavigable navigable in navigationGroup.GetAllNavigables())
                {
                    // Excludes any navigable that shares this gameObject, including this component
                    // itself.
                    if (navigable.gameObject == gameObject)
                    {
                        continue;
                    }

                    if (interactableOnly == true && navigable.IsInteractable == false)
                    {
                        continue;
                    }

                    // Only navigables that are Components are kept, since FindClosest works on
                    // Component transforms.
                    if (navigable is Component component)
                    {
                        navigables.Add(component);
                    }
                }
                // Returns true whenever a group exists, even if no candidate was added.
                return true;
            }

            return false;
        }

        private Vector3                                 GetDir(AxisEventData eventData)
        {
            // An analog move vector takes precedence; moveDir is used only when the vector is
            // zero. The Vector2 is widened to a Vector3 with z set to 0.
            if (eventData.moveVector != Vector2.zero)
            {
                return eventData.moveVector;
            }

            switch (eventData.moveDir)
            {
                case MoveDirection.Left:
                    return Vector3.left;
                case MoveDirection.Up:
                    return Vector3.up;
                case MoveDirection.Down:
                    return Vector3.down;
                case MoveDirection.Right:
                    return Vector3.right;
            }

            // MoveDirection.None and any other value give a zero direction.
            return Vector3.zero;
        }
    }
}
