using Rentetor.Tools.GUI;

namespace Rentetor.Tools.Localization
{
    /// <summary>
    /// Sends localized text to a RentetorText, as a link when a link context is set.
    /// </summary>
    internal class LocalizeRentetorText : LocalizeStringValueTarget
    {
        [UnityEngine.SerializeField]
        private RentetorText _lText;
        [UnityEngine.SerializeReference]
        private IContextualizable _link;

        public RentetorText LText
        {
            get => _lText;
            set
            {
                _lText = value;
                // Setting the text component refreshes right away so the new component shows the
                // current string.
                RefreshString();
            }
        }

        protected override void ApplyString(string value)
        {
            if (_link == null)
                LText.SafeSetText(value);
            else
                LText.SafeSetLink(value, _link);
        }
    }
}
