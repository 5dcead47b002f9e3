using System;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Rentetor.Tools.FSM
{
    internal class Transition : RentetorScriptableObject
    {
        #region data
        [SerializeField] private List<State> _from;
        [SerializeField] private State _to;
        [SerializeField] private bool _automatic = false;
        [SerializeField] private FsmCondition[] _conditions;
        #endregion
        #region Properties
        internal bool DebugBreak { get; set; }
        internal State To => _to;
        internal bool Automatic => _automatic;

        #endregion
        #region Internal
        internal void SetUp(List<State> from, State to)
        {
            _from = from;
            _to = to;
        }

        internal bool Match(State requestedFrom, State requestedTo)
        {
            return HasTransitionFrom(requestedFrom) && _to == requestedTo;
        }


        [System.NonSerialized] private TransitionView _view;
        internal IEnumerator Run()
        {
            if (DebugBreak)
            {
                Debug.Log($"<b><color=red>DEBUG BREAK</color></b> <color=blue>{this}</color>", this);
                Debug.Break();
                yield return null;
            }
            if (_view != null)
                yield return _view.Run();
        }
        internal void AfterRun()
        {
            if (_view != null)
                _view.AfterRun();
        }

        internal bool HasTransitionFrom(State requestedFrom)
        {
            if (requestedFrom == null)
                return _from.IsNullOrEmpty();

            return _from.Contains(requestedFrom);
        }
        internal bool HasView()
        {
            return _view != null;
        }

        public void RegisterView(TransitionView view, bool toggle)
        {
            if (toggle)
            {
                _view = view;
                return;
            }
            // view unregister, but view and _view are different
            if (view != _view && _view.IsNotNull())
            {
                Debug.Log($"{name} view unregisters but another is registered!");
                Debug.Log($"{name} registered view: {_view}", _view);
                Debug.Log($"{name} unregistering view: {view}", view);
                return;
            }
            _view = null;
        }

        internal bool CheckConditionsForAutomaticTransition()
        {
            // check desired state validity
            if (_to != null && !_to.IsValid())
                return false;

            // check conditions
            if (ArrayExtensions.IsNullOrEmpty(_conditions))
                return true;

            foreach (FsmCondition c in _conditions)
            {
                bool valid = c.IsValid();
                if (!valid)
                    return false;
            }
            return true;
        }

        public void FillConditions(List<FsmCondition> conditions) => conditions.AddRangeNotNullNoDuplicate(_conditions);
        public bool HasCondition(FsmCondition condition) => !ArrayExtensions.IsNullOrEmpty(_conditions) && _conditions.Contains(condition);
        #endregion
        #region object override
        public override string ToString()
        {
            return Regex.Replace(name, "^.*Transition ", string.Empty);
        }
        #endregion
    }
}
