/*
 * Serializable holder for a Unity asset reference that forwards UniqueId and DisplayName to that
 * asset, giving null when Obj.Safe() returns null.
 */
using System;
using Rentetor.Tools.Localization;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace Rentetor.Tools
{
    [Serializable]
    public class ContextualizableAssetWrapper<T> : IContextualizable, IUniqueId where T : UnityEngine.Object, IContextualizable
    {
        [SerializeField]
        public T Obj;

        public string UniqueId => ((IUniqueId)Obj.Safe())?.UniqueId;

        public string DisplayName => Obj.Safe()?.DisplayName;
    }
}
