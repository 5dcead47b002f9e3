// Stand-in for TMPro.TMP_Settings (TextMeshPro): the project-wide settings asset, loaded from
// Resources under "TMP Settings" as Unity does; only the defaults the project and the text
// layout read.
using UnityEngine;

namespace TMPro
{
    [System.Serializable]
    public class TMP_Settings : ScriptableObject
    {
        private static TMP_Settings _instance;

        [SerializeField] private TMP_FontAsset m_defaultFontAsset;
        [SerializeField] private TMP_SpriteAsset m_defaultSpriteAsset;
        [SerializeField] private string m_defaultSpriteAssetPath = "Sprite Assets/";
        [SerializeField] private TMP_StyleSheet m_defaultStyleSheet;

        /// <summary>
        /// The settings asset in Resources ("TMP Settings"); when there is none, an empty one is
        /// made so the defaults can still be set.
        /// </summary>
        public static TMP_Settings instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Resources.Load<TMP_Settings>("TMP Settings");
                    if (_instance == null)
                    {
                        _instance = CreateInstance<TMP_Settings>();
                    }
                }
                return _instance;
            }
        }

        public static TMP_FontAsset defaultFontAsset
        {
            get => instance.m_defaultFontAsset;
            set => instance.m_defaultFontAsset = value;
        }

        public static TMP_SpriteAsset defaultSpriteAsset
        {
            get => instance.m_defaultSpriteAsset;
            set => instance.m_defaultSpriteAsset = value;
        }

        public static string defaultSpriteAssetPath => instance.m_defaultSpriteAssetPath;

        public static TMP_StyleSheet defaultStyleSheet
        {
            get => instance.m_defaultStyleSheet;
            set => instance.m_defaultStyleSheet = value;
        }

        /// <summary>
        /// Forgets the loaded settings (stand-in reset).
        /// </summary>
        internal static void ResetInstance()
        {
            _instance = null;
        }
    }
}
