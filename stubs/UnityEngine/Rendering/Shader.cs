// Stand-in for UnityEngine.Shader and UnityEngine.Rendering.ShaderPropertyType (Unity's core module).
// Shaders can't be compiled here, so a shader is its name, its declared properties and a render queue.
// A few built-in shaders are known by name (each declaring _MainTex and _Color); others are made with the
// stand-in-only Shader.Create and AddProperty, after which Shader.Find finds them.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShaderPropertyType
    {
        Color = 0,
        Vector = 1,
        Float = 2,
        Range = 3,
        Texture = 4,
        Int = 5
    }
}

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_propertyIds = new Dictionary<string, int>();
        private static readonly Dictionary<int, string> s_propertyNames = new Dictionary<int, string>();
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        private static bool s_builtinsRegistered;

        private List<Property> _properties = new List<Property>();
        private int _renderQueue = 2000;

        private sealed class Property
        {
            public string Name;
            public int Id;
            public ShaderPropertyType Type;
            public Vector4 DefaultValue;
            public Vector2 RangeLimits;
            public string Description;
        }

        private Shader()
        {
        }

        public int renderQueue => _renderQueue;

        // ---- ids ----

        // The same name always gives the same id, and different names different ids (never 0).
        public static int PropertyToID(string name)
        {
            name = name ?? string.Empty;
            if (!s_propertyIds.TryGetValue(name, out int id))
            {
                id = s_propertyIds.Count + 1;
                s_propertyIds.Add(name, id);
                s_propertyNames.Add(id, name);
            }
            return id;
        }

        internal static string IdToName(int id)
        {
            return s_propertyNames.TryGetValue(id, out string name) ? name : null;
        }

        // ---- finding and making shaders ----

        public static Shader Find(string name)
        {
            RegisterBuiltins();
            return name != null && s_shaders.TryGetValue(name, out Shader shader) && shader ? shader : null;
        }

        // Stand-in only: makes a shader with no properties that Shader.Find returns by this name.
        public static Shader Create(string name, int renderQueue = 2000)
        {
            RegisterBuiltins();
            var shader = new Shader { name = name, _renderQueue = renderQueue };
            s_shaders[name] = shader;
            return shader;
        }

        // Stand-in only: declares a property as the shader's Properties block would. rangeLimits are for
        // Range properties; defaultValue is the float in x, or the colour / vector.
        public Shader AddProperty(string propertyName, ShaderPropertyType type, Vector4 defaultValue = default, Vector2 rangeLimits = default, string description = null)
        {
            if (FindPropertyIndex(propertyName) >= 0)
            {
                throw new ArgumentException("Shader '" + name + "' already declares '" + propertyName + "'.");
            }
            _properties.Add(new Property
            {
                Name = propertyName,
                Id = PropertyToID(propertyName),
                Type = type,
                DefaultValue = defaultValue,
                RangeLimits = rangeLimits,
                Description = description ?? propertyName
            });
            return this;
        }

        private static void RegisterBuiltins()
        {
            if (s_builtinsRegistered)
            {
                return;
            }
            s_builtinsRegistered = true;
            string[] transparent = { "Sprites/Default", "UI/Default", "Unlit/Transparent", "Legacy Shaders/Particles/Alpha Blended" };
            string[] opaque = { "Standard", "Unlit/Texture", "Unlit/Color", "Hidden/Internal-Colored" };
            foreach (string name in transparent)
            {
                Create(name, 3000).AddBuiltinProperties();
            }
            foreach (string name in opaque)
            {
                Create(name).AddBuiltinProperties();
            }
        }

        private void AddBuiltinProperties()
        {
            // Unity's built-in shaders, such as Standard, declare many more properties; in this
            // stub each built-in shader declares only _MainTex and _Color.
            AddProperty("_MainTex", ShaderPropertyType.Texture, description: "Texture");
            AddProperty("_Color", ShaderPropertyType.Color, new Vector4(1f, 1f, 1f, 1f), description: "Tint");
        }

        // ---- property queries ----

        public int GetPropertyCount() => _properties.Count;

        public int FindPropertyIndex(string propertyName)
        {
            return _properties.FindIndex(p => p.Name == propertyName);
        }

        internal int FindPropertyIndex(int nameId)
        {
            return _properties.FindIndex(p => p.Id == nameId);
        }

        internal bool HasProperty(int nameId) => FindPropertyIndex(nameId) >= 0;

        public string GetPropertyName(int propertyIndex) => At(propertyIndex).Name;

        public int GetPropertyNameId(int propertyIndex) => At(propertyIndex).Id;

        public ShaderPropertyType GetPropertyType(int propertyIndex) => At(propertyIndex).Type;

        public string GetPropertyDescription(int propertyIndex) => At(propertyIndex).Description;

        public float GetPropertyDefaultFloatValue(int propertyIndex)
        {
            Property property = At(propertyIndex);
            if (property.Type != ShaderPropertyType.Float && property.Type != ShaderPropertyType.Range && property.Type != ShaderPropertyType.Int)
            {
                throw new ArgumentException("Property '" + property.Name + "' is not a Float, Range or Int property.");
            }
            return property.DefaultValue.x;
        }

        public Vector4 GetPropertyDefaultVectorValue(int propertyIndex)
        {
            Property property = At(propertyIndex);
            if (property.Type != ShaderPropertyType.Color && property.Type != ShaderPropertyType.Vector)
            {
                throw new ArgumentException("Property '" + property.Name + "' is not a Color or Vector property.");
            }
            return property.DefaultValue;
        }

        public Vector2 GetPropertyRangeLimits(int propertyIndex)
        {
            Property property = At(propertyIndex);
            if (property.Type != ShaderPropertyType.Range)
            {
                throw new ArgumentException("Property '" + property.Name + "' is not a Range property.");
            }
            return property.RangeLimits;
        }

        // The declared default of a property by id, for materials that never set it.
        internal bool TryGetDefault(int nameId, out Vector4 value)
        {
            int index = FindPropertyIndex(nameId);
            value = index >= 0 ? _properties[index].DefaultValue : default;
            return index >= 0;
        }

        private Property At(int propertyIndex)
        {
            if (propertyIndex < 0 || propertyIndex >= _properties.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(propertyIndex), "Shader '" + name + "' has " + _properties.Count + " properties.");
            }
            return _properties[propertyIndex];
        }

        // Host.Reset: built-in shaders are made again on the next Find, ids stay.
        internal static void ResetState()
        {
            s_shaders.Clear();
            s_builtinsRegistered = false;
        }
    }
}
