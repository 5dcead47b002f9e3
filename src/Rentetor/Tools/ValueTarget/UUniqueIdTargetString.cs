/*
 * Publishes the unique id of a referenced object as a string. On enable, it writes that id into a
 * StringTarget, or this GameObject's name when the reference or its id is missing. It runs in edit
 * mode too through ExecuteAlways, and it declares the target's value setter as driven.
 */
using Rentetor.Tools.PropertyDriver;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;

    /// <summary>
    /// Base class for UUIdTargetString
    /// <br/>Manage data Check & handle event
    /// </summary>
    [ExecuteAlways]
    public abstract class UUniqueIdTargetString<T> : MonoBehaviour, IUniqueId, IPropertyDriverObject where T : UnityEngine.Object, IUniqueId
    {
        #region Serialize
        [SerializeField] private T _id = null;
        [SerializeField] private StringTarget _target = null;
        #endregion Serialize

        #region IUID Impl
        /// <summary>
        /// Falls back to the name when either the referenced object is missing or its id is null.
        /// </summary>
        public string UniqueId => _id.Safe()?.UniqueId ?? name;
        #endregion IUID Impl

        #region IPropertyDriverObject Impl
        public void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            tracked.Add(_target.GetDrivenPropertySetValue());
        }
        #endregion IPropertyDriverObject Impl

        #region UNITY
        protected void OnEnable()
        {
            Register(true);
            // The id is pushed on every enable, so the target picks up changes made while
            // disabled.
            UpdateId();
        }

        private void UpdateId()
        {
            // Sends the resolved id, never null, to the string target.
            _target.SafeSetValue(UniqueId);
        }

        protected void OnDisable()
        {
            Register(false);
        }
        #endregion UNITY

        #region Register
        private void Register(bool toggle)
        {

        }
        #endregion Register

        #region CALLBACK
        private void OnTargetChange()
        {
            if (Application.IsPlaying(this) == false && isActiveAndEnabled == false) return;
            UpdateId();
        }
        #endregion CALLBACK
    }
}
