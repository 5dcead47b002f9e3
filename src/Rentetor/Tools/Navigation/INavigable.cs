/*
 * A navigation element that reports whether it is active and interactable, and exposes its
 * GameObject.
 */
using UnityEngine;

namespace Rentetor.Tools.Navigation
{
    public interface INavigable
    {
        bool IsActive();
        GameObject gameObject { get; }
        bool IsInteractable { get; }
    }
}
