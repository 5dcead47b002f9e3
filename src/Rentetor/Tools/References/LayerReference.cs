/*
 * Asset that stores a layer index and applies it to a GameObject and its whole hierarchy.
 */
using UnityEngine;

namespace Rentetor.Tools.References
{
    [CreateAssetMenu(menuName = "Rentetor/References/Layer")]
    public class LayerReference : ScriptableObject
    {
        [SerializeField] int _intLayer;

        public int Layer => _intLayer;

        /// <summary>
        /// Recurses depth-first: it sets this object's layer, then each child's subtree in index
        /// order, so the recursion is as deep as the hierarchy.
        /// </summary>
        public void SetLayerRecursively(GameObject gameObject)
        {
            gameObject.layer = Layer;
            for ( int i = 0, iLength = gameObject.transform.childCount; i < iLength; i++ )
            {
                SetLayerRecursively(gameObject.transform.GetChild(i).gameObject);
            }
        }
    }

}
