/*
 * Spreads children across an ordered chain of container rects so that, where possible, no
 * container is taller than a maximum height. The last child of an overflowing container moves to
 * the front of the next container. The layout is force-rebuilt after each move so the next height
 * check sees current sizes. Optionally, receiving containers are activated, and afterwards any
 * container without an active child is hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rentetor.Tools.GUI
{
    public class TableLayoutBalancer : UIBehaviour
    {
        [SerializeField]
        private float _maxHeight;

        [SerializeField]
        private bool _deactivateEmptyParents;

        [SerializeField]
        private List<RectTransform> _orderedParents;

        public void Refresh()
        {
            // The rebuild covers this object's own rect, so heights are current before the first
            // comparison.
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
            // The last container has no successor, so it never gives children away and can stay
            // taller than the limit.
            for (int i = 0; i < _orderedParents.Count - 1; i++)
            {
                RectTransform parent  = _orderedParents[i];
                RectTransform nextParent = _orderedParents[i + 1];

                // Balancing stops at the first empty container, and later containers are not
                // processed.
                if (parent.childCount <= 0)
                {
                    break;
                }

                while (parent.rect.height > _maxHeight)
                {
                    Transform child = parent.GetChild(parent.childCount - 1);
                    child.parent = nextParent;

                    // Inserting at index 0 keeps the original order. If children A, B, C overflow,
                    // C moves first and then B is placed before it, giving B, C.
                    child.SetSiblingIndex(0);

                    if (_deactivateEmptyParents)
                    {
                        nextParent.gameObject.SetActive(true);
                    }

                    LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
                }
            }

            if (_deactivateEmptyParents)
            {
                CheckParentsActivation();
            }
        }

        /// <summary>
        /// Hidden children don't count, so a container holding only inactive children is
        /// deactivated.
        /// </summary>
        private void CheckParentsActivation()
        {
            foreach (RectTransform parent in _orderedParents)
            {
                bool isEmpty = true;
                for (int i = 0; i < parent.childCount; i++)
                {
                    if (parent.GetChild(i).gameObject.activeSelf)
                    {
                        isEmpty = false;

                        break;
                    }
                }

                parent.gameObject.SetActive(!isEmpty);
            }
        }
    }
}
