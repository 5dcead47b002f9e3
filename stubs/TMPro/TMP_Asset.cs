// Stand-in for TMPro.TMP_Asset, TMP_FontAsset and TMP_SpriteAsset (TextMeshPro): only the members
// the project calls (name, material, the fallback font list) plus what the text layout reads.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Asset : ScriptableObject
    {
        public int hashCode;
        public Material material;
        public int materialHashCode;
    }

    public class TMP_FontAsset : TMP_Asset
    {
        [SerializeField] private List<TMP_FontAsset> m_FallbackFontAssetTable = new List<TMP_FontAsset>();

        public List<TMP_FontAsset> fallbackFontAssetTable
        {
            get => m_FallbackFontAssetTable;
            set => m_FallbackFontAssetTable = value;
        }
    }

    public class TMP_SpriteAsset : TMP_Asset
    {
        public Texture spriteSheet;
        public List<TMP_SpriteAsset> fallbackSpriteAssets = new List<TMP_SpriteAsset>();
    }
}
