// Stand-in for TMPro.TextMeshProUGUI (TextMeshPro): the UI text component. Adds the layout
// element members and keeps one TMP_SubMeshUI child per extra material (sprite assets) as
// TextMeshPro does.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public class TextMeshProUGUI : TMP_Text, ILayoutElement
    {
        [SerializeField] private List<TMP_SubMeshUI> m_subTextObjects = new List<TMP_SubMeshUI>();

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        /// <summary>
        /// Enables one sub-mesh per material after the first (making missing ones as children),
        /// gives each its material, and turns the unused ones off.
        /// </summary>
        protected override void UpdateSubMeshes(List<Material> materials)
        {
            m_subTextObjects.RemoveAll(subMesh => subMesh == null);
            for (int i = 1; i < materials.Count; i++)
            {
                TMP_SubMeshUI subMesh;
                if (i - 1 < m_subTextObjects.Count)
                {
                    subMesh = m_subTextObjects[i - 1];
                }
                else
                {
                    string materialName = materials[i] != null ? materials[i].name : "null";
                    GameObject child = new GameObject("TMP SubMeshUI [" + materialName + "]", typeof(RectTransform));
                    child.transform.SetParent(transform, false);
                    subMesh = child.AddComponent<TMP_SubMeshUI>();
                    m_subTextObjects.Add(subMesh);
                }
                subMesh.textComponent = this;
                subMesh.gameObject.SetActive(true);
                if (subMesh.sharedMaterial != materials[i])
                {
                    subMesh.sharedMaterial = materials[i];
                }
            }
            for (int i = materials.Count - 1; i < m_subTextObjects.Count; i++)
            {
                if (i >= 0)
                {
                    m_subTextObjects[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
