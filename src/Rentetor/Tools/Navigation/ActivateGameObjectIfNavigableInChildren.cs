/*
 * Turns a list of GameObjects on or off depending on whether this component's own transform has
 * Navigable descendants that qualify. Enabling, canvas group changes, child list changes and
 * navigation change messages only set a dirty flag. LateUpdate then does at most one hierarchy
 * scan per frame and clears the flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Navigation
{
    /// <summary>
    /// Activates or deactivates a GameObject based on whether a the parent Navigable contains Interactable navigables in its children.
    /// </summary>
    public class ActivateGameObjectIfNavigableInChildren : UIBehaviour, INavigationChangeHandler, IInterfaceMessageHandler
    {
        [SerializeField] List<GameObject> _gameObjects = null;
        /// <summary>
        /// With true, the objects are shown when a qualifying Navigable exists and hidden
        /// otherwise. False reverses this.
        /// </summary>
        [SerializeField] bool _activeState = true;
        [SerializeField] bool _interactableOnly = true;
        /// <summary>
        /// A value of 0 scans direct children only, and each extra unit adds one level of depth.
        /// The default 10 reaches 11 levels below this transform.
        /// </summary>
        [SerializeField] int _deepLevel = 10;

        bool _isDirty;

        protected override void OnEnable()
        {
            _isDirty = true;
            base.OnEnable();
        }
        protected override void OnCanvasGroupChanged()
        {
            _isDirty = true;
            base.OnCanvasGroupChanged();
        }
        void OnTransformChildrenChanged()
        {
            _isDirty = true;
        }
        public void OnNavigationChange()
        {
            _isDirty = true;
        }
        void LateUpdate()
        {
            if (_isDirty)
            {
                Refresh();
            }
        }
        void Refresh()
        {
            if (HasInteractableChildren(transform, _interactableOnly, _deepLevel))
            {
                Activate();
            }
            else
            {
                Deactivate();
            }
            // The flag is cleared only after the objects are set, so changes reported during the
            // same frame are merged into this one refresh.
            _isDirty = false;
        }
        void Activate()
        {
            SetActive(_activeState);
        }
        void Deactivate()
        {
            SetActive(!_activeState);
        }
        void SetActive(bool active)
        {
            foreach (var line in _gameObjects)
            {
                // Unity's bool conversion skips entries that are unassigned or destroyed.
                if (line)
                {
                    line.SetActive(active);
                }
            }
        }

        bool HasInteractableChildren(Transform root, bool interactableOnly, int deepLevel)
        {
            for (int i = 0; i < root.childCount; i++)
            {
                Transform child = root.GetChild(i);
                Navigable currentChild = child.GetComponent<Navigable>();
                if (currentChild != null)
                {
                    // Either test is enough to stop the whole scan with true.
                    if (interactableOnly ? currentChild.IsInteractable : currentChild.isActiveAndEnabled)
                    {
                        return true;
                    }
                }
                // Recursion also goes below children whose Navigable failed the test, so a
                // qualifying grandchild still counts.
                if (deepLevel > 0)
                {
                    if (HasInteractableChildren(child, interactableOnly, deepLevel - 1))
                        return true;
                }
            }
            return false;
        }
    }
}
