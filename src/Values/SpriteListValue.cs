/*
 * Asset holding a shared list of sprites, using the list behaviour of ListValue.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/SpriteListValue")]
    public class SpriteListValue : ListValue<Sprite>
    {
    }
}
