// Stand-in for the Unity engine's player loop (not the engine's code): scenes, frames, messages, Time, Input,
// Screen, Application, Resources and Debug. `Engine` is the stand-in's own entry point: the start program
// registers its scene builders and prefabs with it, and RunFrame runs one frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        // Every frame advances the game clock by this step (times Time.timeScale).
        public const float frameStep = 0.02f;
        public static int frameCount;
        public static readonly List<Exception> exceptions = new List<Exception>();

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> assets = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();
        /// <summary>
        /// Only these six messages are delivered. Unlike Unity, FixedUpdate, LateUpdate, OnEnable,
        /// OnDisable and OnDestroy are never called here.
        /// </summary>
        static readonly string[] messageNames = { "Awake", "Start", "Update", "OnMouseOver", "OnMouseExit", "OnMouseDown" };
        internal static string pendingScene;
        internal static string activeScene = "";
        internal static bool building;
        static GameObject hover;

        // A builder makes the scene's objects and prefabs; scene loading then gives every still-null
        // serialized engine-type field a blank placeholder, as a scene file would hold one.
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        // Takes a builder's object out of the scene: it becomes an asset that only Instantiate copies.
        public static GameObject Prefab(GameObject go)
        {
            go.transform.SetParent(null, false);
            roots.Remove(go);
            go.isAsset = true;
            assets.Add(go);
            return go;
        }

        public static void Reset()
        {
            UnloadScene();
            pendingDestroy.Clear();
            exceptions.Clear();
            pendingScene = null;
            activeScene = "";
            frameCount = 0;
            Time.timeScale = 1;
            Time.time = Time.unscaledTime = 0;
            Input.Reset();
            Screen.SetResolution(1920, 1080, true);
            Application.quitRequested = false;
        }

        public static void RunFrame()
        {
            frameCount++;
            Time.time += Time.deltaTime;
            Time.unscaledTime += Time.unscaledDeltaTime;
            behaviours.RemoveAll(m => m.destroyed);
            MonoBehaviour[] list = behaviours.ToArray();
            foreach (MonoBehaviour m in list)
            {
                if (!m.started && Live(m))
                {
                    m.started = true;
                    Send(m, 1);
                }
            }
            MouseEvents();
            foreach (MonoBehaviour m in list)
            {
                if (m.started && Live(m)) Send(m, 2);
            }
            while (pendingDestroy.Count > 0)
            {
                Object[] destroy = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in destroy) o.DestroyNow();
            }
            Input.EndFrame();
            if (pendingScene != null) SwitchScene();
        }

        static bool Live(MonoBehaviour m)
        {
            return !m.destroyed && m.awoken && m.enabled && m.gameObject.activeInHierarchy && !m.gameObject.transform.root.gameObject.isAsset;
        }

        static void MouseEvents()
        {
            GameObject hit = null;
            Camera cam = Camera.main;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit h)) hit = h.collider.gameObject;
            if (hover != null && hover != hit) SendAll(hover, 4);
            hover = hit;
            if (hit == null) return;
            SendAll(hit, 3);
            if (Input.GetMouseButtonDown(0)) SendAll(hit, 5);
        }

        static void SendAll(GameObject go, int message)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour m && Live(m)) Send(m, message);
            }
        }

        static MethodInfo[] Messages(Type t)
        {
            if (!messages.TryGetValue(t, out MethodInfo[] found))
            {
                found = new MethodInfo[messageNames.Length];
                for (int i = 0; i < found.Length; i++)
                {
                    // Methods are matched only by name, with no parameters and any return type. An
                    // IEnumerator Start is therefore invoked but its body never runs, unlike
                    // Unity, which runs it as a coroutine.
                    found[i] = t.GetMethod(messageNames[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                }
                messages[t] = found;
            }
            return found;
        }

        static void Send(MonoBehaviour m, int message)
        {
            MethodInfo method = Messages(m.GetType())[message];
            if (method == null) return;
            try
            {
                method.Invoke(m, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException, m);
            }
        }

        internal static void AddRoot(GameObject go)
        {
            if (!roots.Contains(go)) roots.Add(go);
        }

        // Called for a new or cloned object: its behaviours join the loop and wake if active.
        internal static void Register(GameObject go)
        {
            if (go.transform.parent == null && !go.isAsset) AddRoot(go);
            foreach (Component c in go.GetComponentsInChildren<Component>(true)) Register(c, false);
            AwakeAll(go);
        }

        internal static void Register(Component c, bool wake = true)
        {
            if (c is Collider col) colliders.Add(col);
            if (!(c is MonoBehaviour m) || m.registered) return;
            m.registered = true;
            foreach (MethodInfo method in Messages(m.GetType()))
            {
                if (method != null)
                {
                    behaviours.Add(m);
                    break;
                }
            }
            if (wake) Wake(m);
        }

        internal static void AwakeAll(GameObject go)
        {
            foreach (MonoBehaviour m in go.GetComponentsInChildren<MonoBehaviour>()) Wake(m);
        }

        static void Wake(MonoBehaviour m)
        {
            if (building || m.awoken || !m.registered || !m.gameObject.activeInHierarchy || m.gameObject.transform.root.gameObject.isAsset) return;
            m.awoken = true;
            Send(m, 0);
        }

        // Every object of the scene and its prefabs goes, with the focus and the hover
        static void UnloadScene()
        {
            foreach (GameObject g in roots.ToArray()) g.DestroyNow();
            foreach (GameObject g in assets) g.DestroyNow();
            roots.Clear();
            assets.Clear();
            behaviours.Clear();
            colliders.Clear();
            hover = null;
            UI.InputField.focused = null;
        }

        static void SwitchScene()
        {
            string name = pendingScene;
            pendingScene = null;
            UnloadScene();
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            activeScene = name;
            building = true;
            try
            {
                build();
                foreach (GameObject g in roots.ToArray()) FillPlaceholders(g);
                foreach (GameObject g in assets.ToArray()) FillPlaceholders(g);
            }
            finally
            {
                building = false;
            }
            foreach (MonoBehaviour m in behaviours.ToArray()) Wake(m);
            foreach (GameObject g in roots.ToArray()) AwakeAll(g);
        }

        static void FillPlaceholders(GameObject go)
        {
            foreach (MonoBehaviour m in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (m.GetType().Assembly == typeof(Engine).Assembly) continue;
                foreach (FieldInfo f in m.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    Type t = f.FieldType;
                    if (IsEngineObject(t))
                    {
                        if (f.GetValue(m) as Object == null) f.SetValue(m, Placeholder(t, m, f.Name));
                    }
                    else if (t.IsArray && IsEngineObject(t.GetElementType()))
                    {
                        Array a = (Array)f.GetValue(m) ?? Array.CreateInstance(t.GetElementType(), 0);
                        for (int i = 0; i < a.Length; i++)
                        {
                            if (a.GetValue(i) as Object == null) a.SetValue(Placeholder(t.GetElementType(), m, f.Name + i), i);
                        }
                        f.SetValue(m, a);
                    }
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && IsEngineObject(t.GetGenericArguments()[0]))
                    {
                        System.Collections.IList list = (System.Collections.IList)f.GetValue(m) ?? (System.Collections.IList)Activator.CreateInstance(t);
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i] as Object == null) list[i] = Placeholder(t.GetGenericArguments()[0], m, f.Name + i);
                        }
                        f.SetValue(m, list);
                    }
                }
            }
        }

        static bool IsEngineObject(Type t)
        {
            return typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Engine).Assembly;
        }

        static object Placeholder(Type t, Component owner, string name)
        {
            if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
            {
                return t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : null;
            }
            Type component = t == typeof(Renderer) ? typeof(MeshRenderer) : t == typeof(Collider) ? typeof(MeshCollider) : t;
            bool rect = t == typeof(RectTransform) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(component);
            GameObject g = new GameObject(name, rect, true);
            g.transform.SetParent(owner.transform, false);
            if (t == typeof(GameObject)) return g;
            if (typeof(Transform).IsAssignableFrom(t)) return g.transform;
            return g.AddComponent(component);
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// A fixed 0.02 s times timeScale, unlike Unity, which reports the measured time of the
        /// last frame. Every frame here moves Time.time forward by the same amount.
        /// </summary>
        public static float deltaTime { get { return Engine.frameStep * timeScale; } }
        public static float unscaledDeltaTime { get { return Engine.frameStep; } }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
    }

    // Keys and buttons are held from SetKey/SetMouseButton until released; the "Down" and "Up" forms
    // are true in the frame after the change. Axes (the scroll wheel) last one frame.
    public static class Input
    {
        static HashSet<KeyCode> keys = new HashSet<KeyCode>(), previousKeys = new HashSet<KeyCode>();
        static bool[] mouse = new bool[3], previousMouse = new bool[3];
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !previousKeys.Contains(key); }
        public static bool GetMouseButton(int button) { return mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return mouse[button] && !previousMouse[button]; }
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0; }

        public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
        public static void SetMouseButton(int button, bool down) { mouse[button] = down; }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        internal static void EndFrame()
        {
            previousKeys = new HashSet<KeyCode>(keys);
            previousMouse = (bool[])mouse.Clone();
            axes.Clear();
        }

        internal static void Reset()
        {
            keys.Clear();
            previousKeys.Clear();
            mouse = new bool[3];
            previousMouse = new bool[3];
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    // A fixed 1920 x 1080 screen; SetResolution only records what it is given.
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// A fixed list of three modes, unlike Unity, which reports the resolutions the display
        /// supports.
        /// </summary>
        public static Resolution[] resolutions
        {
            get
            {
                return new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 }, new Resolution { width = 1920, height = 1080 } };
            }
        }
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Application
    {
        internal static bool quitRequested;
        // The start program's frame loop ends once Quit has been called.
        public static bool quitting { get { return quitRequested; } }
        public static void Quit() { quitRequested = true; }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    // Reads Resources/<path>.xml (or .txt) beside the program.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            // Only TextAsset is loaded; any other type gives null. This differs from Unity, which
            // loads any asset type kept in a Resources folder.
            if (typeof(T) != typeof(TextAsset)) return null;
            foreach (string extension in new[] { ".xml", ".txt" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                if (File.Exists(file)) return (T)(Object)new TextAsset(File.ReadAllText(file)) ;
            }
            return null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { System.Console.WriteLine(message); }
        public static void LogError(object message) { System.Console.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception, Object context)
        {
            Engine.exceptions.Add(exception);
            System.Console.WriteLine("Exception: " + exception);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    // LoadScene replaces the scene at the end of the frame with the one registered under that name.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
    }
}
