/*
 * Composite platform that asks each listed platform in order and uses the first one that opens an
 * input.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.Platforms
{
    [CreateAssetMenu(fileName = nameof(TextInputPlatforms) + ".asset",
        menuName = "Rentetor/Platform/" + nameof(TextInputPlatforms))]
    public class TextInputPlatforms : TextInputPlatform
    {
        [SerializeField] private List<TextInputPlatform> _platforms;

        protected override bool RequestTextInput(ITextInputRequest request, out ITextInput input)
        {
            foreach (var textInput in _platforms)
                if (textInput.TryRequestTextInput(request, out input))
                    return true;

            // Reached when the list is empty or every platform declined, so the caller gets false
            // and a null input.
            input = null;
            return false;
        }
    }
}
