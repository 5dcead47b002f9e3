/*
 * Sets a SpriteText's text and makes it visible at once only when the text is non-empty. Null or
 * non-executable targets are skipped.
 */
using Rentetor.Tools;
using UnityEngine;

public static class SpriteTextExtensions
{
	public static void SafeSetText(this SpriteText spriteText, string text)
	{
		if (spriteText.IsNotNull() == false)
			return;
		if (spriteText.SafeCanExecute() == false)
			return;

		spriteText.SetText(text);
		spriteText.SetVisibleImmediate(text.IsNullOrEmpty() == false);
	}
}
