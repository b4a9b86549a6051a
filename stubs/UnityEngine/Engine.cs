// Stand-in for the Unity player loop: what the host (player/) calls to register scenes and prefabs and
// to run frames: fixed steps with 2D triggers, Start, Update, invokes, coroutines, then the end of the
// frame (destroys, scene loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class Timer
        {
            internal readonly MonoBehaviour owner;
            internal readonly string method;
            internal readonly float due;
            internal Timer(MonoBehaviour owner, string method, float due) { this.owner = owner; this.method = method; this.due = due; }
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Timer> timers = new List<Timer>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static string nextScene;
        static float fixedTime;
        static bool loading;
        static readonly List<Component> awakeAfterLoad = new List<Component>();

        /// <summary>Where Debug.Log writes; errors are also kept in <see cref="errors"/>.</summary>
        public static Action<string> log = Console.WriteLine;
        public static readonly List<string> errors = new List<string>();
        public static string sceneName { get; private set; } = "";
        public static bool quit { get; internal set; }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Makes a prefab: an asset outside the scene, with no lifecycle; with a path,
        /// Resources.Load finds it there.</summary>
        public static GameObject Prefab(string name, string resourcesPath = null)
        {
            var go = new GameObject(name);
            MakeAsset(go);
            if (resourcesPath != null) prefabs[resourcesPath] = go;
            return go;
        }

        /// <summary>Every live object of the scene and of DontDestroyOnLoad, active or not.</summary>
        public static IEnumerable<GameObject> SceneObjects => Live();

        internal static void MakeAsset(GameObject go)
        {
            go.isAsset = true;
            objects.Remove(go);
            foreach (Transform child in go.transform) MakeAsset(child.gameObject);
        }

        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed).ToList();

        /// <summary>Runs one frame of dt seconds of real time.</summary>
        public static void Frame(float dt)
        {
            Time.frameCount++;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var b in Behaviours()) if (!b.started && Runs(b)) { b.started = true; Call(b, "Start"); }

            fixedTime += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            // At most 50 fixed steps run in one frame. Unity instead limits the catch-up with
            // Time.maximumDeltaTime, so after a long frame the two can run different numbers of
            // FixedUpdate calls.
            for (int steps = 0; fixedTime >= Time.fixedDeltaTime && steps < 50; steps++)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (var b in Behaviours()) if (b.started && Runs(b)) Call(b, "FixedUpdate");
                Physics2DStep();
            }
            Time.deltaTime = frameDelta;

            // Unity also calls LateUpdate after Update, and OnEnable or OnDisable when state
            // changes. This loop sends none of these, so a script that relies on them never gets
            // those calls here.
            foreach (var b in Behaviours()) if (b.started && Runs(b)) Call(b, "Update");

            foreach (var t in timers.Where(t => t.due <= Time.time).OrderBy(t => t.due).ToList())
            {
                if (!timers.Remove(t) || !t.owner) continue;
                MethodInfo m = FindMethod(t.owner.GetType(), t.method, null);
                if (m == null) Debug.LogError("Invoke " + t.method + " has no method on " + t.owner.name);
                else Call(t.owner, m, null);
            }
            foreach (var c in coroutines.ToList()) if (c.Ready(false)) c.Step();
            foreach (var c in coroutines.ToList()) if (c.Ready(true)) c.Step();
            coroutines.RemoveAll(c => c.done || !c.owner);

            foreach (var d in destroys.Where(d => d.due <= Time.time).ToList())
            {
                destroys.Remove(d);
                Kill(d.obj);
            }
            Input.EndFrame();
            if (nextScene != null) LoadNow();
        }

        /// <summary>Runs frames at the given rate for that many seconds of real time.</summary>
        public static void Run(float seconds, int fps = 60)
        {
            for (int i = 0; i < Math.Round(seconds * fps) && !quit; i++) Frame(1f / fps);
        }

        /// <summary>Sends OnApplicationPause(state) to every live behaviour, as the phone does when the app
        /// goes to the background and back.</summary>
        public static void ApplicationPause(bool state)
        {
            foreach (var b in Behaviours()) Call(b, "OnApplicationPause", state);
        }

        /// <summary>Drops everything, as a new start of the program does; scene objects get OnDestroy.</summary>
        public static void Reset()
        {
            foreach (var g in Live().Where(g => !g.transform.Root().gameObject.keep)) Kill(g);
            foreach (var g in objects)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            objects.Clear(); timers.Clear(); coroutines.Clear(); destroys.Clear(); touching.Clear(); errors.Clear();
            nextScene = null; quit = false; sceneName = ""; fixedTime = 0f;
            Time.Reset();
            Input.EndFrame();
        }

        internal static void LoadScene(string name) => nextScene = name;

        static void LoadNow()
        {
            string name = nextScene;
            nextScene = null;
            if (!scenes.TryGetValue(name, out Action build)) { Debug.LogError("Scene " + name + " is not registered"); return; }
            foreach (var g in Live().Where(g => g.transform.parent == null && !g.keep)) Kill(g);
            sceneName = name;
            loading = true;
            try { build(); }
            finally { loading = false; }
            var waiting = awakeAfterLoad.ToList();
            awakeAfterLoad.Clear();
            foreach (var c in waiting) if (c.gameObject.activeInHierarchy) Awake(c);
        }

        static bool Runs(MonoBehaviour b) => b.enabled && !b.destroyed && b.gameObject.activeInHierarchy;

        static List<MonoBehaviour> Behaviours() => Live().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled && b.awoken).ToList();

        internal static void Awake(Component c)
        {
            if (!(c is MonoBehaviour b) || b.awoken || c.gameObject.isAsset) return;
            if (loading) { awakeAfterLoad.Add(c); return; }
            b.awoken = true;
            Call(b, "Awake");
        }

        internal static void AwakeTree(Transform t)
        {
            foreach (var c in t.gameObject.components.ToList()) Awake(c);
            foreach (Transform child in t) if (child.gameObject.active) AwakeTree(child);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj is GameObject g && g.isAsset) return;
            destroys.Add((obj, Time.time + delay));
        }

        static void Kill(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject g)
            {
                foreach (Transform child in g.transform) Kill(child.gameObject);
                foreach (var c in g.components.ToList()) Kill(c);
                g.transform.parent?.children.Remove(g.transform);
                g.transform.parentTransform = null;
                objects.Remove(g);
                g.destroyed = true;
                return;
            }
            var comp = (Component)obj;
            if (comp is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
            comp.gameObject.components.Remove(comp);
            comp.destroyed = true;
        }

        // ---- reflection helpers ----

        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var candidates = t.GetMethods(Any | BindingFlags.DeclaredOnly).Where(m => m.Name == name).ToList();
                var fit = candidates.FirstOrDefault(m => m.GetParameters().Length == 1 && value != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
                    ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0)
                    ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 1 && value == null);
                if (fit != null) return fit;
                if (candidates.Count > 0) { Debug.LogError(name + " on " + type.Name + " takes other parameters than " + value); return null; }
            }
            return null;
        }

        static readonly Dictionary<(Type, string), MethodInfo> lifecycle = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a lifecycle method (Start, Update, OnTriggerEnter2D, ...) if the script has one.</summary>
        static void Call(MonoBehaviour b, string name, params object[] args)
        {
            MethodInfo m = Lifecycle(b.GetType(), name);
            if (m != null) Call(b, m, args.Length == 0 ? null : args);
        }

        static MethodInfo Lifecycle(Type type, string name)
        {
            if (!lifecycle.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(Any | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
                lifecycle[(type, name)] = m;
            }
            return m;
        }

        internal static void Call(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try { m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static bool ReceivesTrigger(GameObject g) => g.components.Any(c => c is MonoBehaviour && Lifecycle(c.GetType(), "OnTriggerEnter2D") != null);

        // ---- Instantiate ----

        internal static Transform Clone(Transform original)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Transform copy = CopyTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            if (copy.gameObject.activeInHierarchy) AwakeTree(copy);
            return copy;
        }

        static Transform CopyTree(Transform original, Dictionary<object, object> map)
        {
            GameObject from = original.gameObject;
            var go = new GameObject(from.name) { tag = from.tag, active = from.active };
            map[from] = go;
            map[original] = go.transform;
            go.transform.localPosition = original.localPosition;
            go.transform.localScale = original.localScale;
            go.transform.localEulerAngles = original.localEulerAngles;
            foreach (var c in from.components.Where(c => !(c is Transform)))
            {
                var made = (Component)Activator.CreateInstance(c.GetType(), true);
                made.gameObject = go;
                go.components.Add(made);
                map[c] = made;
            }
            foreach (Transform child in original) CopyTree(child, map).Attach(go.transform);
            return go.transform;
        }

        /// <summary>Copies what the engine would save with the object: public and [SerializeField] fields,
        /// and the stand-ins' own state; lists and arrays are copied, references into the tree remapped.</summary>
        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Any | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    bool own = t.Assembly == typeof(Engine).Assembly;
                    if (!own && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                // Any other reference, such as an instance of a plain class, is set on the copy as
                // the same shared object. Unity's serializer instead gives the clone its own copy
                // of the field of a [Serializable] class type.
                case Object o: return map.TryGetValue(o, out object copy) ? copy : o;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(Remap(a.GetValue(i), map), i);
                    return array;
                case IList l when value.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in l) list.Add(Remap(item, map));
                    return list;
                default: return value;
            }
        }

        // ---- 2D triggers ----

        /// <summary>Tests each active collider on an object with a Rigidbody2D against every other active
        /// collider, in world space; OnTriggerEnter2D goes to both objects when an overlap begins.</summary>
        static void Physics2DStep()
        {
            // Unlike Unity, no collider is checked for isTrigger and no body type is read: any
            // overlap involving a collider on a Rigidbody2D object counts as a trigger. Only
            // OnTriggerEnter2D is sent, never OnTriggerStay2D, OnTriggerExit2D or collision
            // messages, and rotation is ignored.
            var colliders = Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            var moving = colliders.Select(c => c.GetComponent<Rigidbody2D>() != null).ToList();
            var receives = colliders.Select(c => ReceivesTrigger(c.gameObject)).ToList();
            var shapes = colliders.Select(c => c.Measure()).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                if (!moving[i]) continue;
                for (int j = 0; j < colliders.Count; j++)
                {
                    if ((moving[j] && j <= i) || (!receives[i] && !receives[j]) || colliders[j].gameObject == colliders[i].gameObject) continue;
                    if (Collider2D.Overlap(shapes[i], shapes[j])) now.Add((colliders[i], colliders[j]));
                }
            }
            var began = now.Where(p => !touching.Contains(p)).ToList();
            touching.Clear();
            touching.UnionWith(now);
            foreach (var (a, b) in began)
            {
                foreach (var m in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(m, "OnTriggerEnter2D", b);
                foreach (var m in b.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(m, "OnTriggerEnter2D", a);
            }
        }
    }
}
