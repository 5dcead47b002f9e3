/*
 * Asset, creatable from the asset menu, that maps InputActionReference keys to text entries.
 */
using Rentetor.Tools.Tables;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs {
    [CreateAssetMenu(fileName = "InputActionTextTable" + ".textTable.asset", menuName = nameof(Rentetor) + "/Inputs/" + nameof(InputActionTextTable))] 
    public class InputActionTextTable : TextTable<InputActionReference> { }
}
