/*
 * Drives chains of description popups from pointer hover or from navigation. Each frame it reads
 * the hovered rect, finds a navigation link or PopupTrigger under it, and opens, fixes or closes
 * popups. With the pointer, a popup appears unfixed after an initial delay and becomes fixed once
 * hovering lasts the trigger duration, with the hover sign's fill showing progress. Under
 * navigation, popups open at once. Open popups form an ordered chain, optionally rooted at a
 * PopupTrigger. Leaving the chain closes the popups after the hovered one, or the whole chain.
 * Popups are pooled, and spawning and freeing run as coroutines through the layout.
 */
using Rentetor.Helpers;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.ContextualizedText;
using Rentetor.Tools.FSM;
using Rentetor.Tools.GUI.Popups.Layout;
using Rentetor.Tools.Inputs;
using Rentetor.Tools.Localization;
using Rentetor.Tools.Navigation;
using Rentetor.Tools.References;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Values;

namespace Rentetor.Tools.GUI.Popups
{
    public class PopupsController : MonoBehaviour
    {
        /// <summary>
        /// When enabled, a link already present anywhere in the chain is matched by its text alone.
        /// A fixed entry with that link then stops another popup from opening for it.
        /// </summary>
        [SerializeField] private Values.BoolValueRef _uniqueLink = new BoolValueRef(true);
        [Serializable] class Pooler : BehaviourPooler<DescriptionPopup> { private Pooler(int count) : base(count) { } }

        [SerializeField] private Pooler _pooler;
        [SerializeField] private NavigationManager _navigationManager;
        [SerializeField] private LinkNavigationControler _navigation;
        [SerializeField] private RectTransformReference _hoveredRect;
        [SerializeField] private PopupsLayoutBase _layout;
        [SerializeField] private Image _hoverSign;

        [SerializeField] private AnimSprite _hoverAnim;

        [SerializeField] private FlowPostProcess _postProcess;

        [SerializeField] private EDeltaTime _deltaTime = EDeltaTime.Unscaled;

        /// <summary>
        /// Durations in seconds, advanced with _deltaTime. The initial delays run before a popup
        /// shows, and the trigger durations run from then until it is fixed. The sub variants of
        /// these apply once the chain holds a fixed entry. The sub exit delay closes the popups
        /// after a hovered chain popup, while the plain exit delay clears the whole chain.
        /// </summary>
        [SerializeField] private Values.FloatValueRef _delayBeforeInitialTrigger = new FloatValueRef(0.1f);
        [SerializeField] private Values.FloatValueRef _hoverTriggerDuration = new FloatValueRef(0.3f);
        [SerializeField] private Values.FloatValueRef _hoverExitDuration = new FloatValueRef(.3f);
        [SerializeField] private Values.FloatValueRef _delayBeforeInitialSubTrigger = new FloatValueRef(0.1f);
        [SerializeField] private Values.FloatValueRef _hoverSubTriggerDuration = new FloatValueRef(.2f);
        [SerializeField] private Values.FloatValueRef _hoverSubExitDuration = new FloatValueRef(.2f);
        /// <summary>
        /// _latestOpenedLink keeps the last spawned link. _currentOpenedLink is also reset to null
        /// whenever the chain is fully cleared.
        /// </summary>
        [SerializeField] private StringValue _latestOpenedLink;
        [SerializeField] private StringValue _currentOpenedLink;
        
        private bool CanNavigate => _navigationManager.IsActive;
        private PopupsChain _chain;
        private PopupsChain Chain => _chain ??= new PopupsChain();

        /// <summary>
        /// _triggerTimer stays at zero while nothing is being shown or fixed; HandleDisplay relies
        /// on that zero to know when to start the initial delay.
        /// </summary>
        private float _initialTriggerTimer;
        private float _triggerTimer;
        private float _exitTimer;
        private float _exitSubTimer;
        
        private void Update()
        {
            // Navigation takes precedence: pointer hover is not read in any frame where the
            // navigation manager is active.
            if(CanNavigate)
            {
                UpdateNavigation();
                return;
            }
            UpdatePointer();
        }

        private static Action<PopupTrigger> _onFix = null;
        /// <summary>
        /// Removing first keeps a callback from being registered twice; passing false simply
        /// unsubscribes it.
        /// </summary>
        public static void ListenOnFix(Action<PopupTrigger> callback, bool toggle)
        {
            _onFix -= callback;
            if(toggle) _onFix += callback;
        }
        
