// Stand-in for Unity's JSON reading of serialized fields, used by the Resources loader (Unity's field rules on top of
// Newtonsoft.Json).
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class UnityJson
    {
        internal interface IObjectResolver
        {
            Object Resolve(JObject token, Type type);
        }

        internal static readonly JsonSerializer Plain = Serializer(null);

        internal static JsonSerializer Serializer(IObjectResolver resolver)
        {
            JsonSerializer s = new JsonSerializer();
            s.Converters.Add(new ObjectConverter(resolver));
            s.Converters.Add(new FieldsConverter());
            return s;
        }

        internal static FieldInfo FieldNamed(Type type, string name)
        {
            foreach (FieldInfo f in Serialized.Fields(type))
                if (f.Name == name) return f;
            return null;
        }

        internal static void ReadFields(JObject source, object target, JsonSerializer serializer)
        {
            foreach (JProperty p in source.Properties())
            {
                FieldInfo f = FieldNamed(target.GetType(), p.Name);
                if (f != null) f.SetValue(target, p.Value.ToObject(f.FieldType, serializer));
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        internal static void WriteFields(JsonWriter writer, object value, JsonSerializer serializer)
        {
            (value as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            writer.WriteStartObject();
            foreach (FieldInfo f in Serialized.Fields(value.GetType()))
            {
                writer.WritePropertyName(f.Name);
                object v = f.GetValue(value);
                if (v == null && typeof(Object).IsAssignableFrom(f.FieldType)) v = new JObject { ["instanceID"] = 0 };
                serializer.Serialize(writer, v);
            }
            writer.WriteEndObject();
        }

        /// <summary>Object references: {"$ref":..} / {"$res":..} / "resource/path" in, {"instanceID":n} out.</summary>
        sealed class ObjectConverter : JsonConverter
        {
            readonly IObjectResolver m_Resolver;

            public ObjectConverter(IObjectResolver resolver) { m_Resolver = resolver; }

            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                if (token.Type == JTokenType.String) return Resources.Load((string)token, objectType);
                if (token is JObject o && m_Resolver != null) return m_Resolver.Resolve(o, objectType);
                if (token is JObject r && r["$res"] != null) return Resources.Load((string)r["$res"], objectType);
                return null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(value is Object o && o != null ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
            }
        }

        /// <summary>[Serializable] classes/structs and the engine's plain types, by their serialized fields;
        /// an array [x,y,z,w] fills the fields in order; a Color may be "#RRGGBB(AA)".</summary>
        sealed class FieldsConverter : JsonConverter
        {
            public override bool CanConvert(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsArray || typeof(Object).IsAssignableFrom(t)) return false;
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>)) return false;
                return Serialized.IsPlainSerializable(t, true) && !(t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System"));
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                if (token.Type == JTokenType.Null) return objectType.IsValueType ? Activator.CreateInstance(objectType) : null;
                object instance = Serialized.NewInstance(objectType);
                if (token is JArray arr)
                {
                    FieldInfo[] fields = Serialized.Fields(objectType);
                    // Only as many fields are set as the array has items, in declaration order:
                    // [1,2] read as a Vector3 sets x and y and leaves z at 0. Unity's JsonUtility
                    // has no array form for such types and reads them only as objects with named
                    // fields.
                    for (int i = 0; i < arr.Count && i < fields.Length; i++)
                        fields[i].SetValue(instance, arr[i].ToObject(fields[i].FieldType, serializer));
                    return instance;
                }
                if (token.Type == JTokenType.String && (objectType == typeof(Color) || objectType == typeof(Color32)))
                {
                    Color c = ParseHex((string)token);
                    return objectType == typeof(Color) ? c : (object)(Color32)c;
                }
                if (token is JObject o) ReadFields(o, instance, serializer);
                return instance;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                WriteFields(writer, value, serializer);
            }

            static Color ParseHex(string s)
            {
                s = s.TrimStart('#');
                // A missing pair reads as 1, so "#FF0000" gives (1,0,0,1). Unity's JsonUtility has
                // no string form for colours and reads a Color only as an object with r, g, b and
                // a.
                float Part(int i) { return i + 2 <= s.Length ? Convert.ToInt32(s.Substring(i, 2), 16) / 255f : 1f; }
                return new Color(Part(0), Part(2), Part(4), Part(6));
            }
        }
    }
}
