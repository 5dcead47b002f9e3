/*
 * Popup trigger that exposes at most one link, which is either a context's unique id or a string
 * set directly, and spans the component's whole rect on screen. Both lookups fill the link info
 * from the rect's screen corners whether or not a link is set. They report success only when the
 * link is non-empty.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups
{
    public class LinkTrigger : MonoBehaviour, IPopupTrigger
    {
        private string _link;

        private RectTransform _rect;
        private RectTransform Rect => _rect ??= GetComponent<RectTransform>();

        private Vector3[] _corners;
        /// <summary>
        /// A four-element corner buffer reused by every query instead of being allocated each time.
        /// </summary>
        private Vector3[] Corners => _corners ??= new Vector3[4];

        public void SetContext(IContextualizable ctx)
        {
            // A null context clears the link.
            _link = ctx?.UniqueId;
        }

        public void SetLink(string link)
        {
            _link = link;
        }

        public bool TryGetIntersectingLink(Vector3 position, Camera camera, out LinkInfo link)
        {
            // The result depends only on whether a link is set; the position argument is never
            // compared with the corners.
            var hasLink = !_link.IsNullOrEmpty();
            Rect.GetScreenCorners(Corners, camera);
            link = new LinkInfo()
            {
                link  = _link,
                start = Corners[0],
                end   = Corners[3]
            };

            return hasLink;
        }

        public int LinkCount()
        {
            if (!_link.IsNullOrEmpty())
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// The index is not checked, because there is never more than one link. The corners here
        /// are computed with a null camera.
        /// </summary>
        public bool TryGetLink(int index, out LinkInfo link)
        {
            Rect.GetScreenCorners(Corners, null);
            link = new LinkInfo()
            {
                link  = _link,
                start = Corners[0],
                end   = Corners[3]
            };

            return !_link.IsNullOrEmpty();
        }
    }

    public static class LinkTriggerExtensions
    {
        /// <summary>
        /// Does nothing when the trigger is missing; otherwise it sets the link from the context's
        /// unique id.
        /// </summary>
        public static void SafeSetLink(this LinkTrigger link, IContextualizable context)
        {
            if (link.IsNull())
            {
                return;
            }

            link.SetContext(context);
        }
    }
}
