/*
 * Abstract base for poolable popup parts that each render one description item and clear
 * themselves on reset. Prepare is an empty hook.
 */
using UnityEngine.EventSystems;

namespace Rentetor.Tools.GUI.Popups
{
    public abstract class DescriptionModule : UIBehaviour, IPoolable
    {
        public DescriptionPopup popup;

        public abstract void Process(DescriptionItem item);

        public abstract void ResetElement();

        public void Prepare()
        {
        }
    }
}
