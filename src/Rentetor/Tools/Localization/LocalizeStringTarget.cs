/*
 * Sends each localized string to a StringTarget.
 */
using Rentetor.Tools.ValueTarget;

namespace Rentetor.Tools.Localization
{
    internal class LocalizeStringTarget : LocalizeStringValueTarget
    {
        [UnityEngine.SerializeField]
        private StringTarget _target;

        protected override void ApplyString(string value)
        {
            _target.SafeSetValue(value);
        }
    }
}
