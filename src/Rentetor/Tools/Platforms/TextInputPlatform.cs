/*
 * Base for platforms that can open a text entry. The request supplies placeholder text, maximum
 * length, screen rect, change, submit and cancel callbacks, and validation. The platform answers
 * with a handle to the input it opened. The public TryRequestTextInput only forwards to the
 * abstract RequestTextInput each platform implements.
 */
using UnityEngine;

namespace Rentetor.Tools.Platforms
{
    public abstract partial class TextInputPlatform : RentetorScriptableObject
    {
        public interface ITextInputRequest
        {
            string PlaceholderText { get; }
            int MaxChars { get; }
            Rect ScreenRect { get; }
            void OnChange(string text);
            void OnSubmit(string text);
            void OnCancel(string text);
            bool TryValidateText(string text, out string result);
        }

        /// <summary>
        /// The text input a platform opened for a request.
        /// </summary>
        public interface ITextInput
        {
        }


        /// <summary>
        /// Returns false when this platform cannot open an input for the request.
        /// </summary>
        protected abstract bool RequestTextInput(ITextInputRequest request, out ITextInput input);


        public bool TryRequestTextInput(ITextInputRequest request, out ITextInput input) => RequestTextInput(request, out input);
    }
}
