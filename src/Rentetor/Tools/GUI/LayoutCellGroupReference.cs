/*
 * Asset type that holds a LayoutCellGroupComponent, creatable from the Rentetor/GUI asset menu,
 * through which groups and cells find each other.
 */
using UnityEngine;
using Rentetor.Tools.References;
namespace Rentetor.Tools.GUI
{
    [CreateAssetMenu(fileName = nameof(LayoutCellGroupReference) + ".cellGroup.reference.asset", menuName = "Rentetor" + "/GUI/" + nameof(LayoutCellGroupReference))]
    public class LayoutCellGroupReference : Reference<LayoutCellGroupComponent>
    {}
}
