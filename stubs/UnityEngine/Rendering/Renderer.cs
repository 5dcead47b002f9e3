// Stand-in for UnityEngine.Renderer (Unity's core module): materials (material/materials make copies
// owned by this renderer on first access, as in Unity), sorting layer and order, its own enabled flag,
// bounds and a property block.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _sharedMaterials = new Material[0];
        // The copies this renderer made through material/materials.
        private readonly HashSet<Material> _instances = new HashSet<Material>();
        private readonly PropertySheet _propertyBlock = new PropertySheet();
        private bool _enabled = true;
        private int _sortingLayerId;
        private int _sortingOrder;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                RefreshState();
            }
        }

        internal override bool EnabledFlag => _enabled;

        // ---- materials ----

        public Material sharedMaterial
        {
            get => _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null;
            set
            {
                if (_sharedMaterials.Length == 0)
                {
                    _sharedMaterials = new Material[1];
                }
                _sharedMaterials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])_sharedMaterials.Clone();
            set => _sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
        }

        // The first material, copied for this renderer the first time (the copy replaces the shared one).
        public Material material
        {
            get => _sharedMaterials.Length > 0 ? Instantiated(0) : null;
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _sharedMaterials.Length; i++)
                {
                    Instantiated(i);
                }
                return (Material[])_sharedMaterials.Clone();
            }
            set => sharedMaterials = value;
        }

        private Material Instantiated(int index)
        {
            Material shared = _sharedMaterials[index];
            if (shared == null || _instances.Contains(shared))
            {
                return shared;
            }
            var copy = new Material(shared) { name = shared.name + " (Instance)" };
            _instances.Add(copy);
            _sharedMaterials[index] = copy;
            return copy;
        }

        public void GetSharedMaterials(List<Material> m)
        {
            m.Clear();
            m.AddRange(_sharedMaterials);
        }

        // ---- property block ----

        public bool HasPropertyBlock() => !_propertyBlock.IsEmpty;

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.Sheet.CopyFrom(_propertyBlock);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                _propertyBlock.Clear();
                return;
            }
            _propertyBlock.CopyFrom(properties.Sheet);
        }

        // ---- sorting ----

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

        // Kept in the 16-bit range Unity stores it in.
        public int sortingOrder
        {
            get => _sortingOrder;
            set => _sortingOrder = Mathf.Clamp(value, short.MinValue, short.MaxValue);
        }

        // ---- bounds ----

        // What is drawn, in the renderer's local space (nothing for a plain renderer).
        public virtual Bounds localBounds => new Bounds(Vector3.zero, Vector3.zero);

        // localBounds through the transform, as an axis-aligned box in world space.
        public Bounds bounds
        {
            get
            {
                Bounds local = localBounds;
                Vector3 min = local.min;
                Vector3 max = local.max;
                var world = new Bounds(transform.TransformPoint(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                    world.Encapsulate(transform.TransformPoint(corner));
                }
                return world;
            }
        }
    }
}
