// Stand-in for UnityEngine.CanvasRenderer (Unity's UI module): the colour, alpha and material a Graphic
// hands to the canvas; no mesh is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    [DisallowMultipleComponent]
    public sealed class CanvasRenderer : Component
    {
        private readonly List<Material> _materials = new List<Material>();
        private Color _color = Color.white;
        private Texture _texture;

        /// <summary>
        /// cull and cullTransparentMesh are only stored here; in Unity they make the renderer skip
        /// its geometry, the second only when the vertex colour alpha is near zero.
        /// </summary>
        public bool cull { get; set; }

        public bool cullTransparentMesh { get; set; }

        public bool hasMoved => transform != null && transform.hasChanged;

        public int materialCount
        {
            get => _materials.Count;
            set
            {
                while (_materials.Count < value)
                {
                    _materials.Add(null);
                }

                if (_materials.Count > value)
                {
                    _materials.RemoveRange(value, _materials.Count - value);
                }
            }
        }

        public Color GetColor()
        {
            return _color;
        }

        public void SetColor(Color color)
        {
            _color = color;
        }

        public float GetAlpha()
        {
            return _color.a;
        }

        public void SetAlpha(float alpha)
        {
            _color.a = alpha;
        }

        // The product of the alphas of the enabled CanvasGroups above (stopping at one that ignores
        // its parents).
        public float GetInheritedAlpha()
        {
            CanvasGroup.Inherited(transform, out float alpha, out _, out _);
            return alpha;
        }

        public void SetMaterial(Material material, int index)
        {
            if (index < 0)
            {
                return;
            }

            if (index >= _materials.Count)
            {
                materialCount = index + 1;
            }

            _materials[index] = material;
        }

        public void SetMaterial(Material material, Texture texture)
        {
            materialCount = 1;
            _materials[0] = material;
            _texture = texture;
        }

        public Material GetMaterial()
        {
            return GetMaterial(0);
        }

        public Material GetMaterial(int index)
        {
            return index >= 0 && index < _materials.Count ? _materials[index] : null;
        }

        public void SetTexture(Texture texture)
        {
            _texture = texture;
        }

        public void Clear()
        {
            _materials.Clear();
            _texture = null;
        }
    }
}
