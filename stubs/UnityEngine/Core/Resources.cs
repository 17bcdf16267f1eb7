// Stand-in for Unity's UnityEngine.Resources, TextAsset and ScriptableObject: host-registered objects, files under Resources/, blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Load tries host-registered objects, then a per-path cache, then files in the Resources
    /// folder beside the program. Text files become TextAssets, and .asset.json files become
    /// ScriptableObjects filled by reflection, in place of Unity's own asset formats.
    /// </summary>
    public class TextAsset : Object
    {
        byte[] data = new byte[0];
        public TextAsset() { }
        internal TextAsset(string name, byte[] bytes) { _name = name; data = bytes; }
        public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serialization.InitFields(so);
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
            return so;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, List<Object>> cache = new Dictionary<string, List<Object>>();
        static readonly string[] textExtensions = { ".xml", ".txt", ".json", ".bytes" };
        static readonly Dictionary<string, Type> artExtensions = new Dictionary<string, Type> { { ".mat", typeof(Material) }, { ".png", typeof(Texture2D) } };

        internal static string Normalize(string path) { return path.Replace('\\', '/').Trim('/'); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            path = Normalize(path);
            if (EngineLoop.registered.TryGetValue(path, out Object reg) && reg) return Match(reg, type);
            if (!cache.TryGetValue(path, out List<Object> loaded)) cache[path] = loaded = new List<Object>();
            foreach (Object o in loaded)
                if (o && Match(o, type) is Object m) return m;

            Object made = FromFile(path, type);
            string shortName = path.Substring(path.LastIndexOf('/') + 1);
            if (made == null && type == typeof(Object))
            {
                // Art shipped as a blank placeholder file: its extension tells the asset's type.
                foreach (var art in artExtensions)
                    if (File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path) + art.Key)) type = art.Value;
            }
            // With no file found, an Object or GameObject request gets a cached blank GameObject
            // named after the last path segment and kept off the scene list, and other concrete
            // types get a blank instance, where Unity's Load would return null.
            if (made == null)
            {
                if (type == typeof(Object) || type == typeof(GameObject))
                {
                    var go = new GameObject(shortName);
                    go.asset = true;
                    EngineLoop.objects.Remove(go);
                    made = go;
                }
                else if (typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(TextAsset) || type.IsAbstract)
                    return null;
                else
                {
                    made = (Object)Activator.CreateInstance(type, true);
                    made._name = shortName;
                }
            }
            loaded.Add(made);
            return Match(made, type);
        }

        static Object Match(Object o, Type type)
        {
            if (type.IsInstanceOfType(o)) return o;
            if (o is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
            if (o is Component c && type == typeof(GameObject)) return c.gameObject;
            return null;
        }

        static Object FromFile(string path, Type type)
        {
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string name = Path.GetFileName(path);
            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (string ext in textExtensions)
                    if (File.Exists(basePath + ext)) return new TextAsset(name, File.ReadAllBytes(basePath + ext));
            if ((type == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(type)) && File.Exists(basePath + ".asset.json"))
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(basePath + ".asset.json"));
                string typeName = doc.RootElement.GetProperty("$type").GetString();
                Type soType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null)
                    ?? throw new TypeLoadException("Resources: no type " + typeName + " for " + path + ".asset.json");
                var so = (ScriptableObject)Activator.CreateInstance(soType, true);
                Serialization.InitFields(so);
                so._name = name;
                Populate(so, doc.RootElement);
                Messages.Call(so, "Awake");
                Messages.Call(so, "OnEnable");
                return so;
            }
            return null;
        }

        // Fills fields (any access level, base classes too) from a JSON object, as Unity's deserializer does from an asset.
        static void Populate(object target, JsonElement json)
        {
            FieldInfo[] fields = Serialization.Fields(target.GetType());
            foreach (JsonProperty p in json.EnumerateObject())
            {
                if (p.Name == "$type") continue;
                // Unlike Unity's deserializer, a field matched by name is set whatever its access
                // or attributes, and a writable property of that name is set as well.
                FieldInfo f = fields.FirstOrDefault(x => x.Name == p.Name);
                if (f != null) { f.SetValue(target, Read(p.Value, f.FieldType)); continue; }
                PropertyInfo prop = target.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (prop != null && prop.CanWrite) prop.SetValue(target, Read(p.Value, prop.PropertyType));
            }
        }

        static object Read(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.String ? bool.Parse(e.GetString()) : e.GetBoolean();
            if (t.IsPrimitive || t == typeof(decimal))
                return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText(), t, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(t)) return e.ValueKind == JsonValueKind.String ? Load(e.GetString(), t) : null;
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elem = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = e.EnumerateArray().Select(x => Read(x, elem)).ToList();
                if (t.IsArray)
                {
                    Array arr = Array.CreateInstance(elem, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in items) list.Add(item);
                return list;
            }
            object obj = Activator.CreateInstance(t, true);
            if (!t.IsValueType) Serialization.InitFields(obj);
            Populate(obj, e);
            return obj;
        }
    }
}
