// Stand-in for UnityEngine.Rendering.SortingGroup (Unity's core module): a sorting layer and order that
// the renderers below it are drawn with as one group.
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        private int _sortingLayerId;

        public int sortingLayerID
        {
            get => _sortingLayerId;
            set => _sortingLayerId = SortingLayer.IsValid(value) ? value : 0;
        }

        public string sortingLayerName
        {
            get => SortingLayer.IDToName(_sortingLayerId);
            set => _sortingLayerId = SortingLayer.NameToID(value);
        }

        private int _sortingOrder;

        // Kept in the 16-bit range Unity stores it in.
        public int sortingOrder
        {
            get => _sortingOrder;
            set => _sortingOrder = Mathf.Clamp(value, short.MinValue, short.MaxValue);
        }

        public bool sortAtRoot { get; set; }
    }
}
