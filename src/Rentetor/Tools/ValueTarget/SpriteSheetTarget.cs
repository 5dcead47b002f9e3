/*
 * Abstract base for targets that receive a list of sprites, built on ValueListTarget with the
 * sprite list value types.
 */
using Rentetor.Tools.GUI;
using Rentetor.Tools.PropertyDriver;
using Values;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
	public abstract class SpriteSheetTarget : ValueListTarget<Sprite, SpriteListValue, SpriteListValueRef>
	{
	}
}
