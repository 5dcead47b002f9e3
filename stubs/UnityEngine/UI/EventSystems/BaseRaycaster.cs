// Stand-in for UnityEngine.EventSystems.BaseRaycaster (Unity's uGUI package): the enabled raycasters,
// asked by EventSystem.RaycastAll.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        private static readonly List<BaseRaycaster> s_active = new List<BaseRaycaster>();

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        public abstract Camera eventCamera { get; }

        public virtual int sortOrderPriority => int.MinValue;

        public virtual int renderOrderPriority => int.MinValue;

        // The topmost raycaster above this one (itself when there is none).
        public BaseRaycaster rootRaycaster
        {
            // Recomputed on each read in this stub; Unity caches the root raycaster and clears the
            // cache when the parent hierarchy changes.
            get
            {
                BaseRaycaster root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var raycaster = t.GetComponent<BaseRaycaster>();
                    if (raycaster != null)
                    {
                        root = raycaster;
                    }
                }

                return root;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_active.Contains(this))
            {
                s_active.Add(this);
            }
        }

        protected override void OnDisable()
        {
            s_active.Remove(this);
            base.OnDisable();
        }

        internal static List<BaseRaycaster> Active => s_active;

        internal static void ResetAll()
        {
            s_active.Clear();
        }

        public override string ToString()
        {
            return GetType().Name + " on " + name;
        }
    }
}
