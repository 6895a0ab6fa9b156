// Stand-in for Unity's asset loading (engine host, not rebuilt): AssetBundle, AssetBundleManifest and Resources read a plain JSON form defined here.
//
// Bundle file (any file name, e.g. StreamingAssets/fruit_data_0):
//   { "assets": { "<Asset Name>": <asset>, ... } }
// Resources file: <program folder>/Resources/<Folder>/<Name>.json holding one <asset>; an image is <Name>.png (a blank
//   Texture2D/Sprite of the PNG's size). Paths are given without extension, as in Unity.
// <asset>:
//   { "type": "FruitTreeDefinition", "fields": { "<field>": <value>, ... } }      a ScriptableObject (or other Object)
//   { "type": "GameObject", "active": true, "layer": 0, "tag": "Untagged",
//     "localPosition": {"x":0,"y":0,"z":0}, "localEulerAngles": {...}, "localScale": {...},
//     "components": [ { "type": "X", "enabled": true, "fields": { ... } } ], "children": [ <GameObject asset>, ... ] }   a prefab
//   { "type": "AssetBundleManifest", "bundles": { "<bundle>": ["<direct dependency>", ...], ... } }
//   { "type": "Material", "properties": { "<shader property>": <number or Color>, ... } }      a material
// <value>: a JSON number / string / bool / null; an enum by name (or number); an array (for T[] or List<T>);
//   {"r":..,"g":..,"b":..,"a":..} for Color (a defaults to 1); an object of field values for a struct
//   (e.g. {"x":..,"y":..,"z":..} for a Vector3) or a [Serializable] class;
//   {"ref": "<Other Asset Name>"} for a reference to another asset of the same bundle (Resources: its path),
//   {"ref": "<name>", "bundle": "<other bundle file>"} for one in another bundle of the same folder (from Resources: of StreamingAssets);
//   {"child": "<name>"} inside a prefab for the object of that name in the same prefab (or its component of the field's type);
//   an inline <asset> (an object with "type") for an Object-typed field.
// A UnityEvent field (an inspector event) holds its saved calls, each a target's public method without arguments:
//   {"m_PersistentCalls": [{"m_Target": {"child": "<name>"}, "m_MethodName": "<method>"}, ...]}
// Fields filled are the ones Unity saves: public or [SerializeField] (base-class private ones too), not [NonSerialized].
// Assets are built once per bundle (references are shared); ScriptableObjects get Awake/OnEnable after their fields are set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        internal AssetSource source;

        public static AssetBundle LoadFromFile(string path)
        {
            string full = Path.GetFullPath(path);
            foreach (AssetBundle b in loaded)
                if (b.source.file == full)
                {
                    Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
            if (!File.Exists(full))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            // A file that is not valid JSON makes JsonDocument.Parse throw here, whereas Unity
            // logs an error and returns null for a file it cannot read as a bundle.
            var bundle = new AssetBundle { source = AssetSource.OpenBundle(full) };
            bundle.name = Path.GetFileName(full);
            loaded.Add(bundle);
            return bundle;
        }

        public Object LoadAsset(string name) => source.Get(name);
        public T LoadAsset<T>(string name) where T : Object => source.Get(name) as T;

        /// <summary>
        /// Private here, unlike Unity's public AssetBundle.Unload, so a single bundle cannot be
        /// unloaded on its own; UnloadAllAssetBundles is the only way in. As in Unity, false leaves
        /// already built assets alive, and true also destroys them.
        /// </summary>
        void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            if (unloadAllLoadedObjects) source.DestroyAll();
            isDestroyed = true;
        }
        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle b in loaded.ToArray()) b.Unload(unloadAllObjects);
        }
    }

    public class AssetBundleManifest : Object
    {
        internal readonly Dictionary<string, string[]> direct = new Dictionary<string, string[]>();

        /// <summary>
        /// Private here, unlike Unity's public GetDirectDependencies, so callers can only use
        /// GetAllDependencies. The copy protects the stored array from callers, and an unknown
        /// bundle name gives an empty array.
        /// </summary>
        string[] GetDirectDependencies(string assetBundleName) => direct.TryGetValue(assetBundleName, out var d) ? (string[])d.Clone() : new string[0];

        // Every bundle the given one needs, directly or through others.
        public string[] GetAllDependencies(string assetBundleName)
        {
            var result = new List<string>();
            var todo = new Stack<string>(GetDirectDependencies(assetBundleName));
            while (todo.Count > 0)
            {
                string d = todo.Pop();
                if (d == assetBundleName || result.Contains(d)) continue;
                result.Add(d);
                foreach (string x in GetDirectDependencies(d)) todo.Push(x);
            }
            return result.ToArray();
        }
    }

    public static class Resources
    {
        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => AssetSource.Resources.Get(path) as T;

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var l = new List<T>();
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return l.ToArray();
            var files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string f in files)
            {
                string ext = Path.GetExtension(f);
                // Only .json and .png files become assets here. Unity's LoadAll also returns the
                // other imported kinds of assets in the folder, such as audio or text.
                if (ext != ".json" && ext != ".png") continue;
                string rel = Path.GetRelativePath(Root, f);
                rel = rel.Substring(0, rel.Length - ext.Length).Replace('\\', '/');
                if (AssetSource.Resources.Get(rel) is T o) l.Add(o);
            }
            return l.ToArray();
        }

        /// <summary>
        /// Unloads nothing and returns an operation that is already finished. Unity instead frees
        /// every asset that nothing references any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Finished();
    }

    // One source of assets: a bundle file (named assets) or the Resources folder (paths).
    internal sealed class AssetSource
    {
        internal string file;
        JsonElement assets;             // bundle: the "assets" object
        string resourcesRoot;           // Resources: the folder
        readonly Dictionary<string, Object> built = new Dictionary<string, Object>();

        static AssetSource resources;
        internal static AssetSource Resources => resources ??= new AssetSource { resourcesRoot = UnityEngine.Resources.Root };

        static readonly JsonDocumentOptions Options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

        internal static AssetSource OpenBundle(string file)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file), Options);
            JsonElement a = doc.RootElement.TryGetProperty("assets", out var x) ? x.Clone() : default;
            return new AssetSource { file = file, assets = a };
        }

        internal Object Get(string name)
        {
            if (name == null) return null;
            if (built.TryGetValue(name, out Object o)) return o;
            if (resourcesRoot != null) return LoadResource(name);
            if (assets.ValueKind != JsonValueKind.Object) return null;
            foreach (JsonProperty p in assets.EnumerateObject())
                if (p.Name == name || string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    if (built.TryGetValue(p.Name, out o)) return o;
                    return Build(p.Value, p.Name, p.Name);
                }
            return null;
        }

        Object LoadResource(string path)
        {
            string basePath = Path.Combine(resourcesRoot, path);
            if (File.Exists(basePath + ".json"))
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(basePath + ".json"), Options);
                return Build(doc.RootElement.Clone(), Path.GetFileName(path), path);
            }
            if (File.Exists(basePath + ".png"))
            {
                byte[] b = File.ReadAllBytes(basePath + ".png");
                int w = b.Length >= 24 ? (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19] : 1;
                int h = b.Length >= 24 ? (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23] : 1;
                var tex = new Texture2D(Math.Max(1, w), Math.Max(1, h)) { name = Path.GetFileName(path) };
                built[path] = tex;
                return tex;
            }
            return null;
        }

        internal void DestroyAll()
        {
            foreach (Object o in built.Values) if (o is GameObject go) go.isDestroyed = true; else o.OnDestroyedByEngine();
            built.Clear();
        }

        internal static void Reset()
        {
            resources = null;
            foreach (AssetBundle b in AssetBundle.loaded.ToArray()) b.isDestroyed = true;
            AssetBundle.loaded.Clear();
        }

        // ---- building ----

        Object Build(JsonElement e, string name, string key)
        {
            string typeName = e.TryGetProperty("type", out var t) ? t.GetString() : null;
            Type type = AssetData.FindType(typeName);
            if (type == null || !typeof(Object).IsAssignableFrom(type))
            {
                Debug.LogError("Asset '" + name + "': unknown type '" + typeName + "'");
                return null;
            }
            Object o;
            if (type == typeof(GameObject)) o = BuildPrefab(e, name);
            else if (type == typeof(AssetBundleManifest)) o = BuildManifest(e);
            else if (type == typeof(Material)) o = BuildMaterial(e);
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = ScriptableObject.Construct(type);
                so.name = name;
                if (key != null) built[key] = so;
                if (e.TryGetProperty("fields", out var f)) Fill(so, f);
                so.Start();
                return so;
            }
            else
            {
                o = (Object)SavedFields.New(type);
                if (e.TryGetProperty("fields", out var f)) Fill(o, f);
            }
            o.name = name;
            if (key != null) built[key] = o;
            return o;
        }

        static AssetBundleManifest BuildManifest(JsonElement e)
        {
            var m = new AssetBundleManifest();
            if (e.TryGetProperty("bundles", out var map))
                foreach (JsonProperty p in map.EnumerateObject())
                {
                    var deps = new List<string>();
                    if (p.Value.ValueKind == JsonValueKind.Array) foreach (JsonElement d in p.Value.EnumerateArray()) deps.Add(d.GetString());
                    m.direct[p.Name] = deps.ToArray();
                }
            return m;
        }

        Material BuildMaterial(JsonElement e)
        {
            var m = new Material((Shader)null);
            if (e.TryGetProperty("properties", out var props))
                foreach (JsonProperty p in props.EnumerateObject())
                    if (p.Value.ValueKind == JsonValueKind.Number) m.SetFloat(p.Name, p.Value.GetSingle());
                    else m.SetColor(p.Name, (Color)Value(p.Value, typeof(Color), 0));
            return m;
        }

        // A prefab's fields are filled once its whole tree exists, so {"child": ..} can name any object in it.
        GameObject prefabRoot;
        GameObject BuildPrefab(JsonElement e, string name)
        {
            var fills = new List<(Component comp, JsonElement fields)>();
            GameObject go = BuildTree(e, name, fills), outer = prefabRoot;
            prefabRoot = go;
            try { foreach (var (comp, fields) in fills) Fill(comp, fields); }
            finally { prefabRoot = outer; }
            return go;
        }

        static GameObject FindInTree(GameObject go, string name)
        {
            if (go.name == name) return go;
            foreach (Transform child in go.transform.children)
            {
                GameObject found = FindInTree(child.gameObject, name);
                if (found != null) return found;
            }
            return null;
        }

        GameObject BuildTree(JsonElement e, string name, List<(Component, JsonElement)> fills)
        {
            var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : name, true);
            if (e.TryGetProperty("active", out var a)) go.selfActive = a.GetBoolean();
            if (e.TryGetProperty("layer", out var l)) go.layer = l.GetInt32();
            if (e.TryGetProperty("tag", out var tg)) go.tag = tg.GetString();
            if (e.TryGetProperty("components", out var comps))
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    Type ct = AssetData.FindType(c.GetProperty("type").GetString());
                    if (ct == null || !typeof(Component).IsAssignableFrom(ct)) { Debug.LogError("Prefab '" + name + "': unknown component type " + c.GetProperty("type")); continue; }
                    Component comp = go.AddComponent(ct);
                    if (comp == null) continue;
                    if (comp is Behaviour bh && c.TryGetProperty("enabled", out var en)) bh.enabledValue = en.GetBoolean();
                    if (c.TryGetProperty("fields", out var f)) fills.Add((comp, f));
                }
            Transform tr = go.transform;
            if (e.TryGetProperty("localPosition", out var lp)) tr.localPosition = (Vector3)Value(lp, typeof(Vector3), 0);
            if (e.TryGetProperty("localEulerAngles", out var le)) tr.localRotation = Quaternion.Euler((Vector3)Value(le, typeof(Vector3), 0));
            if (e.TryGetProperty("localScale", out var ls)) tr.localScale = (Vector3)Value(ls, typeof(Vector3), 0);
            if (e.TryGetProperty("children", out var kids))
                foreach (JsonElement k in kids.EnumerateArray())
                {
                    GameObject child = BuildTree(k, k.TryGetProperty("name", out var kn) ? kn.GetString() : "GameObject", fills);
                    child.transform.parentTransform = tr;
                    tr.children.Add(child.transform);
                }
            return go;
        }

        void Fill(object target, JsonElement fields, int depth = 0)
        {
            if (fields.ValueKind != JsonValueKind.Object) return;
            List<FieldInfo> known = SavedFields.Fields(target.GetType());
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                FieldInfo f = known.Find(x => x.Name == p.Name) ?? known.Find(x => x.Name == "<" + p.Name + ">k__BackingField");
                if (f == null) { Debug.LogWarning("Asset data: " + target.GetType().Name + " has no saved field '" + p.Name + "'"); continue; }
                f.SetValue(target, Value(p.Value, f.FieldType, depth));
            }
        }

        object Value(JsonElement v, Type type, int depth)
        {
            if (v.ValueKind == JsonValueKind.Null || v.ValueKind == JsonValueKind.Undefined)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (type.IsEnum)
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString().Replace('|', ','), true) : Enum.ToObject(type, v.GetInt64());
            if (type == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (type == typeof(float)) return v.GetSingle();
            if (type == typeof(double)) return v.GetDouble();
            if (type.IsPrimitive) return Convert.ChangeType(v.GetInt64(), type, System.Globalization.CultureInfo.InvariantCulture);
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                var items = v.ValueKind == JsonValueKind.Array ? new List<JsonElement>(v.EnumerateArray()) : new List<JsonElement>();
                var arr = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) arr.SetValue(Value(items[i], et, depth + 1), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                if (v.ValueKind == JsonValueKind.Array) foreach (JsonElement x in v.EnumerateArray()) list.Add(Value(x, et, depth + 1));
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (v.ValueKind != JsonValueKind.Object) return null;
                Object o;
                if (v.TryGetProperty("ref", out var r)) o = Resolve(r.GetString(), v.TryGetProperty("bundle", out var b) ? b.GetString() : null);
                else if (v.TryGetProperty("child", out var ch)) o = prefabRoot != null ? FindInTree(prefabRoot, ch.GetString()) : null;
                else if (v.TryGetProperty("type", out _)) o = Build(v, v.TryGetProperty("name", out var n) ? n.GetString() : "", null);
                else o = null;
                if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                return o != null && type.IsInstanceOfType(o) ? o : null;
            }
            if (v.ValueKind != JsonValueKind.Object || depth > 10) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(Color)) return new Color(F(v, "r"), F(v, "g"), F(v, "b"), v.TryGetProperty("a", out _) ? F(v, "a") : 1f);
            object inst = SavedFields.New(type);
            Fill(inst, v, depth + 1);
            return inst;
        }

        static float F(JsonElement v, string key) => v.TryGetProperty(key, out var x) && x.ValueKind == JsonValueKind.Number ? x.GetSingle() : 0f;

        Object Resolve(string name, string bundleFile)
        {
            if (bundleFile == null) return Get(name);
            foreach (AssetBundle b in AssetBundle.loaded)
                if (Path.GetFileName(b.source.file) == bundleFile) return b.source.Get(name);
            // In Unity, a reference into another bundle stays missing unless that bundle is
            // loaded. Here a bundle file that is not loaded is opened directly and cached in
            // others, without being added to the loaded list.
            string path = Path.Combine(file != null ? Path.GetDirectoryName(file) : Application.streamingAssetsPath, bundleFile);
            if (!File.Exists(path)) { Debug.LogError("Asset data: no bundle file '" + bundleFile + "' for reference '" + name + "'"); return null; }
            if (!others.TryGetValue(path, out AssetSource src)) others[path] = src = OpenBundle(path);
            return src.Get(name);
        }
        readonly Dictionary<string, AssetSource> others = new Dictionary<string, AssetSource>();
    }

    internal static class AssetData
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        // A type by its name (full or short) across the loaded assemblies, the global namespace included.
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (types)
            {
                if (types.TryGetValue(name, out Type t)) return t;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    t = a.GetType(name, false) ?? a.GetType("UnityEngine." + name, false);
                    if (t != null) break;
                }
                if (t == null)
                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        Type[] all;
                        try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = Array.FindAll(e.Types, x => x != null); }
                        t = Array.Find(all, x => x.Name == name && typeof(Object).IsAssignableFrom(x));
                        if (t != null) break;
                    }
                if (t != null) types[name] = t;
                return t;
            }
        }
    }
}
