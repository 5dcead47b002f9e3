/*
 * Asset holding a shared SSmoothDamp setting that other objects can reference.
 */
using Rentetor.Tools;
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/SmoothDampValue")]
    public class SmoothDampValue : Value<SSmoothDamp>
    {
    }
}
