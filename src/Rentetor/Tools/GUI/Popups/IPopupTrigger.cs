/*
 * A popup trigger that exposes its links by index and finds the link at a position viewed through
 * a camera.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups
{
    public interface IPopupTrigger
    {
        bool TryGetIntersectingLink(Vector3 position, Camera camera, out LinkInfo link);

        int LinkCount();
        bool TryGetLink(int index, out LinkInfo link);
    }
}
