/*
 * Abstract base for targets that receive a single Sprite.
 */
using Values;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
	public abstract class SpriteTarget : ValueTarget<Sprite, SpriteValue, SpriteValueRef>
	{
		
	}
}
