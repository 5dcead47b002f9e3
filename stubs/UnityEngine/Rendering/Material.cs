// Stand-in for UnityEngine.Material and UnityEngine.MaterialPropertyBlock (Unity's core module): a
// shader plus the property values and keywords set on it. A property never set reads the shader's
// declared default (zero when the shader doesn't declare it).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Property values by id, shared by Material and MaterialPropertyBlock. Kept in a list of plain
    // entries (not readonly) so that Object.Instantiate copies a material's values.
    internal sealed class PropertySheet
    {
        internal enum Kind
        {
            Float,
            Vector,
            Texture,
            ScaleOffset
        }

        private sealed class Entry
        {
            public int Id;
            public Kind Kind;
            public Vector4 Value;
            public Texture Texture;
        }

        private List<Entry> _entries = new List<Entry>();

        public bool IsEmpty => _entries.Count == 0;

        public bool Contains(int id) => _entries.Exists(e => e.Id == id && e.Kind != Kind.ScaleOffset);

        public bool TryGet(int id, Kind kind, out Vector4 value)
        {
            Entry entry = Find(id, kind);
            value = entry != null ? entry.Value : default;
            return entry != null;
        }

        public bool TryGetTexture(int id, out Texture texture)
        {
            Entry entry = Find(id, Kind.Texture);
            texture = entry?.Texture;
            return entry != null;
        }

        public void Set(int id, Kind kind, Vector4 value)
        {
            Entry entry = Find(id, kind) ?? Add(id, kind);
            entry.Value = value;
        }

        public void SetTexture(int id, Texture texture)
        {
            Entry entry = Find(id, Kind.Texture) ?? Add(id, Kind.Texture);
            entry.Texture = texture;
        }

        public void CopyFrom(PropertySheet other)
        {
            _entries = other._entries.ConvertAll(e => new Entry { Id = e.Id, Kind = e.Kind, Value = e.Value, Texture = e.Texture });
        }

        public void Clear() => _entries.Clear();

        private Entry Find(int id, Kind kind) => _entries.Find(e => e.Id == id && e.Kind == kind);

        private Entry Add(int id, Kind kind)
        {
            var entry = new Entry { Id = id, Kind = kind };
            _entries.Add(entry);
            return entry;
        }
    }

    public class Material : Object
    {
        private static readonly int s_colorId = Shader.PropertyToID("_Color");
        private static readonly int s_mainTexId = Shader.PropertyToID("_MainTex");

        private Shader _shader;
        private PropertySheet _sheet = new PropertySheet();
        private List<string> _keywords = new List<string>();
        private int _renderQueue = -1;

        public Material(Shader shader)
        {
            if (shader == null)
            {
                throw new ArgumentNullException(nameof(shader), "Creating a material needs a shader.");
            }
            _shader = shader;
        }

        // A copy of source: shader, name, property values, keywords and render queue.
        public Material(Material source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source), "Creating a material needs a source material.");
            }
            _shader = source._shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
            _renderQueue = source._renderQueue;
        }

        public Shader shader
        {
            get => _shader;
            set => _shader = value;
        }

        /// <summary>
        /// Fixed to the "_Color" property in this stub. Unity documents "_Color" as only the
        /// default main colour and also uses a shader property marked [MainColor].
        /// </summary>
        public Color color
        {
            get => GetColor(s_colorId);
            set => SetColor(s_colorId, value);
        }

        /// <summary>
        /// Fixed to the "_MainTex" property here, as are mainTextureOffset and mainTextureScale
        /// below. Unity documents "_MainTex" as only the default main texture and also uses a
        /// shader property marked [MainTexture].
        /// </summary>
        public Texture mainTexture
        {
            get => GetTexture(s_mainTexId);
            set => SetTexture(s_mainTexId, value);
        }

        public Vector2 mainTextureOffset
        {
            get => GetTextureOffset(s_mainTexId);
            set => SetTextureOffset(s_mainTexId, value);
        }

        public Vector2 mainTextureScale
        {
            get => GetTextureScale(s_mainTexId);
            set => SetTextureScale(s_mainTexId, value);
        }

        // -1 means "the shader's queue"; reading then gives the shader's queue.
        public int renderQueue
        {
            get => _renderQueue >= 0 || _shader == null ? _renderQueue : _shader.renderQueue;
            set => _renderQueue = value;
        }

        public int rawRenderQueue => _renderQueue;

        // ---- properties ----

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));

        // Whether the material's shader declares the property.
        public bool HasProperty(int nameID) => _shader != null && _shader.HasProperty(nameID);

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        public void SetFloat(int nameID, float value) => _sheet.Set(nameID, PropertySheet.Kind.Float, new Vector4(value, 0f, 0f, 0f));

        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));

        public float GetFloat(int nameID) => _sheet.TryGet(nameID, PropertySheet.Kind.Float, out Vector4 value) ? value.x : Default(nameID).x;

        // SetInt/GetInt store a float, as in Unity.
        public void SetInt(string name, int value) => SetFloat(name, value);

        public void SetInt(int nameID, int value) => SetFloat(nameID, value);

        public int GetInt(string name) => (int)GetFloat(name);

        public int GetInt(int nameID) => (int)GetFloat(nameID);

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);

        public void SetColor(int nameID, Color value) => SetVector(nameID, new Vector4(value.r, value.g, value.b, value.a));

        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));

        public Color GetColor(int nameID)
        {
            Vector4 v = GetVector(nameID);
            return new Color(v.x, v.y, v.z, v.w);
        }

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);

        public void SetVector(int nameID, Vector4 value) => _sheet.Set(nameID, PropertySheet.Kind.Vector, value);

        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));

        public Vector4 GetVector(int nameID) => _sheet.TryGet(nameID, PropertySheet.Kind.Vector, out Vector4 value) ? value : Default(nameID);

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);

        public void SetTexture(int nameID, Texture value) => _sheet.SetTexture(nameID, value);

        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));

        public Texture GetTexture(int nameID) => _sheet.TryGetTexture(nameID, out Texture value) && value ? value : null;

        // Tiling (scale) and offset of a texture property, stored as (scale.x, scale.y, offset.x, offset.y).
        public void SetTextureScale(string name, Vector2 value) => SetTextureScale(Shader.PropertyToID(name), value);

        public void SetTextureScale(int nameID, Vector2 value)
        {
            Vector4 st = ScaleOffset(nameID);
            _sheet.Set(nameID, PropertySheet.Kind.ScaleOffset, new Vector4(value.x, value.y, st.z, st.w));
        }

        public Vector2 GetTextureScale(string name) => GetTextureScale(Shader.PropertyToID(name));

        public Vector2 GetTextureScale(int nameID)
        {
            Vector4 st = ScaleOffset(nameID);
            return new Vector2(st.x, st.y);
        }

        public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(Shader.PropertyToID(name), value);

        public void SetTextureOffset(int nameID, Vector2 value)
        {
            Vector4 st = ScaleOffset(nameID);
            _sheet.Set(nameID, PropertySheet.Kind.ScaleOffset, new Vector4(st.x, st.y, value.x, value.y));
        }

        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));

        public Vector2 GetTextureOffset(int nameID)
        {
            Vector4 st = ScaleOffset(nameID);
            return new Vector2(st.z, st.w);
        }

        private Vector4 ScaleOffset(int nameID)
        {
            return _sheet.TryGet(nameID, PropertySheet.Kind.ScaleOffset, out Vector4 st) ? st : new Vector4(1f, 1f, 0f, 0f);
        }

        private Vector4 Default(int nameID)
        {
            return _shader != null && _shader.TryGetDefault(nameID, out Vector4 value) ? value : Vector4.zero;
        }

        // Copies the property values and keywords of mat; the shader stays.
        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null)
            {
                throw new ArgumentNullException(nameof(mat));
            }
            _sheet.CopyFrom(mat._sheet);
            _keywords.Clear();
            _keywords.AddRange(mat._keywords);
        }

        // ---- keywords ----

        public void EnableKeyword(string keyword)
        {
            if (!string.IsNullOrEmpty(keyword) && !_keywords.Contains(keyword))
            {
                _keywords.Add(keyword);
            }
        }

        public void DisableKeyword(string keyword)
        {
            _keywords.Remove(keyword);
        }

        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);

        // The keywords enabled on this material.
        public string[] shaderKeywords
        {
            get => _keywords.ToArray();
            set
            {
                _keywords.Clear();
                if (value != null)
                {
                    foreach (string keyword in value)
                    {
                        EnableKeyword(keyword);
                    }
                }
            }
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly PropertySheet Sheet = new PropertySheet();

        public bool isEmpty => Sheet.IsEmpty;

        public void Clear() => Sheet.Clear();

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));

        public bool HasProperty(int nameID) => Sheet.Contains(nameID);

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        public void SetFloat(int nameID, float value) => Sheet.Set(nameID, PropertySheet.Kind.Float, new Vector4(value, 0f, 0f, 0f));

        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));

        public float GetFloat(int nameID) => Sheet.TryGet(nameID, PropertySheet.Kind.Float, out Vector4 value) ? value.x : 0f;

        public void SetInt(string name, int value) => SetFloat(name, value);

        public void SetInt(int nameID, int value) => SetFloat(nameID, value);

        public int GetInt(string name) => (int)GetFloat(name);

        public int GetInt(int nameID) => (int)GetFloat(nameID);

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);

        public void SetColor(int nameID, Color value) => SetVector(nameID, new Vector4(value.r, value.g, value.b, value.a));

        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));

        public Color GetColor(int nameID)
        {
            Vector4 v = GetVector(nameID);
            return new Color(v.x, v.y, v.z, v.w);
        }

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);

        public void SetVector(int nameID, Vector4 value) => Sheet.Set(nameID, PropertySheet.Kind.Vector, value);

        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));

        public Vector4 GetVector(int nameID) => Sheet.TryGet(nameID, PropertySheet.Kind.Vector, out Vector4 value) ? value : Vector4.zero;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);

        public void SetTexture(int nameID, Texture value) => Sheet.SetTexture(nameID, value);

        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));

        public Texture GetTexture(int nameID) => Sheet.TryGetTexture(nameID, out Texture value) && value ? value : null;
    }
}
