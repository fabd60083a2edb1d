// Stand-in for Easy Save 3 (ES3): each save file is a JSON object under Application.persistentDataPath holding
// every key with its value's type name; values are written as Unity's serializer sees them (public and
// [SerializeField] fields), values declared as object (a Dictionary<string, object>'s) keep their own type, and
// references to Unity objects are kept by instance id for the running world.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using UnityEngine.StandIn;

public static class ES3
{
    private static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
    {
        ContractResolver = new ES3FieldResolver(),
        ObjectCreationHandling = ObjectCreationHandling.Replace
    });

    public static void Save<T>(string key, T value, string filePath)
    {
        JObject file = Read(filePath) ?? new JObject();
        Type type = value != null ? value.GetType() : typeof(T);
        file[key] = new JObject
        {
            ["__type"] = ES3FieldResolver.TypeName(type),
            ["value"] = value != null ? JToken.FromObject(value, serializer) : JValue.CreateNull()
        };
        string path = FullPath(filePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, file.ToString(Formatting.Indented));
    }

    public static T Load<T>(string key, string filePath)
    {
        JObject file = Read(filePath);
        if (file == null)
        {
            throw new FileNotFoundException("File \"" + FullPath(filePath) + "\" could not be found.");
        }
        if (!(file[key] is JObject entry))
        {
            throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + filePath + "\".");
        }
        Type stored = ES3FieldResolver.FindType((string)entry["__type"]);
        Type type = stored != null && typeof(T).IsAssignableFrom(stored) ? stored : typeof(T);
        JToken token = entry["value"];
        return token == null || token.Type == JTokenType.Null ? default(T) : (T)token.ToObject(type, serializer);
    }

    public static T Load<T>(string key, string filePath, T defaultValue)
    {
        return KeyExists(key, filePath) ? Load<T>(key, filePath) : defaultValue;
    }

    public static bool KeyExists(string key, string filePath)
    {
        JObject file = Read(filePath);
        return file != null && file[key] != null;
    }

    public static bool FileExists(string filePath)
    {
        return File.Exists(FullPath(filePath));
    }

    public static void DeleteFile(string filePath)
    {
        if (FileExists(filePath))
        {
            File.Delete(FullPath(filePath));
        }
    }

    private static string FullPath(string filePath)
    {
        return Path.IsPathRooted(filePath) ? filePath : Path.Combine(Application.persistentDataPath, filePath);
    }

    private static JObject Read(string filePath)
    {
        string path = FullPath(filePath);
        return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : null;
    }
}

// Unity's view of a type (fields only), object-declared values wrapped with their type, Unity objects by reference.
internal sealed class ES3FieldResolver : UnityEngine.JsonUtility.FieldResolver
{
    private static readonly Dictionary<int, UnityEngine.Object> references = new Dictionary<int, UnityEngine.Object>();
    private static readonly JsonConverter typed = new TypedValueConverter();
    private static readonly JsonConverter reference = new ReferenceConverter();

    [LoopHook(LoopPhase.Reset)]
    private static void Reset()
    {
        // Emptying the table on reset makes every reference saved before it load as null, while
        // ES3 can still resolve its reference ids in later sessions as long as its reference
        // manager holds the object.
        references.Clear();
    }

    internal static string TypeName(Type type)
    {
        return type.FullName + ", " + type.Assembly.GetName().Name;
    }

    internal static Type FindType(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        Type type = Type.GetType(name, false);
        if (type != null)
        {
            return type;
        }
        string fullName = name.Substring(0, name.LastIndexOf(", ", StringComparison.Ordinal) is int i && i > 0 ? i : name.Length);
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            type = assembly.GetType(fullName, false);
            if (type != null)
            {
                return type;
            }
        }
        return null;
    }

    protected override JsonConverter ResolveContractConverter(Type objectType)
    {
        return typeof(UnityEngine.Object).IsAssignableFrom(objectType) ? reference : base.ResolveContractConverter(objectType);
    }

    protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
    {
        JsonDictionaryContract contract = base.CreateDictionaryContract(objectType);
        if (contract.DictionaryValueType == typeof(object))
        {
            contract.ItemConverter = typed;
        }
        return contract;
    }

    protected override JsonArrayContract CreateArrayContract(Type objectType)
    {
        JsonArrayContract contract = base.CreateArrayContract(objectType);
        if (contract.CollectionItemType == typeof(object))
        {
            contract.ItemConverter = typed;
        }
        return contract;
    }

    protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
    {
        JsonProperty property = base.CreateProperty(member, memberSerialization);
        if (property.PropertyType == typeof(object))
        {
            property.Converter = typed;
        }
        return property;
    }

    private sealed class TypedValueConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(object);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteStartObject();
            writer.WritePropertyName("__type");
            writer.WriteValue(TypeName(value.GetType()));
            writer.WritePropertyName("value");
            if (value is UnityEngine.Object)
            {
                reference.WriteJson(writer, value, serializer);
            }
            else
            {
                serializer.Serialize(writer, value);
            }
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            if (token.Type == JTokenType.Null)
            {
                return null;
            }
            Type type = token is JObject o ? FindType((string)o["__type"]) : null;
            if (type == null)
            {
                return token.ToObject<object>();
            }
            return token["value"].ToObject(type, serializer);
        }
    }

    private sealed class ReferenceConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(UnityEngine.Object).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            UnityEngine.Object o = value as UnityEngine.Object;
            if (o == null)
            {
                writer.WriteNull();
                return;
            }
            references[o.GetInstanceID()] = o;
            writer.WriteStartObject();
            // ES3 writes a reference under the key _ES3Ref with an id from its reference manager;
            // here the key is __ref and the id is the instance id, which Unity does not keep from
            // one session to the next.
            writer.WritePropertyName("__ref");
            writer.WriteValue(o.GetInstanceID());
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            if (!(token is JObject o) || !references.TryGetValue((int)o["__ref"], out UnityEngine.Object found) || found == null)
            {
                return null;
            }
            return objectType.IsInstanceOfType(found) ? found : null;
        }
    }
}
