/*
 * Layout contract whose add and remove calls return an IEnumerator the caller waits on while the
 * popup is placed and faded.
 */
using System.Collections;
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups.Layout
{
    public abstract class PopupsLayoutBase : MonoBehaviour
    {
        public abstract IEnumerator AddPopup(RectTransform prev, IPopupLayoutElement popup);

        public abstract IEnumerator RemovePopup(IPopupLayoutElement popup);
    }
}
