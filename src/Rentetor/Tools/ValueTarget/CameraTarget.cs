/*
 * Base for value targets that carry a Camera.
 */
using UnityEngine;
using Rentetor.Tools.References;

namespace Rentetor.Tools.ValueTarget
{
    public abstract class CameraTarget : ValueTarget<Camera, CameraReference, CameraValueRef>
    {

    }
}
