/*
 * Asset type, created from the Rentetor asset menu, that applies the generic input-field override
 * base to the Cancel field of InputSystemUIFields.
 */
using UnityEngine;
using UnityEngine.InputSystem.UI;

namespace Rentetor.Tools.Navigation
{
    [CreateAssetMenu(fileName = "OverrideInputCancelFieldAsset.asset",
                     menuName = "Rentetor/Navigation/OverrideFields/OverrideInputCancelFieldAsset")]
    internal class OverrideInputCancelFieldAsset : AOverrideInputFieldAsset<InputSystemUIFields.Cancel>
    {
    }
}
