/*
 * Serializable field type that resolves a Camera through a CameraReference; the constructor hands
 * an initial Camera to the base.
 */
using System;
using UnityEngine;
using Values;

namespace Rentetor.Tools.References
{
    [Serializable]
    public class CameraValueRef : ValueReference<Camera, CameraReference>
    {
        public CameraValueRef(Camera value) : base(value)
        {
        }
    }

}