        /// <summary>
        /// Per-frame pointer step. Either a PopupTrigger under the hovered rect or a link found by
        /// pointer counts as a hover target. An unfixed popup the pointer has left is dropped
        /// first, which ends the frame. Otherwise, hovering nothing runs the exit logic, and
        /// hovering a target resets both exit timers and then either holds a fixed entry or
        /// advances display timing.
        /// </summary>
        private void UpdatePointer()
        {
            _hoveredRect.SafeGetObject().TryGetComponentInChildren<PopupTrigger>(false, out PopupTrigger trigger);
            var exist = _navigation.TryGetByPointer(_hoveredRect.Object, out var navLink);
            exist |= trigger != null;
            var link = navLink.linkInfo.link;
            if(TryRemoveUnfixedPopup(trigger, link)) return;
            
            if(!exist)
                InvalidHover();
            else
            {
                _exitTimer = 0;
                _exitSubTimer = 0;
                if(IsHoveringFixedEntry(trigger, navLink.trigger, link)) return;
                HandleDisplay(trigger, navLink);
            }
        }
        
        /// <summary>
        /// Runs when the pointer is over no trigger or link, and cancels any pending display. If
        /// the pointer is still inside a chain popup or its root, only the popups after it close,
        /// once the sub exit duration elapses. Outside the chain, everything clears after the exit
        /// duration; at 0.3 seconds and 60 frames per second that takes 18 frames.
        /// </summary>
        private void InvalidHover()
        {
            _triggerTimer = 0;
            _initialTriggerTimer = 0;
            HideFeedback();
            if(Chain.Empty)
            {
                _exitTimer = 0;
                _exitSubTimer = 0;
                return;
            }
            if(Chain.AnyMatches(_hoveredRect.Object,out var match, out var matchesOptionalTrigger))
            {
                _exitTimer = 0;
                // Hovering the innermost popup leaves nothing after it to close, so the sub timer
                // restarts.
                if(!Chain.HasAnyAfter(match, matchesOptionalTrigger))
                {
                    _exitSubTimer = 0;
                    return;
                }
                _exitSubTimer += _deltaTime.DeltaTime();
                if(_exitSubTimer >= _hoverSubExitDuration)
                {
                    CloseAllPopupAfter(match, matchesOptionalTrigger);
                    _exitSubTimer = 0;
                }
            }
            else
            {
                _exitSubTimer = 0;
                _exitTimer += _deltaTime.DeltaTime();
                if(_exitTimer >= _hoverExitDuration)
                {
                    ClearAll();
                    _exitTimer = 0;
                }
            }
        }
        
