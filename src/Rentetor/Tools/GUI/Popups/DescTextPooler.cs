/*
 * Works like the separator pooler, but for text. The serializable pool holds DescriptionTextModule
 * behaviours, and the processor asset accepts only items typed Text.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups
{
    [Serializable] class DTPooler : BehaviourPooler<DescriptionTextModule> {
        public DTPooler(int initialCount) : base(initialCount) { }
    }

    [CreateAssetMenu(fileName = "DescTextPooler", menuName = "Rentetor/GUI/DescTextPooler")]
    class DescTextPooler : DescriptionModulePooler<DescriptionTextModule, DTPooler>
    {
        protected override bool Process(DescriptionItem descriptionItem)
        {
            return descriptionItem.type == EItemType.Text;
        }
    }
}
