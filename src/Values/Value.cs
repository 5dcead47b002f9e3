/*
 * Non-generic base that lets Value<T> assets of different types be stored together, as the array
 * in ResetValues does.
 */
using Rentetor.Tools.References;
using UnityEngine;

namespace Values
{
    public abstract class Value : Reference
    {
    }
}
