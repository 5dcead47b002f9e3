/*
 * Asset that merges input actions from a list of action references and a list of input maps into
 * one set without duplicates. The set is built lazily on first use. While building, the asset
 * subscribes to change notifications from both referenced lists. A change marks the set dirty and
 * removes those subscriptions, so the next read rebuilds the set and subscribes again.
 */
using System.Collections.Generic;
using System.Linq;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.Inputs;
using Rentetor.Tools.Tables;
using UnityEngine;
using UnityEngine.InputSystem;
using Values;

namespace Rentetor.Tools.Input
{
    public abstract class InputActionProviderAsset : AProviderAsset<InputAction>
    {
    }

    [CreateAssetMenu(fileName = nameof(InputActionCollectionAsset) + ".asset",
        menuName = "Rentetor/" + nameof(InputActionCollectionAsset))]
    internal class InputActionCollectionAsset : InputActionProviderAsset
    {
        [SerializeField] private InputActionListValueRef _actions;
        [SerializeField] private InputMapListValueRef _maps;

        /// <summary>
        /// Not serialized, so the cached set and dirty flag are never saved with the asset and
        /// start fresh on load.
        /// </summary>
        [System.NonSerialized] private bool _dirty = false;
        [System.NonSerialized] private HashSet<InputAction> _hashSet;

        private List<InputActionMapValue> _registeredMaps;
        private InputMapListValue _registeredMapListValue;
        private InputActionListValue _registeredActionListValue;

        private System.Action _onChangeCallback;

        private System.Action OnChangeCallback => _onChangeCallback ??= OnChange;

        public int Count => ComputeIfNeeded().Count();

        public HashSet<InputAction>.Enumerator GetEnumerator()
        {
            return ComputeIfNeeded().GetEnumerator();
        }

        public override void Fill<TCollection>(TCollection collection) 
        {
            foreach (var action in ComputeIfNeeded())
                collection.Add(action);
        }

        HashSet<InputAction> ComputeIfNeeded()
        {
            // Returns the cache unchanged until OnChange marks it dirty.
            if (_hashSet != null && !_dirty) return _hashSet;

            _dirty = false;
            // The existing set is cleared rather than replaced, so enumerators obtained earlier
            // now see the rebuilt contents.
            if (_hashSet == null) _hashSet = new HashSet<InputAction>(32);
            else _hashSet.Clear();

            var callback = this.OnChangeCallback;
            _actions.ListenValueRef(this, callback,
                ref _registeredActionListValue, toggle: true);

            _maps.ListenValueRef(this, callback, callback,
                ref _registeredMaps,
                ref _registeredMapListValue, toggle: true);

            // Null entries are skipped, and an action found both directly and through a map is
            // stored once.
            foreach (var actionRef in _actions.SafeGetOrDefault().Safe())
                _hashSet.AddNotNull(actionRef);
            foreach (var map in _maps.SafeGetOrDefault().Safe())
                _hashSet.AddRangeNotNull(map.SafeGetMap());

            return _hashSet;
        }

        /// <summary>
        /// Only marks the set dirty instead of rebuilding it, so several changes in a row cost one
        /// rebuild at the next read.
        /// </summary>
        private void OnChange()
        {
            this._dirty = true;

            var callback = this.OnChangeCallback;
            _actions.ListenValueRef(this, callback,
                ref _registeredActionListValue, toggle: false);

            _maps.ListenValueRef(this, callback, callback,
                ref _registeredMaps,
                ref _registeredMapListValue, toggle: false);
        }

        private List<string> DebugAllActions()
        {
            return ComputeIfNeeded().Select(a => a.name).ToList();
        }
    }
}
