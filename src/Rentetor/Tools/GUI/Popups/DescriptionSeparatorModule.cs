/*
 * Description module that turns its separator object on for any item, whatever the item holds, and
 * off again on reset.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups
{
    internal class DescriptionSeparatorModule : DescriptionModule
    {
        [SerializeField]
        private GameObject _separator;

        public override void Process(DescriptionItem item)
        {
            _separator.SafeSetActive(true);
        }

        public override void ResetElement()
        {
            _separator.SafeSetActive(false);
        }
    }
}
