/*
 * Serializable field type pairing a LayoutCellGroupComponent with a LayoutCellGroupReference; grid
 * cells resolve their group through it.
 */
using Values;
namespace Rentetor.Tools.GUI
{
    [System.Serializable]
    public class LayoutCellGroupValueRef : ValueReference<LayoutCellGroupComponent, LayoutCellGroupReference>
    {
        public LayoutCellGroupValueRef(LayoutCellGroupComponent value) : base(value)
        {
        }
    }
}
