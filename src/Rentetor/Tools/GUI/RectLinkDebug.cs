/*
 * Every frame, in edit mode as well, builds a link between the world rects of _start and _end at
 * the given anchors and passes it to a RectLinkView, with false for the local flag so the view
 * treats them as world coordinates.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.GUI
{
    [ExecuteAlways]
    internal class RectLinkDebug : UIBehaviour
    {
        [SerializeField] private RectTransform _start;
        [SerializeField] private RectTransform _end;
        [SerializeField] private Vector2       _startAnchor;
        [SerializeField] private Vector2       _endAnchor;
        [SerializeField] private RectLinkView  _link;

        private void Update()
        {
            var rect = new RectLinkView.SRectLink
            {
                Start = _start?.GetWorldRect() ?? default,
                End = _end?.GetWorldRect() ?? default,
                StartAnchor = _startAnchor,
                EndAnchor = _endAnchor,
            };
            _link.SetLink(rect, false);
        }
    }
}
