/*
 * Serializes a reference to one action map inside an InputActionAsset as the asset plus the map's
 * Guid string, and resolves it lazily into a cached map. An Odin dropdown source lists the asset's
 * maps so the id can be picked. InputActionMapState pairs a map value asset with a flag that Apply
 * writes as the map's enabled state.
 */
using Values;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs
{
    [System.Serializable]
    public class InputActionMapReference
    {
        public InputActionMap Map
        {
            get
            {
                // The cached map is reused only while its id still equals the stored id; new Guid
                // throws FormatException if _mapId is not a valid Guid string.
                if (_cacheMap != null && !_mapId.IsNullOrEmpty() && _cacheMap.id == new Guid(_mapId))
                    return _cacheMap;
                if (_asset == null || _mapId.IsNullOrEmpty())
                    return _cacheMap = null;
                _cacheMap = _asset.FindActionMap(new Guid(_mapId));
                return _cacheMap;
            }
            // Setting null clears all three fields; otherwise the asset and id are taken from the
            // map itself, so the three stay consistent.
            set
            {
                if (value == null)
                {
                    _cacheMap = null;
                    _asset = null;
                    _mapId = string.Empty;
                }
                else
                {
                    _cacheMap = value;
                    _asset = value.asset;
                    _mapId = value.id.ToString();
                }
            }
        }
        public Guid MapID 
        { 
            get 
            { 
                // An empty id yields Guid.Empty instead of being parsed.
                if(_mapId.IsNullOrEmpty())
                    return default;
                return new Guid(_mapId);
            }
        }

        [SerializeField] private InputActionAsset _asset;
        [SerializeField] private string _mapId = String.Empty;
        [NonSerialized] private InputActionMap _cacheMap;

        private IEnumerable<ValueDropdownItem<string>> GetMapIds()
        {
            // The first entry maps "none" to an empty id, which Map treats as no map.
            yield return new ValueDropdownItem<string>("none", string.Empty);
            if (_asset == null)
                yield break;
            foreach (var item in _asset.actionMaps)
            {
                yield return new ValueDropdownItem<string>(item.name, item.id.ToString());
            }
        }

        private bool IsEnabled 
        { 
            get 
                {
                    var map = Map;
                    return map?.enabled ?? false;
                } 
            set
            {
                Map.SafeSetEnable(value);
            }
        }
    }
    [Serializable]
    internal struct InputActionMapState
    {
        [SerializeField] private InputActionMapValue _map;
        [SerializeField] private bool _enabled;

        public void Apply()
        {
            _map.SafeGetValue().SafeSetEnable(_enabled);
        }
    }
}
