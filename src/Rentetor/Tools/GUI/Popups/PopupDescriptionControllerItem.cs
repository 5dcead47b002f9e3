/*
 * List item that turns a contextualizable item into a popup: it looks up the item's unique id in a
 * link resolver and shows the resolved description with a fade-in. Each Setup first stops the
 * previous fade and resets the popup. When the id doesn't resolve, the popup stays reset and is
 * neither prepared nor faded.
 */
using Rentetor.Helpers.Coroutines;
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups
{
    public class PopupDescriptionControllerItem : UIControllerItem<IContextualizable>
    {
        [SerializeField]
        private LinkResolver _resolver;

        [SerializeField]
        private DescriptionPopup _popup;
        
        private WaitForRentetorCoroutine _routine;

        public override void Setup(IContextualizable item)
        {
            _routine.SafeStopIfRunning();
            _popup.ResetElement();
            if (!_resolver.TryGetLinkedText(item.UniqueId, out var description))
            {
                return;
            }
            _popup.Prepare();
            _popup.SetDescription(description);
            
            // Kept so the next Setup can stop this fade before starting another one.
            _routine = CoroutineHelper.StartCoroutine(_popup.Fade(true));
        }

        public override void Prepare()
        {
            _popup.Prepare();
        }
        
        public override void ResetElement()
        {
            _popup.ResetElement();
        }
    }
}
