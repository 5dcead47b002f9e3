/*
 * Drives a RectTransform by interpolating it between two RectMaster references, using the incoming
 * float as the interpolation factor. While registered, it listens to both references for two kinds
 * of change: the referenced master being swapped, and the master's rect changing. Both kinds of
 * change funnel into OnValueChanged so the rect is recomputed. It also locks every RectTransform
 * property except the anchors through a DrivenRectTransformTracker, and it releases that lock when
 * unregistered.
 */
using System;
using System.Runtime.CompilerServices;
using Rentetor.Tools.GUI;
using Rentetor.Tools.PropertyDriver;
using Sirenix.OdinInspector;
using UnityEngine;
using Values;

#pragma warning disable 0108
namespace Rentetor.Tools.ValueTarget {
public class FloatTargetLerpRect : FloatTarget {
    #region Unity LifeCycle
#pragma warning restore 0108

    [SerializeField]      private RectTransform        _target;
    [SerializeField]      private RectMasterValueReference     _start;
    [SerializeField]      private RectMasterValueReference     _end;
    [SerializeField]      private BoolValueRef         _clamp = new(true);

    /// <summary>
    /// All driven properties minus AnchorMin and AnchorMax, so the inspector greys out everything
    /// on the target except its anchors while this component owns it.
    /// </summary>
    private const DrivenTransformProperties LockTransformConfiguration = DrivenTransformProperties.All &
                                                                  ~(DrivenTransformProperties.AnchorMin |
                                                                    DrivenTransformProperties.AnchorMax);

    // Locking & driving properties
    private DrivenRectTransformTracker _tracker;

    /// <summary>
    /// Registration state for the start reference, handed to ListenValueRef by ref so the call can
    /// read and replace what is currently listened to.
    /// </summary>
    private RectMasterReference _registerStartReference;
    private RectMaster          _registerStartMaster;
    
    /// <summary>
    /// Same registration state as above, kept separately for the end reference.
    /// </summary>
    private RectMasterReference _registerEndReference;
    private RectMaster          _registerEndMaster;

#pragma warning restore CS0108 // Member hides inherited member; missing new keyword
    #endregion
    //----------------------------------------------------------
    #region Custom Methods

    private System.Action OnReferenceChangedCallback => _onReferenceChangedCallback ??= OnReferenceValueChanged;
    private System.Action _onReferenceChangedCallback;
    
    /// <summary>
    /// Created once and cached, so every Register call hands ListenValueRef the same delegate
    /// instance.
    /// </summary>
    private System.Action OnMasterRectChangeCallback => _onMasterRectChangeCallback ??= () => OnMasterRectChange();
    private System.Action _onMasterRectChangeCallback;

    /// <summary>
    /// Chains the base registration first, then subscribes to (toggle true) or leaves (toggle
    /// false) both references and the tracker lock.
    /// </summary>
    protected override void AdditionalRegister(bool toggle) {
        base.AdditionalRegister(toggle);
        Register(toggle);
    }

    /// <summary>
    /// _clamp is read through its conversion to bool on every update, so flipping it takes effect
    /// with the next value.
    /// </summary>
    protected override void UpdateTarget(float lerp) {
        if (_clamp){
            _target.Lerp(_start, _end, lerp);
        } else {
            _target.LerpUnclamped(_start, _end, lerp);
        }
    }

    private void Register(bool toggle) {
        _start.ListenValueRef(this, OnMasterRectChangeCallback, OnReferenceChangedCallback, ref _registerStartMaster, ref _registerStartReference, toggle);
        _end  .ListenValueRef(this, OnMasterRectChangeCallback, OnReferenceChangedCallback, ref _registerEndMaster, ref _registerEndReference, toggle);
        // Clearing before adding keeps the tracker at one entry for the target however often
        // Register runs; with toggle false the rect is left unlocked.
        _tracker.Clear();
        if (toggle)
            _tracker.Add(this, _target, LockTransformConfiguration);
    }
    
    private void OnReferenceChanged () {
        Register(isActiveAndEnabled);
        OnMasterRectChange();
    }
    
    /// <summary>
    /// Reached through OnReferenceChangedCallback when a reference changes which master it points
    /// to. It re-registers against the new master using the component's current active state, then
    /// pushes a fresh interpolation.
    /// </summary>
    private void OnReferenceValueChanged () {
        Register(isActiveAndEnabled);
        OnMasterRectChange();
    }
    
    /// <summary>
    /// A change of the master's rect needs no re-registration, only a recomputation of the target.
    /// </summary>
    private void OnMasterRectChange () => OnValueChanged();

    #endregion
}
}
