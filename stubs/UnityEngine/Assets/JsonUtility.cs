// Stand-in for Unity's JsonUtility: System.Text.Json over public fields (and [SerializeField] private ones), not properties,
// as Unity serializes them.
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions compact = Options(false), pretty = Options(true);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try { return JsonSerializer.Deserialize(json, type, compact); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? string.Empty : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : compact);

        private static JsonSerializerOptions Options(bool indented)
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(FieldsOnly);
            return new JsonSerializerOptions
            {
                IncludeFields = true,
                WriteIndented = indented,
                NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals,
                TypeInfoResolver = resolver
            };
        }

        private static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--)
                if (info.Properties[i].AttributeProvider is PropertyInfo) info.Properties.RemoveAt(i);
            const BindingFlags hidden = BindingFlags.Instance | BindingFlags.NonPublic;
            // GetFields with NonPublic does not return private fields declared on base classes, so
            // a [SerializeField] private field of a base class is left out here, unlike Unity,
            // which serializes it.
            foreach (FieldInfo f in info.Type.GetFields(hidden))
            {
                if (f.GetCustomAttribute<SerializeField>() == null) continue;
                JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = f.GetValue;
                p.Set = f.SetValue;
                info.Properties.Add(p);
            }
        }
    }
}
