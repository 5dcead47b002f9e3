/*
 * Navigation group whose items come from a list set in the inspector, copied into the item list on
 * every refresh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.Navigation
{
    public class DirectionHardNavigableGroup : ADirectionNavigableGroup
    {
        [SerializeField] List<ANavigable> _navigables;

        protected override void RefreshItems(List<INavigable> items)
        {
            items.Clear();
            items.AddRange(_navigables);
        }

        void FillWithChild()
        {
            this.FillChildElement(_navigables);
        }
    }
}
