/*
 * Sits on a TextMeshPro sub-mesh object and sends that sub-mesh's material query to the main
 * text's proxy, so sub-meshes reuse the main proxy's cache of copies. Its two links are set by the
 * main proxy when it scans its children.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.Graphics
{
    [ExecuteAlways]
    public class TMPSubMeshFontMaterialProxy : MonoBehaviour, IMaterialModifier
    {
        [SerializeField]
        private TMPFontMaterialProxy _mainProxy;

        [SerializeField]
        private TMP_SubMeshUI        _subMesh;

        internal TMPFontMaterialProxy MainProxy
        {
            get => _mainProxy;
            set => _mainProxy = value;
        }

        internal TMP_SubMeshUI SubMesh
        {
            get => _subMesh;
            set => _subMesh = value;
        }

        Material IMaterialModifier.GetModifiedMaterial(Material baseMaterial)
        {
            // With no main proxy linked yet, the sub-mesh renders its base material unchanged.
            if (MainProxy.IsNull())
                return baseMaterial;

            return MainProxy.GetModifiedMaterialSubMesh(baseMaterial);
        }

    }
}
