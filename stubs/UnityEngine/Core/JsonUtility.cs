// Stand-in for UnityEngine.JsonUtility (Unity's JSON serialization module), handed on to Newtonsoft.Json:
// only the fields Unity serializes (see SerializedFields.cs) are written and read; like Unity's
// serializer it writes no nulls (a null string is "", a null plain object or list is written empty),
// UnityEngine.Object references are written as {"instanceID":n}, and pretty print indents by 4.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using StandIn;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Converters = { new ObjectReferenceConverter() },
            FloatFormatHandling = FloatFormatHandling.Symbol,
            Culture = System.Globalization.CultureInfo.InvariantCulture
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            var serializer = JsonSerializer.Create(s_settings);
            using (var text = new StringWriter(System.Globalization.CultureInfo.InvariantCulture))
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
            {
                // The top object is written field by field even when it is a UnityEngine.Object.
                UnityContractResolver.WriteTop(serializer, writer, obj);
                writer.Flush();
                return text.ToString();
            }
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            // Malformed JSON surfaces here as Newtonsoft's JsonReaderException, while Unity's
            // JsonUtility throws an ArgumentException carrying a JSON parse error message.
            return JsonConvert.DeserializeObject(json, type, s_settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            JsonConvert.PopulateObject(json, objectToOverwrite, s_settings);
        }

        // Fields as Unity serializes them, private [SerializeField] ones included.
        private sealed class UnityContractResolver : DefaultContractResolver
        {
            public static void WriteTop(JsonSerializer serializer, JsonWriter writer, object obj)
            {
                if (!(serializer.ContractResolver.ResolveContract(obj.GetType()) is JsonObjectContract contract))
                {
                    writer.WriteStartObject();
                    writer.WriteEndObject();
                    return;
                }
                (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                writer.WriteStartObject();
                foreach (var property in contract.Properties)
                {
                    writer.WritePropertyName(property.PropertyName);
                    serializer.Serialize(writer, property.ValueProvider.GetValue(obj), property.PropertyType);
                }
                writer.WriteEndObject();
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                if (objectType.IsPrimitive || objectType == typeof(string)
                    || objectType.IsEnum || objectType.IsArray || SerializedFields.IsListType(objectType) || objectType.IsInterface
                    || (Nullable.GetUnderlyingType(objectType) != null)
                    || (typeof(IEnumerable).IsAssignableFrom(objectType) && (objectType.Namespace ?? "").StartsWith("System", StringComparison.Ordinal)))
                {
                    return base.CreateContract(objectType);
                }
                var contract = CreateObjectContract(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return new List<MemberInfo>(SerializedFields.Of(objectType));
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, MemberSerialization.Fields);
                var field = (FieldInfo)member;
                property.Readable = true;
                property.Writable = true;
                property.ValueProvider = new NoNullValueProvider(field);
                if (typeof(Object).IsAssignableFrom(field.FieldType))
                {
                    property.Converter = new ObjectReferenceConverter();
                }
                return property;
            }
        }

        // Unity's serializer has no null: strings read "", plain objects and lists are written empty.
        private sealed class NoNullValueProvider : IValueProvider
        {
            private readonly FieldInfo _field;

            public NoNullValueProvider(FieldInfo field)
            {
                _field = field;
            }

            public void SetValue(object target, object value) => _field.SetValue(target, value);

            public object GetValue(object target)
            {
                object value = _field.GetValue(target);
                if (value != null)
                {
                    return value;
                }
                var type = _field.FieldType;
                if (type == typeof(string))
                {
                    return string.Empty;
                }
                if (type.IsArray)
                {
                    return Array.CreateInstance(type.GetElementType(), 0);
                }
                if (typeof(Object).IsAssignableFrom(type))
                {
                    return MissingReference.Instance;
                }
                if (type.IsAbstract || type.IsInterface)
                {
                    return null;
                }
                var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                // Nothing here limits how deep plain objects nest, whereas Unity's serializer
                // stops at a depth of 10; a class with a field of its own type therefore gets a
                // fresh instance at every level here, with no cut-off.
                return constructor != null ? constructor.Invoke(null) : null;
            }
        }

        // Stands for a null UnityEngine.Object field, which Unity writes as {"instanceID":0}.
        private sealed class MissingReference
        {
            public static readonly MissingReference Instance = new MissingReference();
        }

        // UnityEngine.Object references as {"instanceID":n}, read back from the live objects.
        private sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType) || objectType == typeof(MissingReference);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var unityObject = value as Object;
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(unityObject ? unityObject.GetInstanceID() : 0);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }
                var token = Newtonsoft.Json.Linq.JObject.Load(reader);
                int id = token.Value<int?>("instanceID") ?? 0;
                var found = Object.FindByInstanceId(id);
                return found != null && objectType.IsInstanceOfType(found) ? found : null;
            }
        }
    }
}
