/*
 * List of shared float assets, with a helper that multiplies their current values together.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(fileName = "FloatListValue", menuName = "Rentetor/Values/FloatListValue")]
    public class FloatListValue : ListValue<FloatValue>
    {
        public float GetProduct()
        {
            // The product starts at one, so an empty list yields 1. Values 2, 0.5 and 3 yield 3.
            float product = 1f;
            int count = Count;

            for (int i = 0; i < count; i++)
            {
                product *= Get(i).GetValue;
            }

            return product;
        }
    }
}
