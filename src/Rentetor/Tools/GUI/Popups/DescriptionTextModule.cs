/*
 * Description module that writes an item's content into a string target and activates it. Reset
 * empties the value and deactivates the target's game object.
 */
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups
{
    internal class DescriptionTextModule : DescriptionModule
    {
        [SerializeField]
        private StringTarget _text;

        public override void Process(DescriptionItem item)
        {
            _text.SafeSetValue(item.content);
            _text.SafeSetGameobjectActive(true);
        }

        public override void ResetElement()
        {
            _text.SafeSetValue(null);
            _text.SafeSetGameobjectActive(false);
        }
    }
}
