/*
 * A serializable integer range whose min and max are both inclusive, edited in the inspector.
 */
using System;
using UnityEngine;

[Serializable]
public struct IntRange
{
    [Tooltip("Min Inclusif")]
    public int min;

    [Tooltip("Max Inclusif")]
    public int max;
}
