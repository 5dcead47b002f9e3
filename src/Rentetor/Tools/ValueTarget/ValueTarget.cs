using Rentetor.Tools.PropertyDriver;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.ValueTarget
{
    /// <summary>
    /// This will allow to target a specific data or <see cref="Component"/>
    /// </summary>
    public abstract class ValueTarget : UIBehaviour, IPropertyDriverObject
    {
        /// <summary>
        /// Adds the properties this component writes, so the editor can treat them as driven.
        /// </summary>
        public abstract void FillDrivenProperty(HashSet<SDrivenProperty> tracked);

        public abstract void ResetValue();
    }

    /// <summary>
    /// This will allow to target a specific data or <see cref="Component"/>
    /// </summary>
    /// <typeparam name="T">the <see cref="Type"/> of data targeted</typeparam>
    public abstract class ValueTarget<T> : ValueTarget
    {
        public abstract void SetValue(T value);

        public abstract T GetValue();

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked) { }

        /// <summary>
        /// Resetting writes default(T), which is null for the reference types used here.
        /// </summary>
        public override void ResetValue() => SetValue(default);
    }
}
