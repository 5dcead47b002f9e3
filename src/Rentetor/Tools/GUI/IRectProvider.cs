/*
 * Provides a world-space rect and returns a bool saying whether one was provided.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    public interface IRectProvider
    {
        bool TryGetWorldRect(out Rect rect);
    }
}
