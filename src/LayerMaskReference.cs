/*
 * Finds which of the 32 layer bits are set in the referenced LayerMask and reports them as indices
 * or as layer names. Every method tests bit i with value == (value | 1 << i), which is true
 * exactly when that bit is already set.
 */
using Rentetor.Tools.References;
using UnityEngine;

[CreateAssetMenu(menuName = "Rentetor/References/LayerMask")]
public class LayerMaskReference : Reference<LayerMask>
{
    /// <summary> Return the layerMask single layer number </summary>
    public int GetLayer()
    {
        // The scan starts at bit 0, so the lowest set layer wins: a mask of 10 (bits 1 and 3)
        // returns 1, and an empty mask returns -1.
        for (int i = 0; i < 32; i++)
        {
            if (Object.value == (Object.value | (1 << i)))
            {
                return i;
            }
        }
        return -1;
    }

    public int[] GetLayers()
    {
        int layerCount = 0;
        // The first pass counts the set bits so the array has exactly that size; the second pass
        // fills it in ascending order, so a mask of 10 gives [1, 3].
        for (int i = 0; i < 32; i++)
        {
            if (Object.value == (Object.value | (1 << i)))
            {
                layerCount++;
            }
        }
        int[] layers = new int[layerCount];
        int index = 0;
        for (int i = 0; i < 32; i++)
        {
            if (Object.value == (Object.value | (1 << i)))
            {
                layers[index] = i;
                index++;
            }
        }
        return layers;
    }

    /// <summary>
    /// Returns the name of the lowest set layer, or an empty string when no bit in 0 to 31 is set.
    /// </summary>
    public string GetLayerName()
    {
        for (int i = 0; i < 32; i++)
        {
            if (Object.value == (Object.value | (1 << i)))
            {
                return LayerMask.LayerToName(i);
            }
        }
        return string.Empty;
    }

    public string[] GetLayerNames()
    {
        // Uses the same count-then-fill passes as GetLayers, with the names in ascending bit
        // order.
        int layerCount = 0;
        for (int i = 0; i < 32; i++)
        {
            if (Object.value == (Object.value | (1 << i)))
            {
                layerCount++;
            }
        }
        string[] layerNames = new string[layerCount];
        int index = 0;
        for (int i = 0; i < 32; i++)
        {
            if (Object.value == (Object.value | (1 << i)))
            {
                layerNames[index] = LayerMask.LayerToName(i);
                index++;
            }
        }
        return layerNames;
    }
}
