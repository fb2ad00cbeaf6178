// Stands in for Unity (UnityEngine): scene loading (SceneManager), Resources prefabs, Instantiate's copy
// and Unity's serialization rules, read from plain JSON files instead of Unity's asset files.
//
// File format (Scenes/<name>.json, Resources/<path>.json). The file is either ONE root object, or
// {"roots": [ object, ... ]} for several roots (a prefab uses its first root). One object is a GameObject:
//   { "name": "GameManager",           // default: the owning field's name, else "GameObject"
//     "active": true, "tag": "Player", // defaults: true, "Untagged"
//     "localPosition": {"x":0,"y":0,"z":0}, "localScale": {...},
//     "components": [ "BoxCollider", { "$type": "TweenAlpha", "duration": 0.3, "enabled": false } ],
//     "children": [ { ... } ],
//     "$type": "GameManager",          // the main component: what the owning field or list entry is
//     "bundleVersion": 1, ... }        // (default: the field's type); its fields by field name
// Types by simple or full name. "enabled" sets Behaviour.enabled. Field values by the field's C# type:
// numbers, bools, strings, enums by name, arrays/List<T>, [Serializable] classes and structs (Vector3,
// Color: {"x":..}) as objects ("$type" for a subclass). Reference fields (GameObject, Transform, a
// component type): an object makes a child of the owner; "/A/B/C" is the object at that path from a
// root of this file (else of the scene); "@path" is the prefab Resources/path.json; null keeps it null.
// After loading, every serialized reference field of a concrete type still null gets a placeholder:
// the ancestor's (or the owner's own) component of that type, else a new child named after the field
// holding it (filled the same way, a few levels deep); GameObject/Transform fields get a new child.
// Lists are never filled (only made empty), strings become "", [Serializable] class fields are made,
// as Unity's serialization does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
#pragma warning disable SYSLIB0050 // the Serializable/NonSerialized flags are what Unity's serializer reads

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Replaces the scene's objects by those of Scenes/&lt;name&gt;.json: builds every object, sets every
        /// field, then runs Awake/OnEnable of the active ones.</summary>
        public static void LoadScene(string sceneName) => Serializer.LoadScene(sceneName);
    }
}

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>The prefab Resources/&lt;path&gt;.json (read once, kept out of the scene), or the component T on its root.</summary>
        public static T Load<T>(string path) where T : Object => (T)Serializer.Pick(Serializer.LoadPrefab(path), typeof(T), null);
        /// <summary>
        /// Returns a fresh AsyncOperation but frees nothing, whereas Unity unloads assets that are
        /// no longer referenced; this call leaves the prefabs already loaded by LoadPrefab in their
        /// cache.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    internal static class Serializer
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly HashSet<Assembly> indexed = new HashSet<Assembly>();
        static bool loadedAll;

        internal static void LoadScene(string name)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Scenes", name + ".json");
            if (!File.Exists(file)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: no " + file); return; }
            // The old roots are destroyed and the new scene is built and awoken before this call
            // returns, whereas Unity's SceneManager.LoadScene completes on the next frame; code
            // right after the call already sees the new scene here.
            foreach (GameObject g in EngineHost.roots.ToArray()) EngineHost.DestroyNow(g);
            List<GameObject> roots = new SceneFile().Load(file, null);
            foreach (GameObject r in roots) { r.transform.SetScene(true); EngineHost.roots.Add(r); }
            foreach (GameObject r in roots) if (r.activeInHierarchy) EngineHost.Activate(r);
        }

        internal static GameObject LoadPrefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject g)) return g;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            prefabs[path] = null;
            if (File.Exists(file)) new SceneFile().Load(file, roots => prefabs[path] = roots[0]);
            return prefabs[path];
        }

        /// <summary>The GameObject, its Transform or its component of the type.</summary>
        internal static Object Pick(GameObject g, Type t, string what)
        {
            if (g == null) { if (what != null) Debug.LogError("scene: nothing at " + what); return null; }
            if (t.IsAssignableFrom(typeof(GameObject))) return g;
            Component c = g.GetComponent(t);
            if (c == null && what != null) Debug.LogError("scene: no " + t.Name + " on " + what);
            return c;
        }

        // ---- Unity's serialization rules ----

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        /// <summary>A [Serializable] class or struct of the game or a library (not .NET's own types).</summary>
        internal static bool IsPlain(Type t) => (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !t.IsArray
            && !t.IsAbstract && !t.IsInterface && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
            && !(t.Namespace ?? "").StartsWith("System");
        static bool IsSer(Type t, bool element = false)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return !element && t.GetArrayRank() == 1 && IsSer(t.GetElementType(), true);
            if (IsList(t)) return !element && IsSer(t.GetGenericArguments()[0], true);
            return IsPlain(t);
        }
        /// <summary>Public or [SerializeField], not static/readonly/const/[NonSerialized], of a serializable type.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fs)) return fs;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsLiteral && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSer(f.FieldType))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }
        internal static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo f = t.GetField(name, all) ?? t.GetField("<" + name + ">k__BackingField", all);
                if (f != null) return f;
            }
            return null;
        }

        // ---- Instantiate ----

        /// <summary>Deep copy of a GameObject (the game copies no other kind): new components (field initializers run),
        /// serialized fields copied, references into the copied tree pointed at the copies. The copy joins the scene as
        /// a root with its lifecycle.</summary>
        internal static GameObject Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = (GameObject)original;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(src, map);
            copy.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    foreach (FieldInfo f in SerializedFields(c.GetType())) f.SetValue(pair.Value, Clone(f.GetValue(c), map, 0));
            copy.transform.localPosition = src.transform.position;
            copy.transform.SetScene(true);
            EngineHost.roots.Add(copy);
            if (copy.activeInHierarchy) EngineHost.Activate(copy);
            return copy;
        }
        static GameObject CopyTree(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name, false) { tag = s.tag, m_Active = s.m_Active };
            map[s] = g;
            map[s.transform] = g.transform;
            g.transform.localPosition = s.transform.localPosition;
            g.transform.localRotation = s.transform.localRotation;
            g.transform.localScale = s.transform.localScale;
            foreach (Component c in s.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = g;
                g.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform t in s.transform.children) CopyTree(t.go, map).transform.Attach(g.transform);
            return g;
        }
        static object Clone(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object c) ? c : o;
            Type t = v.GetType();
            if (t.IsArray)
            {
                var a = (Array)v;
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Clone(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (IsList(t))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) n.Add(Clone(e, map, depth + 1));
                return n;
            }
            if (IsPlain(t) && !t.IsValueType && depth < 10)
            {
                object n = Activator.CreateInstance(t, true);
                foreach (FieldInfo f in SerializedFields(t)) f.SetValue(n, Clone(f.GetValue(v), map, depth + 1));
                return n;
            }
            return v;
        }

        // ---- types by name ----

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type t)) return t;
            Index();
            if (!types.ContainsKey(name) && !loadedAll)
            {
                loadedAll = true;
                try { Assembly.Load("Game"); } catch (Exception) { }
                foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                    try { Assembly.Load(AssemblyName.GetAssemblyName(dll)); } catch (Exception) { }
                Index();
            }
            if (!types.TryGetValue(name, out t)) Debug.LogError("scene: unknown type " + name);
            return t;
        }
        static void Index()
        {
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                string an = asm.GetName().Name;
                if (!indexed.Add(asm) || an.StartsWith("System") || an.StartsWith("Microsoft") || an.StartsWith("xunit") || an == "mscorlib" || an == "netstandard") continue;
                Type[] all;
                try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                foreach (Type t in all)
                {
                    if (t.IsGenericTypeDefinition) continue;
                    types[t.FullName] = t;
                    types.TryAdd(t.FullName.Replace('+', '.'), t);
                    // A simple name keeps the first Unity object type that has it.
                    if (!types.TryGetValue(t.Name, out Type old) || !typeof(Object).IsAssignableFrom(old) && typeof(Object).IsAssignableFrom(t))
                        types[t.Name] = t;
                }
            }
        }
    }

    /// <summary>One scene or prefab file being loaded.</summary>
    internal sealed class SceneFile
    {
        const int PlaceholderDepth = 4;
        static readonly HashSet<string> objectKeys = new HashSet<string> { "name", "active", "tag", "components", "children", "$type", "localPosition", "localScale" };
        readonly List<GameObject> roots = new List<GameObject>();
        readonly List<(object target, JsonElement json, GameObject owner)> jobs = new List<(object, JsonElement, GameObject)>();
        readonly List<Action> refs = new List<Action>();
        readonly HashSet<(object, FieldInfo)> explicitNull = new HashSet<(object, FieldInfo)>();
        readonly HashSet<Component> auto = new HashSet<Component>();

        internal List<GameObject> Load(string file, Action<List<GameObject>> built)
        {
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), options))
            {
                JsonElement top = doc.RootElement;
                if (top.TryGetProperty("roots", out JsonElement rs)) foreach (JsonElement r in rs.EnumerateArray()) roots.Add(Build(r, null, null, null));
                else roots.Add(Build(top, null, null, null));
                built?.Invoke(roots);
                for (int i = 0; i < jobs.Count; i++) SetFields(jobs[i].target, jobs[i].json, jobs[i].owner);
                foreach (Action r in refs) r();
            }
            Placeholders();
            return roots;
        }

        GameObject Build(JsonElement e, Transform parent, string defaultName, Type mainType)
        {
            var g = new GameObject(Str(e, "name") ?? defaultName ?? "GameObject", false);
            if (e.TryGetProperty("active", out JsonElement a)) g.m_Active = a.GetBoolean();
            if (Str(e, "tag") != null) g.tag = Str(e, "tag");
            if (parent != null) g.transform.Attach(parent);
            if (e.TryGetProperty("localPosition", out JsonElement lp)) g.transform.localPosition = (Vector3)Read(lp, typeof(Vector3), g, null, null, null);
            if (e.TryGetProperty("localScale", out JsonElement ls)) g.transform.localScale = (Vector3)Read(ls, typeof(Vector3), g, null, Vector3.one, null);
            Type main = Str(e, "$type") != null ? Serializer.FindType(Str(e, "$type")) : mainType;
            if (main != null && main != typeof(Transform))
            {
                if (main.IsAbstract) Debug.LogError("scene: " + g.name + " needs a \"$type\" for " + main.Name);
                else jobs.Add((Add(g, main), e, g));
            }
            if (e.TryGetProperty("components", out JsonElement cs))
                foreach (JsonElement c in cs.EnumerateArray())
                {
                    Type t = Serializer.FindType(c.ValueKind == JsonValueKind.String ? c.GetString() : Str(c, "$type"));
                    if (t == null) continue;
                    Component comp = Add(g, t);
                    if (c.ValueKind == JsonValueKind.Object) jobs.Add((comp, c, g));
                }
            if (e.TryGetProperty("children", out JsonElement ch))
                foreach (JsonElement c in ch.EnumerateArray()) Build(c, g.transform, null, null);
            return g;
        }
        /// <summary>Adds the component, or takes the one that a RequireComponent already added.</summary>
        Component Add(GameObject g, Type t)
        {
            Component c = g.components.FirstOrDefault(x => x.GetType() == t && auto.Remove(x));
            return c ?? g.AddRaw(t, auto);
        }
        static string Str(JsonElement e, string key) => e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        void SetFields(object target, JsonElement e, GameObject owner)
        {
            foreach (JsonProperty p in e.EnumerateObject())
            {
                if (p.Name == "$type" || target is Component && objectKeys.Contains(p.Name)) continue;
                if (p.Name == "enabled" && target is Behaviour b) { b.m_Enabled = p.Value.GetBoolean(); continue; }
                if (p.Name == "name" && target is Object o) { o.name = p.Value.GetString(); continue; }
                FieldInfo f = Serializer.FindField(target.GetType(), p.Name);
                if (f == null) { Debug.LogError("scene: no field " + p.Name + " on " + target.GetType().Name); continue; }
                if (p.Value.ValueKind == JsonValueKind.Null) { explicitNull.Add((target, f)); if (!f.FieldType.IsValueType) f.SetValue(target, null); continue; }
                try { f.SetValue(target, Read(p.Value, f.FieldType, owner, p.Name, f.GetValue(target), v => f.SetValue(target, v))); }
                catch (Exception ex) { Debug.LogError("scene: " + target.GetType().Name + "." + p.Name + ": " + ex.Message); }
            }
        }

        object Read(JsonElement v, Type t, GameObject owner, string field, object current, Action<object> late)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(Object).IsAssignableFrom(t)) return ReadRef(v, t, owner, field, late);
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive)
                return Convert.ChangeType(v.ValueKind == JsonValueKind.String ? v.GetString() : t == typeof(float) || t == typeof(double) ? v.GetDouble() : (object)v.GetDecimal(), t, CultureInfo.InvariantCulture);
            if (t.IsArray || Serializer.IsList(t))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                List<JsonElement> items = v.EnumerateArray().ToList();
                IList list = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    int k = i;
                    object x = Read(items[i], et, owner, field, null, y => list[k] = y);
                    if (t.IsArray) list[i] = x; else list.Add(x);
                }
                return list;
            }
            if (v.ValueKind != JsonValueKind.Object) { Debug.LogError("scene: " + field + " needs an object for " + t.Name); return current; }
            Type rt = Str(v, "$type") != null ? Serializer.FindType(Str(v, "$type")) ?? t : t;
            object o = current != null && current.GetType() == rt ? current : Activator.CreateInstance(rt, true);
            SetFields(o, v, owner);
            return o;
        }
        object ReadRef(JsonElement v, Type t, GameObject owner, string field, Action<object> late)
        {
            if (v.ValueKind == JsonValueKind.String)
            {
                string s = v.GetString();
                if (s.StartsWith("@")) return Serializer.Pick(Serializer.LoadPrefab(s.Substring(1)), t, s);
                if (s.StartsWith("/")) { refs.Add(() => late(Serializer.Pick(FindPath(s), t, s))); return null; }
                Debug.LogError("scene: " + field + ": a reference is \"/path\" or \"@prefab\", not " + s);
                return null;
            }
            if (t == typeof(GameObject) || t == typeof(Transform) || typeof(Component).IsAssignableFrom(t))
                return Serializer.Pick(Build(v, owner.transform, field, typeof(Component).IsAssignableFrom(t) ? t : null), t, field);
            // An asset (Sprite, Texture...): a fresh object with its name and fields.
            Type rt = Str(v, "$type") != null ? Serializer.FindType(Str(v, "$type")) ?? t : t;
            var asset = (Object)Activator.CreateInstance(rt, true);
            SetFields(asset, v, owner);
            return asset;
        }
        GameObject FindPath(string path)
        {
            string[] parts = path.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject r in roots.Concat(EngineHost.roots))
                if (r.name == parts[0]) return parts.Length == 1 ? r : r.transform.Find(parts[1])?.gameObject;
            return null;
        }

        // ---- placeholders ----

        void Placeholders()
        {
            var queue = new Queue<(Component, int)>();
            foreach (GameObject r in roots)
                foreach (Component c in r.GetComponentsInChildren<Component>(true)) queue.Enqueue((c, 0));
            while (queue.Count > 0)
            {
                (Component c, int depth) = queue.Dequeue();
                Fill(c, c.go, depth, 0, queue);
            }
        }
        void Fill(object target, GameObject owner, int depth, int nesting, Queue<(Component, int)> queue)
        {
            foreach (FieldInfo f in Serializer.SerializedFields(target.GetType()))
            {
                if (explicitNull.Contains((target, f))) continue;
                Type t = f.FieldType;
                object v = f.GetValue(target);
                if (v != null)
                {
                    if (Serializer.IsPlain(v.GetType()) && !t.IsValueType && nesting < 7) Fill(v, owner, depth, nesting + 1, queue);
                    continue;
                }
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (Serializer.IsList(t)) f.SetValue(target, Activator.CreateInstance(t));
                else if (Serializer.IsPlain(t))
                {
                    if (nesting >= 7) continue;
                    object o = Activator.CreateInstance(t, true);
                    f.SetValue(target, o);
                    Fill(o, owner, depth, nesting + 1, queue);
                }
                else if (f.IsDefined(typeof(HideInInspector), false) || depth >= PlaceholderDepth) continue;
                else if (t == typeof(GameObject) || t == typeof(Transform))
                {
                    // Unity would keep an unassigned GameObject or Transform field null; here it
                    // gets a new empty child of the owner, named after the field.
                    GameObject g = NewChild(owner, f.Name);
                    f.SetValue(target, t == typeof(GameObject) ? g : (object)g.transform);
                }
                else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                {
                    // Unity leaves an unassigned component reference null; here it is bound to a
                    // component of that type on the owner or its nearest ancestor that has one,
                    // else to a new child carrying a fresh one. Code that tests such a field for
                    // null therefore takes the other branch than it would in Unity.
                    Component found = null;
                    for (Transform a = owner.transform; a != null && found == null; a = a.parent) found = a.go.GetComponent(t);
                    if (found == null)
                    {
                        GameObject g = NewChild(owner, f.Name);
                        found = g.AddRaw(t, null);
                        if (trace) Console.WriteLine("scene: placeholder " + t.Name + " " + PathOf(g));
                        foreach (Component c in g.components) if (!(c is Transform)) queue.Enqueue((c, depth + 1));
                    }
                    f.SetValue(target, found);
                }
            }
        }
        static readonly bool trace = Environment.GetEnvironmentVariable("GAME_SCENE_TRACE") == "1";
        static string PathOf(GameObject g) => g.transform.parent == null ? "/" + g.name : PathOf(g.transform.parent.go) + "/" + g.name;
        static GameObject NewChild(GameObject owner, string name)
        {
            var g = new GameObject(name, false);
            g.transform.Attach(owner.transform);
            return g;
        }
    }
}
