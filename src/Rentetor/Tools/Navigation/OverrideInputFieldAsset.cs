/*
 * Declares two asset types that can be created from the asset Create menu, one for the
 * input-system UI Move field and one for Submit. Each is an empty specialization of
 * AOverrideInputFieldAsset, so all behavior comes from that generic base.
 */
using UnityEngine;
using UnityEngine.InputSystem.UI;
using UnityEngine.EventSystems;

using Sirenix.OdinInspector;

#region InputMoveField
namespace Rentetor.Tools.Navigation {
    [CreateAssetMenu(fileName = "OverrideInputMoveFieldAsset.asset", menuName = "Rentetor/Navigation/OverrideFields/OverrideInputMoveFieldAsset")]
    internal class OverrideInputMoveFieldAsset : AOverrideInputFieldAsset<InputSystemUIFields.Move> {
    }
}
#endregion

#region InputSubmitField
namespace Rentetor.Tools.Navigation {
    [CreateAssetMenu(fileName = "OverrideInputSubmitFieldAsset.asset", menuName = "Rentetor/Navigation/OverrideFields/OverrideInputSubmitFieldAsset")]
    internal class OverrideInputSubmitFieldAsset : AOverrideInputFieldAsset<InputSystemUIFields.Submit> {
    }
}
#endregion
