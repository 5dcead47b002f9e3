// Stand-in for UnityEngine.UI.RawImage (Unity's uGUI package): a Graphic showing a texture through a
// UV rectangle.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        protected RawImage()
        {
        }

        public Texture texture
        {
            get => m_Texture;
            set
            {
                if (m_Texture == value)
                {
                    return;
                }

                m_Texture = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }

        public Rect uvRect
        {
            get => m_UVRect;
            set
            {
                if (m_UVRect == value)
                {
                    return;
                }

                m_UVRect = value;
                SetVerticesDirty();
            }
        }

        /// <summary>
        /// With no texture this stub returns null, unlike Unity, which falls back to the material's
        /// main texture or a white texture.
        /// </summary>
        public override Texture mainTexture => m_Texture;

        // Sizes the rect to the texture's pixels inside the UV rectangle, anchors collapsed.
        public override void SetNativeSize()
        {
            if (m_Texture == null)
            {
                return;
            }

            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(
                Mathf.RoundToInt(m_Texture.width * m_UVRect.width),
                Mathf.RoundToInt(m_Texture.height * m_UVRect.height));
        }
    }
}
