/*
 * Holds an action asset and a control-scheme name, which are what get serialized, and resolves the
 * scheme itself when asked. ControlScheme returns the cached scheme while its name still equals
 * the stored name. Otherwise it looks the name up in the asset again and caches the result, null
 * included. InputControlSchemeReference is the asset type that holds one such wrapper, and
 * InputControlSchemeRegister fills it with the player's current scheme.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs
{
    [Serializable]
    public class InputControlSchemeRef
    {
        #region Property
        /// <summary>
        /// Gives null when the asset is missing, the name is empty, or FindControlScheme does not
        /// find the name.
        /// </summary>
        public InputControlScheme? ControlScheme
        {
            get
            {
                if (_cachedControlScheme.HasValue)
                {
                    var scheme = _cachedControlScheme.Value;
                    if (scheme.name == _controlSchemeName)
                    {
                        return _cachedControlScheme;
                    }
                }

                return _cachedControlScheme = _asset == null || _controlSchemeName.IsNullOrEmpty()
                    ? null :
                    _asset.FindControlScheme(_controlSchemeName);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Seeds the cache with the given scheme, so the first read needs no lookup; a null scheme
        /// stores an empty name.
        /// </summary>
        public InputControlSchemeRef(InputActionAsset asset, InputControlScheme? controlScheme)
        {
            _asset = asset;
            _controlSchemeName = controlScheme.HasValue ? controlScheme.Value.name : String.Empty;
            _cachedControlScheme = controlScheme;
        }
        #endregion

        #region Unity Callback

        public override string ToString()
        {
            return ControlScheme?.ToString() ?? "<null>";
        }
        #endregion

        [SerializeField] private string _controlSchemeName;
        [SerializeField] private InputActionAsset _asset;
        [NonSerialized] private InputControlScheme? _cachedControlScheme;
        #region UnderEditor

        IEnumerable<ValueDropdownItem<string>> GetSchemeNames()
        {
            yield return new ValueDropdownItem<string>("<none>", String.Empty);

            if (_asset == null)
            {
                yield break;
            }

            foreach (var schemeName in _asset.controlSchemes)
            {
                yield return new ValueDropdownItem<string>(schemeName.name, schemeName.name);
            }
        }
        #endregion
    }

    [CreateAssetMenu(fileName = "InputControlSchemeReference.inputControlScheme.ref.asset",
        menuName = "Rentetor/Reference/InputControlSchemeReference")]
    public class InputControlSchemeReference : Tools.References.Reference<InputControlSchemeRef>
    {
    }
}
