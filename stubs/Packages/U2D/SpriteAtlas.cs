// Stand-in for UnityEngine.U2D.SpriteAtlas (Unity's 2D Sprite module): a set of packed sprites. GetSprite and
// GetSprites hand out clones of the packed sprites, as documented. Unity packs atlases in the editor; here a run
// packs them with StandIn.SpriteAtlasPacking.Pack.
using System;
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        [SerializeField]
        private List<Sprite> m_PackedSprites = new List<Sprite>();

        [SerializeField]
        private string m_Tag = string.Empty;
        [SerializeField]
        private bool m_IsVariant;

        public SpriteAtlas()
        {
        }

        /// <summary>
        /// Nothing in this stub sets m_IsVariant, so this is always false. Unity reports true for
        /// an atlas set up as a variant in the editor.
        /// </summary>
        public bool isVariant => m_IsVariant;

        public string tag => m_Tag;

        public int spriteCount => m_PackedSprites.Count;

        internal List<Sprite> Packed => m_PackedSprites;

        internal void SetTag(string value) => m_Tag = value ?? string.Empty;

        // True when the sprite is one of the sprites packed in this atlas.
        public bool CanBindTo(Sprite sprite)
        {
            if (sprite == null)
            {
                return false;
            }
            foreach (Sprite packed in m_PackedSprites)
            {
                if (ReferenceEquals(packed, sprite))
                {
                    return true;
                }
            }
            return false;
        }

        public Sprite GetSprite(string name)
        {
            foreach (Sprite packed in m_PackedSprites)
            {
                if (packed != null && packed.name == name)
                {
                    return Instantiate(packed);
                }
            }
            return null;
        }

        public int GetSprites(Sprite[] sprites)
        {
            if (sprites == null)
            {
                throw new ArgumentNullException(nameof(sprites));
            }
            int count = 0;
            foreach (Sprite packed in m_PackedSprites)
            {
                if (count >= sprites.Length)
                {
                    break;
                }
                if (packed != null)
                {
                    sprites[count++] = Instantiate(packed);
                }
            }
            return count;
        }

        public int GetSprites(Sprite[] sprites, string name)
        {
            if (sprites == null)
            {
                throw new ArgumentNullException(nameof(sprites));
            }
            int count = 0;
            foreach (Sprite packed in m_PackedSprites)
            {
                if (count >= sprites.Length)
                {
                    break;
                }
                if (packed != null && packed.name == name)
                {
                    sprites[count++] = Instantiate(packed);
                }
            }
            return count;
        }
    }
}

namespace StandIn
{
    // Stand-in only: what Unity's editor does when it packs an atlas.
    public static class SpriteAtlasPacking
    {
        public static void Pack(UnityEngine.U2D.SpriteAtlas atlas, params UnityEngine.Sprite[] sprites)
        {
            foreach (UnityEngine.Sprite sprite in sprites)
            {
                if (sprite != null && !atlas.Packed.Contains(sprite))
                {
                    atlas.Packed.Add(sprite);
                }
            }
        }

        public static void SetTag(UnityEngine.U2D.SpriteAtlas atlas, string tag) => atlas.SetTag(tag);
    }
}
