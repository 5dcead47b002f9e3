/*
 * Color table asset keyed by integers, creatable from the asset menu.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    [CreateAssetMenu(fileName = "IntColorTable", menuName = "Rentetor/GUI/IntColorTable")]
    public class IntColorTable : ColorTable<int>
    {
    }
}