        /// <summary>
        /// Returns true when the hovered target already corresponds to a fixed part of the chain,
        /// so nothing new is shown or timed. A PopupTrigger counts only if it is the chain's fixed
        /// root. A link counts in three cases: a fixed entry with the same link while links are
        /// unique; a fixed last entry with the same link and trigger; or a fixed entry right after
        /// the hovered popup that shows this link.
        /// </summary>
        private bool IsHoveringFixedEntry(PopupTrigger trigger, IPopupTrigger text, string link)
        {
            var chain = Chain;

            if(trigger!=null)
                return chain.optionalTrigger == trigger && chain.triggerFixed;

            if(_uniqueLink.SafeGetOrDefault() && chain.TryGetLink(link, out var entry) && entry.fix)
            {
                // Zeroing the trigger timer discards any partial fixing progress from before.
                _triggerTimer = 0;
                return true;
            }
            var entries = chain.entries;
            var lastEntry = entries.Last();
            if(link == lastEntry?.link && lastEntry.Match(text) && lastEntry.fix)
            {
                _triggerTimer = 0;
                return true;
            }
            if(entries.TryFind(e => e.Match(_hoveredRect.Object), out var match) && match.fix)
            {
                var next = entries.Next(match);
                if(next != null && next.link == link && next.fix)
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Two-phase timing. The base delay is the initial one while no entry or root is fixed,
        /// otherwise the sub delay. While _triggerTimer is zero or less, the initial timer
        /// accumulates up to the base delay. Once reached, the popup is shown unfixed, and
        /// _triggerTimer is seeded with the base minus the elapsed time, which is zero or negative.
        /// For example, with a base of 0.1 and 0.116 elapsed, the seed is -0.016, so that overshoot
        /// is taken back before fixing progresses. TryFix then adds time on each frame that gets
        /// past the first check.
        /// </summary>
        private void HandleDisplay(PopupTrigger trigger, SNavigationLink navLink)
        {
            float baseDuration = Chain.CountFixEntries() < 1 ?
                _delayBeforeInitialTrigger : _delayBeforeInitialSubTrigger;
            if(_triggerTimer <= 0 && _initialTriggerTimer < baseDuration && baseDuration > 0)
            {
                _initialTriggerTimer += _deltaTime.DeltaTime();
                return;
            }
            if(_initialTriggerTimer >= baseDuration && _triggerTimer == 0)
            {
                _triggerTimer = baseDuration - _initialTriggerTimer;
                _initialTriggerTimer = 0;
                InitialDisplayUnfixed(trigger, navLink);
            }
            TryFix(trigger);
        }
        
        /// <summary>
        /// A link adds an unfixed popup entry to the chain. A PopupTrigger instead clears the whole
        /// chain and becomes its root with no popup of its own, and its listeners are told it
        /// opened.
        /// </summary>
        private void InitialDisplayUnfixed(PopupTrigger trigger, SNavigationLink navLink)
        {
            if(trigger == null)
            {
                DisplayPopup(_hoveredRect.Object, navLink.description, navLink.trigger, navLink.linkInfo.link);
                MoveSignTo(navLink);
            }
            else
            {
                ClearAll();
                trigger.OnOpen();
                Chain.optionalTrigger = trigger;
                Chain.trigRect = trigger.Rect;

                MoveSignTo(trigger);
            }
        }

        /// <summary>
        /// The fill is the elapsed fraction times 1.2, so the sign looks full before fixing
        /// completes; with a 0.3 duration it reaches 1.0 at 0.25. On reaching the duration, the
        /// last entry (or the root, when there are no entries) is fixed. The feedback then plays
        /// out, and fix listeners receive the trigger, which is null when a link was fixed.
        /// </summary>
        private void TryFix(PopupTrigger trigger)
        {
            float duration = Chain.CountFixEntries() < 1 ? _hoverTriggerDuration : _hoverSubTriggerDuration;
            _triggerTimer += _deltaTime.DeltaTime();
            float completion = duration > 0 ? _triggerTimer / duration * 1.2f : 0f;
            SetFeedbackCompletion(completion);
            if(_triggerTimer >= duration)
            {
                Chain.FixLastEntry();
                HideFeedback(true);
                _triggerTimer = 0f;
                _onFix?.Invoke(trigger);
            }
        }
        
        /// <summary>
        /// Drops what the pointer left before it was fixed. An unfixed root trigger other than the
        /// hovered one clears the whole chain. An unfixed last entry whose link differs from the
        /// hovered link is freed and removed. Returning true ends this frame's pointer step, and
        /// the timers zeroed here let the next frame time the new target from the start.
        /// </summary>
        private bool TryRemoveUnfixedPopup(PopupTrigger trigger, string link)
        {
            if(Chain.optionalTrigger != null && Chain.optionalTrigger != trigger && !Chain.triggerFixed)
            {
                _exitTimer = 0;
                _exitSubTimer = 0;
                _triggerTimer = 0;
                HideFeedback();
                Chain.Clear(true);
                return true;
            }
            var lastEntry = Chain.entries.Last();
            if(lastEntry is {fix: false} && lastEntry.link != link)
            {
                Log($"free {lastEntry.popup}",lastEntry.popup);
                // The entry leaves the chain immediately, but the popup returns to the pool only
                // after the layout's removal coroutine finishes.
                CoroutineHelper.StartCoroutine(Free(lastEntry.popup));
                Chain.entries.RemoveLast();
                _exitTimer = 0;
                _exitSubTimer = 0;
                _triggerTimer = 0;
                HideFeedback();
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Navigation counterpart of UpdatePointer, with no timers. Landing on a link or trigger
        /// opens it at once unless it is already in the chain. Landing elsewhere closes the popups
        /// after the matched one, or clears the chain when nothing matches.
        /// </summary>
        private void UpdateNavigation()
        {
            RectTransform rect = _hoveredRect.SafeGetObject();
            rect.TryGetComponentInChildren<PopupTrigger>(false, out PopupTrigger trigger);
            using(PoolableList<SNavigationLink>.Pool(out var navLinks))
            {
                // The non-short-circuit | makes TryGetNavLink run even when a trigger was found,
                // so navLink is filled in both cases, and the rect passed by ref is the one
                // matched below.
                if(_navigation.TryGetNavLink(ref rect, out var navLink) | trigger != null)
                {
                    if(TryKeepNavigationRoot(trigger, navLink)) return;
                    PushEntry(trigger, navLink);
                }
                else
                {
                    if(Chain.Empty)
                        return;
                    if(Chain.AnyMatches(rect,out var match, out var matchesOptionalTrigger))
                    {
                        if(!Chain.HasAnyAfter(match,matchesOptionalTrigger))
                            return;
                        CloseAllPopupAfter(match, matchesOptionalTrigger);
                    }
                    else ClearAll();
                }
            }
        }

        /// <summary>
        /// Decides whether the selected target is already part of the chain; true means nothing new
        /// is pushed. A link already shown as an unfixed entry is kept as it is. A fixed one has
        /// every later popup closed and is then unfixed as the new last entry. A PopupTrigger that
        /// is already the root is kept, and if it was fixed, all entries are closed and the root is
        /// unfixed.
        /// </summary>
        private bool TryKeepNavigationRoot(PopupTrigger trigger, SNavigationLink rootLink)
        {
            PopupsChain chain = Chain;
            if(chain.AnyMatches(rootLink.trigger, out var match))
            {
                if(!match.fix)
                    return true;
                CloseAllPopupAfter(match, false);
                chain.UnFixLastEntry();
                return true;
            }
            else if(_uniqueLink && chain.TryGetLink(rootLink.linkInfo.link, out match))
                return match.fix;
            else if(trigger != null && chain.optionalTrigger == trigger)
            {
                if(chain.triggerFixed)
                {
                    CloseAllPopupAfter(match, true);
                    chain.UnFixLastEntry();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// A trigger push mirrors the pointer path's root opening, but sets the fill to full
        /// immediately because no timing applies.
        /// </summary>
        private void PushEntry(PopupTrigger trigger, SNavigationLink navLink)
        {
            if(trigger == null)
            {
                PushEntry(navLink);
                return;
            }
            ClearAll();
            trigger.OnOpen();
            Chain.optionalTrigger = trigger;
            Chain.trigRect = trigger.Rect;

            MoveSignTo(trigger);
            SetFeedbackCompletion(1);
        }
        
        /// <summary>
        /// Fixes the current last entry before showing the new popup. In navigation, each previous
        /// popup therefore becomes fixed when a deeper link opens, while the newest stays unfixed.
        /// </summary>
        private void PushEntry(SNavigationLink navLink)
        {
            Chain.FixLastEntry();
            DisplayPopup(_hoveredRect.Object, navLink.description, navLink.trigger, navLink.linkInfo.link);
            // After DisplayPopup, whose chain clearing hides the feedback.
            MoveSignTo(navLink);
            SetFeedbackCompletion(1);
        }
        
        /// <summary>
        /// Finds the index, in navLinks, of the link shown by the chain's last entry. It returns -1
        /// and false when the chain has no entries or the list lacks that link.
        /// </summary>
        private bool TryGetLinkCurrentLinkIndex(List<SNavigationLink> navLinks, out int index)
        {
            var chain = Chain;
            var lastEntry = chain.entries.Last();
            if(chain.Empty || lastEntry == null)
            {
                index = -1;
                return false;
            }

            for(int i = 0, c = navLinks.Count; i < c; i++)
            {
                SNavigationLink sLink = navLinks[i];
                if(lastEntry.link == sLink.linkInfo.link)
                {
                    index = i;
                    return true;
                }
            }
            index = -1;
            return false;
        }
        
        /// <summary>
        /// Assigns the trigger's world position directly to the sign's anchoredPosition and
        /// stretches the sign to the trigger's width.
        /// </summary>
        private void MoveSignTo(PopupTrigger trigger)
        {
            RectTransform rectT = trigger.Rect;
            Vector2 sameAsTrigger = rectT.position;
            float triggerSize = rectT.rect.width;
            RectTransform hoverRectT = _hoverSign.rectTransform;
            
            hoverRectT.anchoredPosition = sameAsTrigger;
            hoverRectT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, triggerSize);
        }
        
        /// <summary>
        /// Centres the sign between the link's start and end points, divided by the sign's
        /// lossyScale, and sizes it to their horizontal distance. For example, start (100,20), end
        /// (180,20) and scale 2 give position (70,10) and width 80.
        /// </summary>
        private void MoveSignTo(SNavigationLink navLink)
        {
            Vector2 mediumPoint = (navLink.linkInfo.end + navLink.linkInfo.start)/2f;
            float linkSize = navLink.linkInfo.end.x - navLink.linkInfo.start.x;
            RectTransform hoverRectT = _hoverSign.rectTransform;
 
            hoverRectT.anchoredPosition = mediumPoint/(Vector2)hoverRectT.lossyScale;
            hoverRectT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, linkSize);
        }
        
        /// <summary>
        /// Empties the fill and stops any running hide routine. After a completed fix, the cursor
        /// hover and the animation are left to finish inside HideFeedbackRoutine. Otherwise the
        /// cursor hover is cancelled and the animation is hidden at once.
        /// </summary>
        private void HideFeedback(bool triggerComplete = false)
        {
            if(_hoverAnim.SafeGetGameobjectActiveSelf())Log("hide feedback",_hoverAnim);
            _hoverSign.SafeSetFillAmount(0);
            _hideFeedbackRoutine.SafeStopIfRunning();
            if(triggerComplete)
            {
                _hideFeedbackRoutine = CoroutineHelper.StartCoroutine(HideFeedbackRoutine());
                return;
            }
            CursorView.SafeCancelHover();
            _hoverAnim.SafeSetGameobjectActive(false);
        }
        
        /// <summary>
        /// The animation restarts only when it was hidden, so calling this every frame just updates
        /// the fill.
        /// </summary>
        private void SetFeedbackCompletion(float completion)
        {
            _hideFeedbackRoutine.SafeStopIfRunning();
            CursorView.SafeStartHover();
            if(_hoverAnim.IsNotNull() && !_hoverAnim.gameObject.activeSelf)
            {
                _hoverAnim.ResetAnim();
                _hoverAnim.SafeSetGameobjectActive(true);
            }
            _hoverSign.SafeSetFillAmount(completion);
        }

        /// <summary>
        /// Both setting and hiding feedback stop this routine first, so an earlier routine cannot
        /// hide an animation that has just been started again.
        /// </summary>
        private WaitForRentetorCoroutine _hideFeedbackRoutine;
        private IEnumerator HideFeedbackRoutine()
        {
            Log("hide feedback routine start",_hoverAnim);
            yield return CursorView.SafeWaitHoverEnd();
            if(_hoverAnim.IsNotNull())
            {
                yield return _hoverAnim.WaitForAnimEnd();
                _hoverAnim.SafeSetGameobjectActive(false);
            }
            Log("hide feedback routine end",_hoverAnim);
        }
        
        /// <summary>
        /// Takes a popup from the pool and places it in the chain. If the trigger rect lies inside
        /// a chain popup or the root, every popup after that point closes. The new popup is then
        /// anchored to the matched popup's rect, or to the root's virtual child when the root
        /// matched and is not match-only. When nothing matches, the chain is cleared. The entry is
        /// added before the spawn coroutine runs, so the chain holds it immediately.
        /// </summary>
        private void DisplayPopup(RectTransform trigger, Description result, IPopupTrigger text, string link)
        {
            var item = _pooler.Get();
            item.SetDescription(result);
            if(Chain.AnyMatches(trigger,out var match,out var matchOptTrigger))
            {
                CloseAllPopupAfter(match,matchOptTrigger);
                if(match!=null)
                    trigger = match.popup.Rect;
                else if(matchOptTrigger)
                    if(!Chain.optionalTrigger.IsMatchOnly)
                        if(Chain.optionalTrigger.OptionalVirtualChild!=null)
                            trigger = Chain.optionalTrigger.OptionalVirtualChild;
            }
            else ClearAll();
            var entry = new ChainEntry(trigger, item, text,link);
            Chain.entries.Add(entry);
            Log($"spawn {item}",item);
            CoroutineHelper.StartCoroutine(Spawn(entry));
        }
        
        /// <summary>
        /// Frees every entry after the given one; a null entry frees them all. When neither an
        /// entry nor the root trigger was matched, the root is told it closed, but it stays set as
        /// the chain's root.
        /// </summary>
        private void CloseAllPopupAfter(ChainEntry entry, bool matchesOptionalTrigger)
        {
            Log("Close all popup after",this);
            int index = entry != null ? Chain.entries.IndexOf(entry) : -1;
            for(int i = index+1, c = Chain.entries.Count; i < c; i++)
            {
                Log($"free {Chain.entries[i].popup}",Chain.entries[i].popup);
                CoroutineHelper.StartCoroutine(Free(Chain.entries[i].popup));
            }
            Chain.entries.RemoveAllAfterElement(entry, false);
            if(entry == null && !matchesOptionalTrigger && Chain.optionalTrigger != null)
                Chain.optionalTrigger.OnClose();
            HideFeedback();
        }
        
        /// <summary>
        /// Frees every popup and empties the chain. Unless clearTrigger is false, it also closes
        /// and forgets the root trigger. The current-link value is reset to null.
        /// </summary>
        private void ClearAll(bool clearTrigger = true)
        {
            Log("free all",this);
            foreach(var entry in Chain.entries)
                CoroutineHelper.StartCoroutine(Free(entry.popup));
            Chain.Clear(clearTrigger);
            HideFeedback();
            _currentOpenedLink.SafeSet(null);
        }
        
        /// <summary>
        /// The popup goes back to the pool only after the layout has finished removing it.
        /// </summary>
        private IEnumerator Free(DescriptionPopup popup)
        {
            yield return _layout.RemovePopup(popup);
            _pooler.Free(popup);
        }
        
        /// <summary>
        /// The link values are written only after the layout has placed the popup, and the optional
        /// post-process runs after that.
        /// </summary>
        private IEnumerator Spawn(ChainEntry entry)
        {
            yield return _layout.AddPopup(entry.triggerRect, entry.popup);
            _latestOpenedLink.SafeSet(entry.link);
            _currentOpenedLink.SafeSet(entry.link);
            if(_postProcess.IsNotNull())
                yield return _postProcess.PostProcess();
        }

        #region Logger
        private void Log(string message, UnityEngine.Object context)
        {
            Debug.Log("<color=yellow>"+name+"</color> "+message, context);
        }
        #endregion
        
        /// <summary>
        /// State of the open popups. Entries run from outermost to innermost, optionally under a
        /// root PopupTrigger that has no popup of its own. trigRect holds the root's rect, and
        /// triggerFixed holds its fixed flag.
        /// </summary>
        private class PopupsChain
        {
            public List<ChainEntry> entries = new List<ChainEntry>(100);
            public PopupTrigger optionalTrigger;
            public RectTransform trigRect;
            public bool triggerFixed;

            public void Clear(bool clearTrigger)
            {
                entries.Clear();
                if(!clearTrigger) return;
                optionalTrigger?.OnClose();
                optionalTrigger = null;
                triggerFixed = false;
                trigRect = null;
            }
            
            public void FixLastEntry() => SetFixLastEntry(true);
            public void UnFixLastEntry() => SetFixLastEntry(false);
            
            /// <summary>
            /// Applies to the last entry, or to the root when there are no entries. With neither,
            /// nothing changes.
            /// </summary>
            public void SetFixLastEntry(bool fixe)
            {
                var entry = entries.Last();
                if(entry != null)
                    entry.fix = fixe;
                else if(optionalTrigger != null)
                    triggerFixed = fixe;
            }

            public bool Empty => entries.IsNullOrEmpty() && optionalTrigger == null;

            /// <summary>
            /// Searches from the innermost entry for a fixed one and returns its popup rect.
            /// Failing that, it returns the root's virtual child and reports whether the root is
            /// fixed.
            /// </summary>
            public bool TryGetLastFixedRoot(out RectTransform root)
            {
                for(int i = entries.Count-1; i > -1; i--)
                {
                    var entry = entries[i];
                    if(entry.fix)
                    {
                        root = entry.popup.Rect;
                        return true;
                    }
                }
                root = optionalTrigger.OptionalVirtualChild;
                return triggerFixed;
            }
            
            /// <summary>
            /// Removes the innermost entry first. Only when no entries remain is the root detached
            /// and returned, and its OnClose is not raised.
            /// </summary>
            public bool PopEntry(out ChainEntry entry, out PopupTrigger trigger)
            {
                if(Empty)
                {
                    entry = null;
                    trigger = null;
                    return false;
                }
                if(!entries.IsNullOrEmpty())
                {
                    entry = entries.RemoveAndGetLast();
                    trigger = null;
                    return true;
                }
                entry = null;
                trigger = optionalTrigger;
                optionalTrigger = null;
                return trigger != null;
            }

            /// <summary>
            /// Walks up from rect through its RectTransform parents. At each level it checks the
            /// chain popups, then trigRect, then the root's rect or virtual child, and the first
            /// hit wins. The nearest ancestor therefore decides: hovering inside a nested popup
            /// matches that popup, not an outer one. A trigRect hit returns true with a null match
            /// and matchesOptionalTrigger false; only a hit through MatchesOptionalTrigger sets
            /// that flag.
            /// </summary>
            public bool AnyMatches(RectTransform rect, out ChainEntry match, out bool matchesOptionalTrigger)
            {
                matchesOptionalTrigger = false;
                if(rect == null)
                {
                    match = null;
                    return false;
                }

                for(RectTransform wR = rect; wR != null; wR = wR.parent as RectTransform)
                {
                    foreach(var entry in entries)
                    {
                        if(entry.Match(wR))
                        {
                            match = entry;
                            return true;
                        }
                    }
                    
                    if(trigRect != null && trigRect == wR)
                    {
                        match = null;
                        return true;
                    }
                    
                    if(MatchesOptionalTrigger(wR))
                    {
                        match = null;
                        matchesOptionalTrigger = true;
                        return true;
                    }
                }
                match = null;
                return trigRect != null && trigRect == rect;
            }
            /// <summary>
            /// Matches entries by the IPopupTrigger reference that opened them; the first match in
            /// chain order wins.
            /// </summary>
            public bool AnyMatches(IPopupTrigger trigger, out ChainEntry match)
            {
                if(trigger == null)
                {
                    match = null;
                    return false;
                }
                foreach(var entry in entries)
                {
                    if(entry.Match(trigger))
                    {
                        match = entry;
                        return true;
                    }
                }
                match = null;
                return false;
            }
            
            public bool MatchesOptionalTrigger(RectTransform r)
            {
                return optionalTrigger!=null&&
                       (optionalTrigger.OptionalVirtualChild==r ||
                        optionalTrigger.Rect==r);
            }

            public bool TryGetLink(string link, out ChainEntry entry)
            {
                entry = null;
                foreach(var e in entries)
                {
                    if(e.link != link) continue;
                    entry = e;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// With trigger true the match is the root, so any entry at all lies after it.
            /// Otherwise it returns false when the entry is not in the list.
            /// </summary>
            public bool HasAnyAfter(ChainEntry entry, bool trigger)
            {
                if(trigger)
                    return entries.Count > 0;
                int i = entries.IndexOf(entry);
                if(i < 0)
                    return false;
                return entries.Count > i + 1;
            }
            
            /// <summary>
            /// Counts the chain's fixed prefix, plus one for a fixed root, stopping at the first
            /// unfixed entry. For example, a fixed root followed by fixed, fixed and unfixed
            /// entries gives 3.
            /// </summary>
            public int CountFixEntries()
            {
                var count = triggerFixed ? 1 : 0;
                for(int i = 0, c = entries.Count; i < c; i++)
                {
                    if(!entries[i].fix) return count;
                    count++;
                }
                return count;
            }
        }

        /// <summary>
        /// One open popup, holding the rect it is anchored to, the pooled popup, the trigger and
        /// link that opened it, and whether it is fixed.
        /// </summary>
        private class ChainEntry
        {
            public RectTransform triggerRect;
            public DescriptionPopup popup;
            public IPopupTrigger trigger;
            public string link;
            public bool fix;

            public ChainEntry(RectTransform rect, DescriptionPopup p, IPopupTrigger t, string l)
            {
                triggerRect = rect;
                popup = p;
                trigger = t;
                link = l;
            }

            /// <summary>
            /// Compares against the popup's own rect, so hovering the popup itself, not the rect it
            /// is anchored to, matches the entry.
            /// </summary>
            public bool Match(RectTransform trigger) => trigger!=null && trigger == popup.Rect;
            public bool Match(IPopupTrigger trigger) => this.trigger == trigger;
        }
    }
}
