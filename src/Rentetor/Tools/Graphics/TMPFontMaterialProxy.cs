/*
 * Gives a TextMeshPro text its own copies of its font materials, so that per-object material
 * changes do not touch the shared font assets. Unity asks the component for the material to render
 * through IMaterialModifier; the proxy returns a cached copy of the base material, or the base
 * material itself when the base class says none is needed. Each base material maps to at most one
 * copy, and the sub-mesh proxies delegate here, so the main mesh and every sub-mesh share that
 * single cache. Copies are destroyed and the text is marked dirty on Clear, on disable, and from
 * the inspector button.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.Graphics
{
    [ExecuteAlways]
    [RequireComponent(typeof(TMP_Text))]
    public class TMPFontMaterialProxy : MaterialProxy, IMaterialModifier
    {
        [SerializeField]
        private TMP_Text   _tmp;
        [SerializeField]
        private bool       _useTheSameMaterialForAll = true;
        [SerializeField, ShowIf(nameof(HasMultipleMaterials)), DisableIf(nameof(_useTheSameMaterialForAll)), ValueDropdown(nameof(GetMaterialsIndex))]
        private int        _materialIndex;

        /// <summary>
        /// Maps each base material to the copy made from it; the copies belong to this component
        /// and are destroyed in Clear.
        /// </summary>
        private Dictionary<Material, Material> _instanceMaterials;

        private Dictionary<Material, Material> InstanceMaterials => _instanceMaterials ??= new Dictionary<Material, Material>();

        public override bool CanUpdateInEditor() => true;

        protected bool HasMultipleMaterials
        {
            // True only when text info exists, there are at least two materials and the index is
            // in range. For example, with 3 materials, index 2 gives true and index 3 gives false,
            // so the single fontSharedMaterial is used instead.
            get
            {
                if (_tmp != null && _tmp.textInfo != null)
                {
                    int materialCount = _tmp.textInfo.materialCount;
                    return materialCount > 1 && materialCount > _materialIndex;
                }
                return false;
            }
        }

        public override Material GetInstancedMaterial()
        {
            Material shared = GetSharedMaterial();
            return GetInstancedMaterial(shared);
        }

        public override Material GetSharedMaterial()
        {
            if (_tmp)
            {
                if (HasMultipleMaterials)
                    return _tmp.fontSharedMaterials[_materialIndex];

                return _tmp.fontSharedMaterial;
            }

            return null;
        }

        public override Shader GetShader()
        {
            Material material = GetSharedMaterial();
            return material ? material.shader : null;
        }

        public override bool IsValid() => GetSharedMaterial();

        public override void SetMaterialDirty()
        {
            // Re-runs the update callbacks on every existing copy, then dirties the text so it
            // asks for its modified materials again.
            foreach (Material material in InstanceMaterials.Values)
                CallUpdateCallbacks(material);

            _tmp.SetMaterialDirty();
        }

        protected void OnDisable()
        {
            Clear();
        }

        protected void OnEnable()
        {
            // Makes the text query this modifier again when the component comes back.
            if (_tmp)
                _tmp.SetMaterialDirty();
        }

        public void Clear()
        {
            // Copies are destroyed before the map is emptied, so none is left behind without an
            // owner.
            Dictionary<Material, Material> materials = InstanceMaterials;
            foreach (Material material in materials.Values)
                material.SafeDestroy();

            materials.Clear();

            if (_tmp)
                _tmp.SetMaterialDirty();
        }

        public Material GetModifiedMaterial(Material baseMaterial)
        {
            // The main mesh call also makes sure each sub-mesh is wired to this proxy; the
            // sub-mesh entry point below skips that scan.
            CheckSubMesh();
            if (NeedInstance(baseMaterial) == false)
                return baseMaterial;

            return GetInstancedMaterial(baseMaterial);
        }

        internal Material GetModifiedMaterialSubMesh(Material baseMaterial)
        {
            if (NeedInstance(baseMaterial) == false)
                return baseMaterial;

            return GetInstancedMaterial(baseMaterial);
        }

        private void CheckSubMesh()
        {
            // The pooled list is returned when the using block ends. Sub-meshes without a proxy
            // get one added.
            using (_tmp.PoolComponentsInChildren<TMP_SubMeshUI>(false, out List<TMP_SubMeshUI> subMeshes))
            {
                foreach (TMP_SubMeshUI subMesh in subMeshes)
                {
                    if (!subMesh.TryGetComponent(out TMPSubMeshFontMaterialProxy proxy))
                        proxy = subMesh.gameObject.AddComponent<TMPSubMeshFontMaterialProxy>();

                    // Rewiring and dirtying happen only when a link differs, so repeated material
                    // queries do not start fresh rebuilds.
                    if (proxy.MainProxy != this || proxy.SubMesh != subMesh)
                    {
                        proxy.MainProxy = this;
                        proxy.SubMesh   = subMesh;
                        subMesh.SetMaterialDirty();
                    }
                }
            }
        }

        private Material GetInstancedMaterial(Material baseMaterial)
        {
            if (baseMaterial.IsNull())
                return null;

            Dictionary<Material, Material> materials = InstanceMaterials;
            // A cache hit returns the same copy, so repeated queries from TMP do not allocate new
            // materials.
            if (materials.TryGetValue(baseMaterial, out Material material))
                return material;

            material =  new Material(baseMaterial);
            material.name += " (Proxy)";

            materials.Add(baseMaterial, material);

            // Runs the update callbacks right away, so a new copy already carries the proxy's
            // values the first time it is rendered.
            CallUpdateCallbacks(material);

            return material;
        }

        private Dictionary<Material, Material> SharedMaterials => InstanceMaterials;


        /// <summary>
        /// Inspector dropdown source: one entry per shared font material, using its name or
        /// "&lt;null&gt;", with its index as the value; empty when HasMultipleMaterials is false.
        /// </summary>
        private IEnumerable<ValueDropdownItem<int>> GetMaterialsIndex()
        {
            if (HasMultipleMaterials)
            {
                Material[] materials = _tmp.fontSharedMaterials;
                for (int i = 0; i < materials.Length; i+=1)
                {
                    Material material = materials[i];
                    if (material.IsNull())
                        yield return new ValueDropdownItem<int>("<null>", i);
                    else
                        yield return new ValueDropdownItem<int>(material.name, i);
                }
            }
        }

        private bool IsValidProperty(string propertyName)
        {
            Material material = GetSharedMaterial();
            return material && material.HasProperty(propertyName);
        }

        /// <summary>
        /// Inspector button hidden in play mode; rebuilds by dropping every copy.
        /// </summary>
        [Button, PropertyOrder(-2), HideIf("@UnityEditor.EditorApplication.isPlaying")]
        private void ForceRefresh()
        {
            Clear();
        }
    }
}
