// Stands in for the Unity engine: the player loop (the host's side, not Unity's API), time, input,
// coroutines, scenes, resources, logging and PlayerPrefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's side: scenes by name, frames of 0.02 s, and a reset for tests.</summary>
    public static class Engine
    {
        public const float FrameTime = 0.02f;

        /// <summary>The scenes that Application.LoadLevel can build, by name.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<Component> built;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static string sceneToLoad;
        internal static int frame;

        /// <summary>Forgets every object, scene, wait and static value of the game, as a new start of the player does.</summary>
        public static void Reset()
        {
            foreach (var go in objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear(); destroyQueue.Clear(); invokes.Clear(); coroutines.Clear(); touching.Clear(); Scenes.Clear();
            sceneToLoad = null; built = null; frame = 0;
            Time.time = 0; Time.timeScale = 1;
            Input.acceleration = Vector3.zero; Input.deviceOrientation = DeviceOrientation.Unknown;
            PlayerPrefs.Reload();
            if (initialStatics == null)
            {
                initialStatics = GameTypes().Where(t => !t.ContainsGenericParameters)
                    .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    .Where(f => !f.IsLiteral && !f.IsInitOnly)
                    .ToDictionary(f => f, f => Copy(f.GetValue(null)));
            }
            foreach (var field in initialStatics) field.Key.SetValue(null, Copy(field.Value));
        }

        /// <summary>The game's static values as they stood at the first reset, which a new start of the player has.</summary>
        static Dictionary<FieldInfo, object> initialStatics;

        static object Copy(object value) => value is Array array ? array.Clone() : value;

        /// <summary>The types of the assemblies built against the engine: the game's and the host's.</summary>
        internal static IEnumerable<Type> GameTypes()
        {
            var found = new Dictionary<string, Assembly>();
            void Visit(Assembly assembly)
            {
                if (found.ContainsKey(assembly.FullName) || !assembly.GetReferencedAssemblies().Any(r => r.Name == typeof(Engine).Assembly.GetName().Name))
                    return;
                found[assembly.FullName] = assembly;
                foreach (var reference in assembly.GetReferencedAssemblies())
                    Visit(Assembly.Load(reference));
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) Visit(assembly);
            return found.Values.SelectMany(a => a.GetTypes());
        }

        /// <summary>Runs whole frames for the given seconds of real time.</summary>
        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--) Step();
        }

        /// <summary>
        /// One frame: Start, FixedUpdate and physics, Update (then the host's input, as a tap), coroutines
        /// and Invokes, LateUpdate, gizmos, destroys, scene load.
        /// </summary>
        public static void Step(Action input = null)
        {
            frame++;
            foreach (var c in Live<MonoBehaviour>().Where(c => c.live && !c.started).ToArray())
            {
                c.started = true;
                Send(c, "Start");
            }
            Time.time += Time.deltaTime;
            if (Time.timeScale > 0)
            {
                SendAll("FixedUpdate");
                Physics();
            }
            SendAll("Update");
            input?.Invoke();
            foreach (var r in coroutines.ToArray()) if (r.Due()) r.Advance();
            coroutines.RemoveAll(r => r.done);
            foreach (var i in invokes.Where(i => Time.time + 1e-4f >= i.at).ToArray())
            {
                invokes.Remove(i);
                if (i.owner) Send(i.owner, i.method);
            }
            SendAll("LateUpdate");
            // OnDrawGizmos is sent every frame here to each live behaviour, and the Gizmos calls
            // draw nothing. Unity calls OnDrawGizmos only in the editor's scene and game views,
            // never in a built player.
            SendAll("OnDrawGizmos");
            while (destroyQueue.Count > 0)
            {
                var o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                Kill(o);
            }
            if (sceneToLoad != null) LoadScene();
        }

        internal static void RequestScene(string name)
        {
            if (Scenes.ContainsKey(name)) sceneToLoad = name;
            else Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
        }

        static void LoadScene()
        {
            var build = Scenes[sceneToLoad];
            sceneToLoad = null;
            foreach (var go in objects.Where(o => o.transform.parent is null && !o.kept).ToArray()) Kill(go);
            Build(build);
        }

        /// <summary>Builds a scene or a prefab: Awake and OnEnable run once the whole of it is built.</summary>
        internal static void Build(Action build)
        {
            var outer = built;
            built = new List<Component>();
            build();
            var mine = built;
            built = outer;
            if (outer != null) outer.AddRange(mine);
            else foreach (var c in mine) Refresh(c);
        }

        internal static void Added(Component c)
        {
            if (built != null) built.Add(c);
            else Refresh(c);
        }

        /// <summary>Sends Awake, OnEnable and OnDisable as the component's object and its enabled flag change.</summary>
        internal static void Refresh(Component c)
        {
            if (built != null && built.Contains(c)) return;
            bool active = c.gameObject.activeInHierarchy && !c.destroyed;
            if (active && !c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            bool live = c.awoken && active && (!(c is Behaviour b) || b.enabled);
            if (!active) coroutines.RemoveAll(r => r.owner == c);
            if (live == c.live) return;
            c.live = live;
            Send(c, live ? "OnEnable" : "OnDisable");
        }

        static void Kill(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                var parts = go.transform.GetComponentsInChildren<Component>(true);
                foreach (var c in parts) Kill(c);
                foreach (var t in parts.OfType<Transform>())
                {
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
                go.transform.parent?.children.Remove(go.transform);
                return;
            }
            var component = (Component)o;
            bool wasLive = component.live;
            component.destroyed = true;
            coroutines.RemoveAll(r => r.owner == component);
            if (wasLive) Send(component, "OnDisable");
            if (component.awoken) Send(component, "OnDestroy");
            component.gameObject.components.Remove(component);
        }

        internal static IEnumerable<T> Live<T>() =>
            objects.ToArray().Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>());

        static void SendAll(string message)
        {
            foreach (var c in Live<MonoBehaviour>().Where(c => c.live).ToArray())
                if (c.live) Send(c, message);
        }

        internal static void Send(Component c, string message, params object[] args)
        {
            var type = c.GetType();
            if (!methods.TryGetValue((type, message), out var m))
            {
                for (var t = type; m == null && t != null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
                methods[(type, message)] = m;
            }
            if (m == null) return;
            try
            {
                var result = m.Invoke(c, args);
                if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                var trace = e.InnerException.StackTrace?.Split('\n')[0].Trim();
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " " + trace);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Coroutine(owner, routine);
            coroutines.Add(r);
            r.Advance();
            return r;
        }

        /// <summary>Moves rigidbodies by their velocity and sends trigger enter, stay and exit to both objects.</summary>
        static void Physics()
        {
            var bodies = Live<Rigidbody>().ToArray();
            // Bodies move only by their own velocity, with no gravity, mass, forces or push-back
            // from solid colliders, and only trigger contacts are reported. A Unity Rigidbody
            // falls under gravity by default and collides with non-trigger colliders.
            foreach (var b in bodies.Where(b => !b.isKinematic)) b.transform.position += b.velocity * Time.deltaTime;
            var colliders = Live<Collider>().Where(c => c.enabled).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var b in bodies)
                foreach (var own in b.GetComponentsInChildren<Collider>().Where(c => c.enabled))
                    foreach (var trigger in colliders.Where(t => t.isTrigger && !t.transform.IsChildOf(b.transform) && own.Overlaps(t)))
                        now.Add((own, trigger));
            foreach (var pair in now)
                Touch(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in touching.Where(p => !now.Contains(p) && p.Item1.gameObject.activeInHierarchy && p.Item2.gameObject.activeInHierarchy))
                Touch(pair, "OnTriggerExit");
            touching = now;
        }

        static void Touch((Collider own, Collider trigger) pair, string message)
        {
            pair.own.gameObject.SendMessage(message, pair.trigger);
            pair.trigger.gameObject.SendMessage(message, pair.own);
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        float wakeAt;
        int wakeFrame;
        Coroutine waitFor;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Due() => !done && Engine.frame >= wakeFrame && Time.time + 1e-4f >= wakeAt && (waitFor == null || waitFor.done);

        internal void Advance()
        {
            waitFor = null;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        wakeAt = Time.time + wait.seconds;
                        break;
                    case Coroutine other:
                        waitFor = other;
                        break;
                }
                wakeFrame = Engine.frame + 1;
                return;
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1;

        /// <summary>Scaled game time since the start.</summary>
        public static float time { get; internal set; }

        /// <summary>
        /// Here deltaTime is always 0.02 s times timeScale, in Update and FixedUpdate alike, and
        /// Step runs exactly one FixedUpdate per frame. Unity's deltaTime follows the real frame
        /// time. Inside FixedUpdate, Unity gives Time.fixedDeltaTime, which timeScale does not
        /// scale, and runs as many fixed steps per frame as the elapsed game time calls for.
        /// </summary>
        public static float deltaTime => Engine.FrameTime * timeScale;

        public static float unscaledDeltaTime => Engine.FrameTime;
    }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    /// <summary>The device's sensors; the host sets them.</summary>
    public static class Input
    {
        public static Vector3 acceleration { get; set; }

        public static DeviceOrientation deviceOrientation { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    public static class Application
    {
        /// <summary>At the end of the frame, unloads the scene and builds the one the host provides under that name.</summary>
        public static void LoadLevel(string name) => Engine.RequestScene(name);
    }

    /// <summary>A static method that builds the prefab that Resources.Load finds under this path.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ResourcePathAttribute : Attribute
    {
        public readonly string path;

        public ResourcePathAttribute(string path) => this.path = path;
    }

    public static class Resources
    {
        static Dictionary<string, MethodInfo> prefabs;

        public static Object Load(string path)
        {
            prefabs ??= Engine.GameTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.IsDefined(typeof(ResourcePathAttribute)))
                .ToDictionary(m => m.GetCustomAttribute<ResourcePathAttribute>().path);
            // Each call here builds a new GameObject from the registered method. Unity's
            // Resources.Load returns the stored prefab asset, the same one each time, which the
            // caller then copies with Instantiate.
            return prefabs.TryGetValue(path, out var build) ? new GameObject(path, () => (GameObject)build.Invoke(null, null)) : null;
        }

        /// <summary>
        /// The body is empty and returns nothing here. Unity's version frees assets that nothing
        /// references and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }
    }

    /// <summary>Settings kept in a file, so that they survive a restart.</summary>
    public static class PlayerPrefs
    {
        const string FilePath = "PlayerPrefs.txt";

        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        static PlayerPrefs() => Reload();

        internal static void Reload()
        {
            values.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
            }
        }

        public static bool HasKey(string key) => values.ContainsKey(key);

        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }

        /// <summary>
        /// The file is written only by Save and DeleteAll, so values set since the last Save are
        /// lost when the host resets or exits. Unity also writes PlayerPrefs to disk when the
        /// application quits.
        /// </summary>
        public static void Save() => File.WriteAllLines(FilePath, values.Select(v => v.Key + "\t" + v.Value));

        /// <summary>
        /// Every type shares one text value per key. A key set with SetFloat to 1.5 makes GetInt
        /// throw a FormatException, and GetString returns the digits of an int key. Unity keeps
        /// each type apart and returns the default value when the types differ.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0) =>
            values.TryGetValue(key, out var v) ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;

        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value) => values[key] = value.ToString();

        public static void SetFloat(string key, float value) => values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);

        public static void SetString(string key, string value) => values[key] = value;
    }
}
