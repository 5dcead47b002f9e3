// Stand-in for TMPro.TMP_SubMeshUI (TextMeshPro): the child graphic a UI text uses for characters
// drawn with another material (sprites, fallback fonts). Only what the project and
// TextMeshProUGUI use.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [RequireComponent(typeof(CanvasRenderer))]
    public class TMP_SubMeshUI : MaskableGraphic
    {
        [SerializeField] private TMP_Text m_TextComponent;
        [SerializeField] private Material m_sharedMaterial;
        [SerializeField] private TMP_FontAsset m_fontAsset;
        [SerializeField] private TMP_SpriteAsset m_spriteAsset;

        public TMP_Text textComponent
        {
            get => m_TextComponent;
            set => m_TextComponent = value;
        }

        public TMP_FontAsset fontAsset
        {
            get => m_fontAsset;
            set => m_fontAsset = value;
        }

        public TMP_SpriteAsset spriteAsset
        {
            get => m_spriteAsset;
            set => m_spriteAsset = value;
        }

        public Material sharedMaterial
        {
            get => m_sharedMaterial;
            set
            {
                m_sharedMaterial = value;
                SetMaterialDirty();
            }
        }

        public override Material material
        {
            get => m_sharedMaterial;
            set => sharedMaterial = value;
        }

        /// <summary>
        /// The geometry belongs to the parent text's generation.
        /// </summary>
        protected override void UpdateGeometry()
        {
        }
    }
}
