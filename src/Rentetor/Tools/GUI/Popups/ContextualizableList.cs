/*
 * List value asset of IContextualizable items, creatable from the asset menu; the popup list
 * controller uses it as its data source.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups
{
    [CreateAssetMenu(fileName = "ContextualizableList", menuName = "Rentetor/Values/ContextualizableList")]
    public class ContextualizableList : Values.ListValue<IContextualizable>
    {
    }
}
