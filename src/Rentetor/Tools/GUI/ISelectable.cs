/*
 * A selectable item with a sprite and a display name, plus update callback registration.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    public interface ISelectable : IUpdateable, IUpdateable<Action>
    {
        Sprite Sprite { get; }
        string DisplayName { get; }
    }
}
