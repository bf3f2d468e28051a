// Stand-in for UnityEngine.JsonUtility: Unity's field serializer (public and [SerializeField] fields, no properties), on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using JsonNodeObject = System.Text.Json.Nodes.JsonObject;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            JsonSerializerOptions options = new JsonSerializerOptions(WriteOptions) { WriteIndented = prettyPrint };
            return WriteObject(obj).ToJsonString(options);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            // Any type with a constructor is created here, MonoBehaviour and ScriptableObject
            // included. Unity's FromJson rejects types derived from UnityEngine.Object and needs
            // FromJsonOverwrite on an existing instance for them.
            object target = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (JsonNode.Parse(json) is JsonNodeObject node)
            {
                ReadObject(node, objectToOverwrite);
            }
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (serialized && !f.IsNotSerialized && !f.IsInitOnly && !f.Name.Contains("<"))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static JsonNodeObject WriteObject(object obj)
        {
            JsonNodeObject node = new JsonNodeObject();
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                node[f.Name] = WriteValue(f.GetValue(obj), f.FieldType);
            }
            return node;
        }

        private static JsonNode WriteValue(object value, Type type)
        {
            if (type == typeof(string))
            {
                return JsonValue.Create((string)value ?? "");
            }
            if (type.IsEnum)
            {
                return JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (type == typeof(bool))
            {
                return JsonValue.Create((bool)value);
            }
            if (type == typeof(float))
            {
                return JsonValue.Create((float)value);
            }
            if (type == typeof(double))
            {
                return JsonValue.Create((double)value);
            }
            if (type == typeof(ulong))
            {
                return JsonValue.Create((ulong)value);
            }
            if (type.IsPrimitive)
            {
                return JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            Type element = ElementType(type);
            if (element != null)
            {
                JsonArray array = new JsonArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        array.Add(WriteValue(item, element));
                    }
                }
                return array;
            }
            if (value == null)
            {
                return new JsonNodeObject();
            }
            // Nested class and struct values are written field by field whatever their attributes.
            // Unity serializes such a field only when its type is marked [Serializable].
            return WriteObject(value);
        }

        private static void ReadObject(JsonNodeObject node, object target)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (node.TryGetPropertyValue(f.Name, out JsonNode value) && value != null)
                {
                    f.SetValue(target, ReadValue(value, f.FieldType, f.GetValue(target)));
                }
            }
        }

        private static object ReadValue(JsonNode node, Type type, object existing)
        {
            if (type == typeof(string))
            {
                return node.GetValue<JsonElement>().ToString();
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, node.GetValue<JsonElement>().GetInt64());
            }
            if (type == typeof(bool))
            {
                return node.GetValue<bool>();
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(node.GetValue<JsonElement>().GetDouble(), type, CultureInfo.InvariantCulture);
            }
            Type element = ElementType(type);
            if (element != null)
            {
                List<object> items = new List<object>();
                foreach (JsonNode item in node.AsArray())
                {
                    items.Add(item == null ? null : ReadValue(item, element, null));
                }
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        array.SetValue(items[i], i);
                    }
                    return array;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in items)
                {
                    list.Add(item);
                }
                return list;
            }
            object target = existing ?? Activator.CreateInstance(type, true);
            ReadObject(node.AsObject(), target);
            return target;
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }
    }
}
