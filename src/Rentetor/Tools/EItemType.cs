/*
 * Kinds of description items, from text and separators to weapon previews.
 */
namespace Rentetor.Tools
{
    public enum EItemType
    {
        Text,
        Separator,
        Sprite,
        Animation,
        WeaponPreview,
    }
}
