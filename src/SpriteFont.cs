/*
 * Maps characters to sprites in a serialized dictionary asset. Lookups upper-case the character
 * first, so 'a' and 'A' give the same sprite, and a missing entry gives null.
 */
using Rentetor.Tools;
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "SpriteFont", menuName = "Rentetor/GUI/SpriteFont")]
public class SpriteFont : RentetorScriptableObject
{
	[SerializeField] private CharSpriteDictionary _sprites = default;

	public Sprite GetSprite(char c)
	{
		c = char.ToUpper(c);
		if (_sprites.TryGetValue(c, out var sprite))
			return sprite;
		return null;
	}

	[Serializable]
	private class CharSprite : Pair<char, Sprite> { }

	[Serializable]
	private class CharSpriteDictionary : SerializedDictionary<char, Sprite, CharSprite> { }
}
