/*
 * Supplies pooled separator modules for description items whose type is Separator. A serializable
 * pool of DescriptionSeparatorModule behaviours is paired with a processor asset that filters
 * items by type.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups
{
    [Serializable] class DSPooler : BehaviourPooler<DescriptionSeparatorModule> {
        public DSPooler(int initialCount) : base(initialCount) { }
    }

    [CreateAssetMenu(fileName = "DescSeparatorPooler", menuName = "Rentetor/GUI/DescSeparatorPooler")]
    class DescSeparatorPooler : DescriptionModulePooler<DescriptionSeparatorModule, DSPooler>
    {
        protected override bool Process(DescriptionItem descriptionItem)
        {
            return descriptionItem.type == EItemType.Separator;
        }
    }
}
