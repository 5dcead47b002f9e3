/*
 * One description entry: its item type and its string content.
 */
namespace Rentetor.Tools
{
    public struct DescriptionItem
    {
        public EItemType type;
        public string content;
    }
}
