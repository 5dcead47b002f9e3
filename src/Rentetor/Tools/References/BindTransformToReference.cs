/*
 * Keeps a Transform parented under whatever the TransformReference holds. It subscribes from Awake
 * until OnDestroy, and each callback reparents _transform, or this object's own transform when
 * _transform is unset.
 */
using System;
using Rentetor.Tools.Extensions;
using UnityEngine;

namespace Rentetor.Tools.References
{
    internal class BindTransformToReference : MonoBehaviour
    {
        [SerializeField] private TransformReference _reference;
        [SerializeField] private Transform _transform;
        private Action _onUpdateAction;
        /// <summary>
        /// Cached so that subscribing and unsubscribing pass the same delegate instance.
        /// </summary>
        private Action OnUpdateAction => _onUpdateAction ??= OnUpdate;

        private void Awake()     => Register(true);
        private void OnDestroy() => Register(false);

        private void Register(bool toggle)       => _reference.Listen(this, OnUpdateAction, toggle);
        private void OnUpdate() { (_transform.IsNotNull() ? _transform : transform).SetParent(_reference.SafeGetObject()); }
    }
}
