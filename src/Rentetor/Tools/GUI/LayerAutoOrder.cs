/*
 * Gives consecutive sorting orders to the direct children of this object when it is enabled.
 * Children are walked first-to-last or last-to-first, starting from a configured order. The order
 * steps up or down by one for each child that has a SortingGroup or a Renderer. Other children are
 * skipped without using up a number. A child that has both components gets the value on its
 * SortingGroup only.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Rentetor.Tools.GUI
{
    public class LayerAutoOrder : MonoBehaviour
    {
        private enum Order {Ascending, Descending}
        private enum Start {First, Last}

        [SerializeField] private Order _order;
        [SerializeField] private Start _startFrom;
        [SerializeField] private int _startOrder;

        private void OnEnable()
        {
            UpdateOrder();
        }

        private void UpdateOrder()
        {
            // Example: start 10, Ascending, from Last, three children where the middle one has
            // neither component: the last child gets 10, the middle is skipped, the first gets 11.
            int order = _startOrder;
            switch (_startFrom)
            {
                case Start.Last:
                {
                    for (int i = transform.childCount - 1; i >= 0; i--)
                    {
                        order = SetOrder(i, order);
                    }
                    break;
                }
                // First, and any other value, walk from index 0 upward.
                default:
                {
                    for (int i = 0, k = transform.childCount; i < k; i++)
                    {
                        order = SetOrder(i, order);
                    }
                    break;
                }
            }
        }

        private int SetOrder(int indexChild, int order)
        {
            Transform transform = this.transform.GetChild(indexChild);
            // The added bool check treats a destroyed component as missing, which the type pattern
            // alone would not.
            if (transform.GetComponent<SortingGroup>() is SortingGroup sortingGroup && sortingGroup)
            {
                sortingGroup.sortingOrder = order;
                return Increment(order);
            }

            if (transform.GetComponent<Renderer>() is Renderer renderer && renderer)
            {
                renderer.sortingOrder = order;
                return Increment(order);
            }

            return order;
        }

        /// <summary>
        /// Descending counts down, for example 10, 9, 8.
        /// </summary>
        private int Increment(int order) =>
            _order switch
            {
                Order.Ascending => order + 1,
                _ => order - 1
            };
    }
}
