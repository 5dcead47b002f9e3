// Stand-in for UnityEngine.CanvasGroup (Unity's UI module): alpha, interactable, blocksRaycasts and
// ignoreParentGroups for a UI subtree; a change sends OnCanvasGroupChanged to the UIBehaviours below.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    [DisallowMultipleComponent]
    public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        private float _alpha = 1f;
        private bool _interactable = true;
        private bool _blocksRaycasts = true;
        private bool _ignoreParentGroups;

        public float alpha
        {
            get => _alpha;
            set
            {
                value = Mathf.Clamp01(value);
                if (_alpha == value)
                {
                    return;
                }

                _alpha = value;
                SendChanged();
            }
        }

        public bool interactable
        {
            get => _interactable;
            set
            {
                if (_interactable == value)
                {
                    return;
                }

                _interactable = value;
                SendChanged();
            }
        }

        public bool blocksRaycasts
        {
            get => _blocksRaycasts;
            set
            {
                if (_blocksRaycasts == value)
                {
                    return;
                }

                _blocksRaycasts = value;
                SendChanged();
            }
        }

        public bool ignoreParentGroups
        {
            get => _ignoreParentGroups;
            set
            {
                if (_ignoreParentGroups == value)
                {
                    return;
                }

                _ignoreParentGroups = value;
                SendChanged();
            }
        }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            return _blocksRaycasts;
        }

        private void OnEnable()
        {
            SendChanged();
        }

        private void OnDisable()
        {
            SendChanged();
        }

        private void OnTransformParentChanged()
        {
            SendChanged();
        }

        private void SendChanged()
        {
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                return;
            }

            foreach (var behaviour in gameObject.GetComponentsInChildren<UIBehaviour>())
            {
                if (behaviour != null)
                {
                    StandIn.Host.Send(behaviour, "OnCanvasGroupChanged");
                }
            }
        }

        // Combines the enabled groups on target and above: alpha multiplies, interactable and
        // blocksRaycasts need every group to allow them; a group ignoring its parents ends the walk.
        internal static void Inherited(Transform target, out float alpha, out bool interactable, out bool blocksRaycasts)
        {
            alpha = 1f;
            interactable = true;
            blocksRaycasts = true;
            for (var t = target; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled)
                {
                    continue;
                }

                alpha *= group._alpha;
                interactable &= group._interactable;
                blocksRaycasts &= group._blocksRaycasts;
                if (group._ignoreParentGroups)
                {
                    break;
                }
            }
        }
    }
}
