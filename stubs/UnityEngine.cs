// Stand-in for the Unity engine (UnityEngine): the objects, components, player loop, resources,
// settings and random numbers that the game's scripts use. It renders nothing. No prefab or scene
// data exists here, so Find, GetChild and GetComponent supply what a prefab would have held.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the scene as in-memory lists that the host advances with Engine.Step, and makes
    /// whatever code asks for in place of prefab and scene data: a missing component, child or
    /// asset is created on request, where Unity returns null or throws. Step calls only Start,
    /// FixedUpdate and Update, and nothing here calls Awake, OnEnable, OnDisable or OnDestroy
    /// unless the host broadcasts it.
    /// </summary>
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        [JsonIgnore]
        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null); }

        /// <summary>Destroy is deferred to the end of the step, as in Unity.</summary>
        public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static T FindObjectOfType<T>() where T : Object
        {
            // Unity's FindObjectOfType skips inactive objects, but this one also searches them,
            // because GetComponentsInChildren here includes them.
            return Engine.roots.ToList().SelectMany(r => r.gameObject.GetComponentsInChildren<T>()).FirstOrDefault();
        }

        public override string ToString() { return name; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        /// <summary>Supplied by the prefab stand-in rather than made by the game's code.</summary>
        internal bool supplied;
        private bool active = true;

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            var t = new RectTransform();
            t.gameObject = this;
            components.Add(t);
            if (!asset) Engine.roots.Add(t);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        /// <summary>
        /// Only the flag changes. Unity would also call OnEnable or OnDisable and stop the object's
        /// coroutines when it is deactivated.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        /// <summary>The prefab stand-in: a component the object lacks is added, as the prefab would have held it.</summary>
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type)) return null;
            // Unity returns null for a missing component. Here a concrete Component type is
            // created and attached instead.
            return AddComponent(type);
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            // Unity calls Awake and OnEnable at this point, but here only the constructor and Link
            // run.
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Engine.Link(c);
            return c;
        }
        public T[] GetComponentsInChildren<T>()
        {
            // Inactive objects are included, unlike Unity's GetComponentsInChildren<T>(), which
            // leaves them out unless includeInactive is true.
            var list = components.OfType<T>().ToList();
            foreach (Transform child in transform) list.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        [JsonIgnore]
        public GameObject gameObject { get; internal set; }
        [JsonIgnore]
        public Transform transform { get { return gameObject.transform; } }
        [JsonIgnore]
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float wakeAt;
        internal MonoBehaviour owner;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            Engine.coroutines.Add(co);
            Engine.Advance(co);
            return co;
        }
        public static void print(object message) { Debug.Log(message); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type); }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get { return parentTransform; } }
        /// <summary>A supplied container is a prefab's row pool, which holds its template row.</summary>
        public int childCount
        {
            get
            {
                // Unity reports 0 for a childless object, but an empty supplied object here
                // reports one child, its template row.
                if (children.Count == 0 && gameObject.supplied) AddEmptyChild("GameObject");
                return children.Count;
            }
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform) return; // the same parent keeps the child's place, as in Unity
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Engine.roots.Remove(this);
            parentTransform = p;
            if (p != null) { p.children.Add(this); gameObject.isAsset = p.gameObject.isAsset; }
            else if (!gameObject.isAsset) Engine.roots.Add(this);
        }

        /// <summary>The prefab stand-in: a child that is not there is added, empty, under that name.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                var found = t.children.FirstOrDefault(c => c.name == part);
                // Unity's Find returns null for a path that is not there. Here each missing part
                // is created, so Find never gives null.
                if (found == null) found = t.AddEmptyChild(part);
                t = found;
            }
            return t;
        }

        /// <summary>Past the end, empty children are added up to i: a prefab's pool of rows.</summary>
        public Transform GetChild(int index)
        {
            while (children.Count <= index) AddEmptyChild("GameObject");
            // Unity throws for an index past the end.
            return children[index];
        }

        internal Transform AddEmptyChild(string childName)
        {
            var go = new GameObject(childName, true);
            go.supplied = true;
            go.transform.parentTransform = this;
            go.isAsset = gameObject.isAsset;
            children.Add(go.transform);
            return go.transform;
        }

        public void Translate(Vector3 v) { position = position + v; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin;
        public Vector2 offsetMax;
    }

    /// <summary>The player loop and the scene that the host drives.</summary>
    public static class Engine
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly HashSet<Type> linking = new HashSet<Type>();

        public static IEnumerable<GameObject> Roots { get { return roots.Select(t => t.gameObject).ToList(); } }

        /// <summary>One player-loop step: Start once, then FixedUpdate, then Update, coroutines, deferred destroys.</summary>
        public static void Step()
        {
            var behaviours = ActiveBehaviours();
            foreach (var b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in behaviours) if (!b.destroyed && b.gameObject.activeInHierarchy) Call(b, "FixedUpdate");
            foreach (var b in behaviours) if (!b.destroyed && b.gameObject.activeInHierarchy) Call(b, "Update");
            Time.time += Time.deltaTime;
            BestHTTP.HTTPManager.OnUpdate();
            foreach (var co in coroutines.ToList())
            {
                // Coroutines keep running after their object is deactivated, whereas Unity stops
                // them then.
                if (co.wakeAt <= Time.time && coroutines.Contains(co)) Advance(co);
            }
            foreach (var o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
        }

        /// <summary>Sends a message to every active behaviour, as the engine does on quit or pause.</summary>
        public static void Broadcast(string method, params object[] args)
        {
            foreach (var b in ActiveBehaviours()) Call(b, method, args);
        }

        static List<MonoBehaviour> ActiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var root in roots.ToList()) Collect(root, list);
            return list;
        }

        static void Collect(Transform t, List<MonoBehaviour> list)
        {
            if (!t.gameObject.activeSelf || t.gameObject.destroyed) return;
            list.AddRange(t.gameObject.components.OfType<MonoBehaviour>().Where(b => b.enabled));
            foreach (var c in t.children.ToList()) Collect(c, list);
        }

        static void Call(MonoBehaviour b, string method, params object[] args)
        {
            var m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                args.Select(a => a.GetType()).ToArray(), null);
            if (m == null) return;
            try { m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); coroutines.Remove(co); return; }
                if (!more) { co.stack.Pop(); continue; }
                if (top.Current is IEnumerator inner) { co.stack.Push(inner); continue; }
                co.wakeAt = top.Current is WaitForSeconds w ? Time.time + w.seconds : Time.time;
                return;
            }
            coroutines.Remove(co);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components) c.destroyed = true;
                go.transform.SetParent(null);
                roots.Remove(go.transform);
                coroutines.RemoveAll(co => co.owner != null && co.owner.gameObject == go);
            }
            else if (o is Component c)
            {
                c.gameObject.components.Remove(c);
                coroutines.RemoveAll(co => co.owner == c);
            }
            o.destroyed = true;
        }

        /// <summary>
        /// The prefab's inspector links: each null public field of a GameObject or Component type is the
        /// child named after the field, and each null list or array starts empty, as Unity's serializer leaves it.
        /// </summary>
        internal static void Link(Component c)
        {
            if (!(c is MonoBehaviour) || !linking.Add(c.GetType())) return;
            try
            {
                foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (f.GetValue(c) != null) continue;
                    var t = f.FieldType;
                    // Unity leaves an unassigned reference null. Here it is filled with the child
                    // named after the field, which is created if absent.
                    if (t == typeof(GameObject)) f.SetValue(c, c.transform.Find(f.Name).gameObject);
                    else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) f.SetValue(c, c.transform.Find(f.Name).GetComponent(t));
                    else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
                }
            }
            finally { linking.Remove(c.GetType()); }
        }

        /// <summary>Instantiate: copies the hierarchy with its components (serialized fields) and remaps inner references.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is Component comp)
            {
                var go = (GameObject)Clone(comp.gameObject, parent);
                return go.components[comp.gameObject.components.IndexOf(comp)];
            }
            if (original is GameObject src)
            {
                var map = new Dictionary<Object, Object>();
                var copy = CloneTree(src, map);
                copy.name = src.name + "(Clone)";
                roots.Add(copy.transform);
                foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                    CopyFields(pair.Key, pair.Value, map);
                if (parent != null) copy.transform.SetParent(parent);
                return copy;
            }
            var clone = (Object)Activator.CreateInstance(original.GetType());
            CopyFields(original, clone, new Dictionary<Object, Object>());
            clone.name = original.name + "(Clone)";
            return clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true);
            go.supplied = src.supplied;
            go.SetActive(src.activeSelf);
            map[src] = go;
            var st = (RectTransform)src.transform;
            var dt = (RectTransform)go.transform;
            dt.position = st.position; dt.localScale = st.localScale;
            dt.offsetMin = st.offsetMin; dt.offsetMax = st.offsetMax;
            map[st] = dt;
            foreach (var c in src.components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType());
                nc.gameObject = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.parentTransform = dt;
                dt.children.Add(cc.transform);
            }
            return go;
        }

        /// <summary>Copies what Unity serializes: public fields and those marked SerializeField.</summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(ScriptableObject) && type != typeof(object); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Arrays and plain objects end up shared by the original and the copy, whereas Unity
            // copies serialized arrays and serializable class fields by value.
            return value;
        }
    }

    public class SerializeField : Attribute { }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 each step, whereas Unity measures each frame. Time.time moves only through
        /// Step.
        /// </summary>
        public static float deltaTime = 0.02f;
        public static float time;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();
        public static void InitState(int seed) { random = new System.Random(seed); }
        /// <summary>b is excluded; a when b is not above a.</summary>
        public static int Range(int a, int b) { return b <= a ? a : random.Next(a, b); }
        /// <summary>Both ends included.</summary>
        public static float Range(float a, float b) { return a + (float)random.NextDouble() * (b - a); }
    }

    public enum RuntimePlatform { LinuxPlayer, IPhonePlayer }

    public static class Application
    {
        /// <summary>The save folder: the setting GAME_DATA, or a folder under the user's local data.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("GAME_DATA");
                // Unity picks this folder per product and reads no GAME_DATA setting. This one is
                // created, if needed, on every read.
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "sect-game");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// Always LinuxPlayer, whatever machine runs it.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
    }

    /// <summary>Kept in a JSON file in the save folder, written on every change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        private static Dictionary<string, object> Values
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (values == null || loadedFrom != file)
                {
                    loadedFrom = file;
                    values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : new Dictionary<string, object>();
                }
                return values;
            }
        }
        /// <summary>
        /// Every Set writes the file at once, whereas Unity writes on Save or at quit.
        /// </summary>
        private static void Set(string key, object value) { Values[key] = value; Save(); }
        public static void Save() { File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonConvert.SerializeObject(Values)); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) ? Convert.ToInt32(v) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) ? Convert.ToString(v) : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
    }

    /// <summary>
    /// Assets are JSON files under Resources/ beside the program: enums by name, the asset's name is its file
    /// name, a field that references another asset holds that asset's Resources path, "$type" names the class
    /// where the asked type is abstract. A GameObject is an empty object named after the path's last part.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        public static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            if (cache.TryGetValue(path, out var hit) && type.IsInstanceOfType(hit)) return hit;
            Object asset = null;
            var last = path.Substring(path.LastIndexOf('/') + 1);
            // Any path asked for as a GameObject gives a new empty object, whether or not such a
            // prefab exists, where Unity returns null for a missing path.
            if (type == typeof(GameObject)) asset = new GameObject(last, true);
            else
            {
                var file = Path.Combine(Root, path + ".json");
                if (File.Exists(file)) asset = Read(file, type, last);
                else if (!typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) { asset = (Object)Activator.CreateInstance(type); asset.name = last; }
            }
            // With no file, a concrete type that is not a ScriptableObject still gets a default
            // instance, where Unity returns null. It is cached like a loaded asset, so later loads
            // of that path return it.
            if (asset != null) cache[path] = asset;
            return asset;
        }

        /// <summary>The Resources path a loaded asset came from (null for any other object).</summary>
        internal static string PathOf(Object asset) { return cache.FirstOrDefault(e => ReferenceEquals(e.Value, asset)).Key; }

        private static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter(), new AssetReference() },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        });

        private static Object Read(string file, Type type, string assetName)
        {
            var json = JObject.Parse(File.ReadAllText(file));
            var typeName = (string)json["$type"];
            if (typeName != null)
            {
                json.Remove("$type");
                type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null) ?? type;
            }
            var asset = (Object)Activator.CreateInstance(type);
            asset.name = assetName;
            serializer.Populate(json.CreateReader(), asset);
            return asset;
        }

        /// <summary>An asset field is written and read as the referenced asset's Resources path.</summary>
        internal class AssetReference : JsonConverter
        {
            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer s)
            {
                return reader.TokenType == JsonToken.String ? Load((string)reader.Value, objectType) : null;
            }
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer s) { writer.WriteValue(PathOf((Object)value)); }
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public Vector3 normalized { get { var m = magnitude; return m > 0 ? this * (1 / m) : zero; } }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color green { get { return new Color(0, 1, 0); } }
        public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }
        public static Color cyan { get { return new Color(0, 1, 1); } }
        public static Color magenta { get { return new Color(1, 0, 1); } }
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color c)
        {
            return ((int)Math.Round(c.r * 255)).ToString("X2") + ((int)Math.Round(c.g * 255)).ToString("X2") + ((int)Math.Round(c.b * 255)).ToString("X2");
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280, whereas Unity reports the real screen width.
        /// </summary>
        public static int width = 1280;
    }

    public class Texture : Object { }
    public class AnimationClip : Object { }
    public class RuntimeAnimatorController : Object { }
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { }
        /// <summary>
        /// A clip that is set here is ignored.
        /// </summary>
        public AnimationClip this[string name] { set { } }
    }
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        /// <summary>
        /// Does nothing, so no animator state changes.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { }
    }
    public class Collider : Component { }
    public class Camera : Behaviour
    {
        private static Camera mainCamera;
        /// <summary>
        /// Unity finds the camera tagged MainCamera and gives null if there is none. Here one is
        /// created on first use and kept.
        /// </summary>
        public static Camera main { get { return mainCamera ?? (mainCamera = new GameObject("Main Camera").AddComponent<Camera>()); } }
    }
    public struct RaycastHit
    {
        public Collider collider { get { return null; } }
    }
    public static class Physics
    {
        /// <summary>No colliders exist here.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) { return new RaycastHit[0]; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
    }
    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
    public class ExecuteInEditMode : Attribute { }
}
