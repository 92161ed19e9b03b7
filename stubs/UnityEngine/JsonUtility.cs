// Stand-in for the Unity engine: JsonUtility (the engine's field serializer), handing on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Public and [SerializeField] instance fields only (never properties, not [NonSerialized], not readonly),
    /// of serializable types: primitives, strings, enums (as numbers), engine structs, [Serializable] classes,
    /// List&lt;T&gt; and arrays of those, and engine object references ({"instanceID":N}).
    /// Lists and nested objects are replaced on read; malformed text throws.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            DateParseHandling = DateParseHandling.None,
            FloatParseHandling = FloatParseHandling.Double,
            Culture = CultureInfo.InvariantCulture,
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            Type t = obj.GetType();
            // Unity's JsonUtility does not support arrays or lists passed directly; here they go
            // on to Newtonsoft.Json and come out as JSON arrays.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return "{}";
            var sw = new StringWriter(CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                JsonSerializer.Create(settings).Serialize(w, obj);
            return sw.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (string.IsNullOrWhiteSpace(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            // Malformed text throws Newtonsoft.Json's own exceptions here, such as
            // JsonReaderException or JsonSerializationException, where Unity throws an
            // ArgumentException.
            return JsonConvert.DeserializeObject(json, type, settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrWhiteSpace(json)) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }

        sealed class FieldResolver : DefaultContractResolver
        {
            static readonly ObjectRefConverter refConverter = new ObjectRefConverter();

            protected override JsonContract CreateContract(Type t)
            {
                if (typeof(Object).IsAssignableFrom(t)) return CreateObjectContract(t);
                return base.CreateContract(t);
            }

            protected override JsonObjectContract CreateObjectContract(Type t)
            {
                var c = base.CreateObjectContract(t);
                if (!t.IsValueType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(t);
                    c.DefaultCreatorNonPublic = false;
                }
                return c;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization ms)
            {
                var list = new List<JsonProperty>();
                var seen = new HashSet<string>();
                foreach (FieldInfo f in Cloner.SerializedFields(type))
                {
                    if (!seen.Add(f.Name)) continue;
                    JsonProperty p = CreateProperty(f, ms);
                    p.PropertyName = f.Name;
                    p.Readable = p.Writable = true;
                    p.Ignored = false;
                    p.ValueProvider = new DefaultingProvider(p.ValueProvider, f.FieldType);
                    Type e = Cloner.ElementType(f.FieldType);
                    if (typeof(Object).IsAssignableFrom(f.FieldType)) p.Converter = refConverter;
                    else if (e != null && typeof(Object).IsAssignableFrom(e)) p.ItemConverter = refConverter;
                    list.Add(p);
                }
                return list;
            }
        }

        /// <summary>Writes a null string as "" and a null list or array as [], as the engine does.</summary>
        sealed class DefaultingProvider : IValueProvider
        {
            readonly IValueProvider inner; readonly Type type;
            public DefaultingProvider(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
            public void SetValue(object target, object value) => inner.SetValue(target, value);
            public object GetValue(object target)
            {
                object v = inner.GetValue(target);
                if (v != null) return v;
                if (type == typeof(string)) return "";
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                if (Cloner.ElementType(type) != null) return Activator.CreateInstance(type);
                // A null field of a [Serializable] class type is written as null here, while Unity
                // writes an object of that class with default field values.
                return null;
            }
        }

        sealed class ObjectRefConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);

            public override void WriteJson(JsonWriter w, object value, JsonSerializer s)
            {
                var o = value as Object;
                w.WriteStartObject();
                w.WritePropertyName("instanceID");
                w.WriteValue(o != null ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }

            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
            {
                if (r.TokenType == JsonToken.Null) return null;
                JToken token = JToken.Load(r);
                if (token.Type != JTokenType.Object) throw new JsonSerializationException("Expected an object reference {\"instanceID\":N} at " + r.Path);
                int id = token["instanceID"]?.Value<int>() ?? 0;
                Object found = id == 0 ? null : Object.FindByInstanceID(id);
                return found != null && t.IsInstanceOfType(found) ? found : null;
            }
        }
    }
}
