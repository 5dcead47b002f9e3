using Rentetor.Tools.PropertyDriver;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;
    using static TMPPropertyPaths;

    // put a string in a target TMP_Text
    // supports setting value when script is not enabled with backup serialize string
    // ignore layout if the target TMP_Text is empty (check for CharacterCount in target TMP_Text)
    public class StringTargetTMP : StringTarget, ILayoutIgnorer
    {
        // what we target?
        [SerializeField] private TMP_Text _target = null;

        public TMP_Text Target
        {
            get => _target;
            set
            {
                _target = value;
                // Assigning a new target re-applies the current value to it at once.
                OnValueChanged();
            }
        }



        [SerializeField] private BoolTarget _isNullOrEmpty = default;

        // update the value
        protected override void UpdateTarget(string value)
        {
            // True for both null and empty strings.
            _isNullOrEmpty.SafeSetValue(value.IsNullOrEmpty());
            _target.SafeSetText(value);
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            tracked.Add((_target, GetSetterPropertyPath(nameof(TMP_Text.text))));
        }

        #region LayoutIgnore Impl

        [SerializeField] private bool _layoutIgnoreIfEmpty = false;

        /// <summary>
        /// <strong>ILayoutIgnorer impl</strong>
        /// <br/>Ignore this layout if the target TMP_Text is empty (check characterCount)
        /// </summary>
        public bool ignoreLayout
        {
            get
            {
                if (_layoutIgnoreIfEmpty == false) return false;

                // An inactive target is always left out of layout.
                if (_target.IsActiveAndEnabled() == false) return true;

                // character count is not updated ?
                if (_target.textInfo == null) return _target.text.IsNullOrEmpty();

                // Counts characters after parsing, so a string holding only rich-text tags counts
                // as empty.
                return _target.textInfo.characterCount <= 0;
            }
        }
        #endregion LayoutIgnore Impl
    }
}
