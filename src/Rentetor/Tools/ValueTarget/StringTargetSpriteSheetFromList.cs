/*
 * Binds the generic picker to sprite sheets. The string selects a SpriteSheetTargetGetter from a
 * list, and its sprite list is forwarded to a SpriteSheetTarget.
 */
using Rentetor.Tools.PropertyDriver;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.TextCore;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;
    internal class StringTargetSpriteSheetFromList : StringTargetComponentFromList<SpriteSheetTargetGetter, SpriteSheetTarget, List<Sprite>>
    { }
}
