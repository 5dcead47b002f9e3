/*
 * Null-guarded setters for legacy UI Text. The color overloads hand off to SafeSetColor, and the
 * ColorValue overload skips a null value.
 */
namespace UnityEngine.UI
{
	public static class TextExtensions
	{
		public static void SafeSetText(this Text text, string toDisplay)
		{
			if (text == null)
				return;

			text.text = toDisplay;
		}

		public static void SetColor(this Text text, Values.ColorValue color)
		{
			if (color == null)
				return;

			text.SafeSetColor(color.GetValue);
		}

		public static void SetColor(this Text text, Color color)
		{
			if (text == null)
				return;

			text.SafeSetColor(color);
		}
	}
}
