// Stand-in for Easy Save 3 (ES3): keyed values kept in JSON files under Application.persistentDataPath,
// each with its type, so that ES3.Load(key, file) gives back an object of the saved type.
// As Easy Save does, it stores the public fields of a class (not its properties), the runtime type of a
// value held under a base type, and a reference to an asset (by its Resources path) rather than a copy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public static class ES3
{
    private const string DefaultFile = "SaveFile.es3";

    private static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
    {
        ContractResolver = new FieldsResolver(),
        TypeNameHandling = TypeNameHandling.Auto,
        Converters = { new Resources.AssetReference() },
    });

    private static string PathOf(string file) { return Path.Combine(Application.persistentDataPath, file); }

    private static Dictionary<string, JObject> Read(string file)
    {
        var path = PathOf(file);
        return File.Exists(path)
            ? JsonConvert.DeserializeObject<Dictionary<string, JObject>>(File.ReadAllText(path))
            : new Dictionary<string, JObject>();
    }

    public static void Save<T>(string key, T value) { Save(key, value, DefaultFile); }

    public static void Save<T>(string key, T value, string file)
    {
        var entries = Read(file);
        var type = value == null ? typeof(T) : value.GetType();
        entries[key] = new JObject
        {
            ["__type"] = type.AssemblyQualifiedName,
            ["value"] = value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer),
        };
        File.WriteAllText(PathOf(file), JsonConvert.SerializeObject(entries));
    }

    public static object Load(string key, string file)
    {
        if (!Read(file).TryGetValue(key, out var entry)) throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + file + "\"");
        return entry["value"].ToObject(Type.GetType((string)entry["__type"]), serializer);
    }

    public static T Load<T>(string key, T defaultValue) { return KeyExists(key) ? Read(DefaultFile)[key]["value"].ToObject<T>(serializer) : defaultValue; }

    public static bool KeyExists(string key) { return KeyExists(key, DefaultFile); }

    public static bool KeyExists(string key, string file) { return Read(file).ContainsKey(key); }

    /// <summary>Public instance fields only; a property's setter never runs on load.</summary>
    private class FieldsResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsInitOnly).Cast<MemberInfo>().ToList();
        }
    }
}
