// Stand-in for the Unity engine (UnityEngine): the player loop, scenes, assets, time, input, the
// log and the project's tags and layers. Not Unity's code: a plain replacement written from this
// project's calls. Engine holds the host's controls, used only by the start (example/) and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: scenes in build order, frames of 0.02 s, prefabs and resets.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static string sceneName = "";
        internal static int frame;
        static object sceneToLoad;
        static bool inFrame;
        static readonly List<(Component owner, IEnumerator routine)> coroutines = new List<(Component, IEnumerator)>();
        static readonly List<(int frame, GameObject target, string function)> animationEvents = new List<(int, GameObject, string)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
        static GameObject trigger;
        static Collider staying;

        /// <summary>
        /// Registers a scene; its build index is the order of registration.
        /// </summary>
        public static void AddScene(string name, Action build)
        {
            scenes.Add((name, build));
        }

        /// <summary>
        /// Takes a built object out of the scene: an asset that never wakes or updates and is only copied.
        /// </summary>
        public static void Prefab(GameObject root)
        {
            foreach (GameObject o in Subtree(root))
            {
                o.inScene = false;
                objects.Remove(o);
            }
        }

        /// <summary>
        /// From the next frame on, other stands in triggerObject's trigger (OnTriggerStay each
        /// frame, before Update); a null triggerObject ends it.
        /// </summary>
        public static void Stay(GameObject triggerObject, Collider other)
        {
            trigger = triggerObject;
            staying = other;
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--)
            {
                Step();
            }
        }

        /// <summary>
        /// One frame: wakes what was added, then Start, OnTriggerStay, Update, coroutines and due
        /// animation events; keys are released and a scene load asked for happens at the end.
        /// </summary>
        public static void Step()
        {
            inFrame = true;
            frame++;
            Input.NextFrame();
            foreach (Component c in Components().ToArray())
            {
                if (!c.awoken && !c.destroyed && c.gameObject.activeInHierarchy) { Wake(c); }
            }
            foreach (Component c in Components().ToArray())
            {
                if (c.awoken && !c.started && Running(c))
                {
                    c.started = true;
                    Call(c, "Start");
                }
            }
            if (trigger && staying && trigger.activeInHierarchy)
            {
                trigger.SendMessage("OnTriggerStay", staying);
            }
            foreach (Component c in Components().ToArray())
            {
                // Only Start, Update and coroutines run each frame here; Unity also calls
                // FixedUpdate and LateUpdate, which this stub never sends.
                if (c.started && Running(c)) { Call(c, "Update"); }
            }
            foreach (var co in coroutines.ToArray())
            {
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
                // Only a WaitForSecondsRealtime is waited on here; any other yielded value, a
                // WaitForSeconds included, resumes the coroutine on the next frame, unlike Unity,
                // which waits for it.
                if (co.routine.Current is WaitForSecondsRealtime wait && wait.keepWaiting) { continue; }
                if (!Advance(co.routine)) { coroutines.Remove(co); }
            }
            foreach (var e in animationEvents.Where(e => e.frame <= frame).ToArray())
            {
                animationEvents.Remove(e);
                if (e.target) { e.target.SendMessage(e.function); }
            }
            Input.Release();
            inFrame = false;
            if (sceneToLoad != null)
            {
                object scene = sceneToLoad;
                sceneToLoad = null;
                LoadScene(scene);
            }
        }

        /// <summary>
        /// Sends OnApplicationQuit to the scene's behaviours, as when the player closes the game.
        /// </summary>
        public static void Quit()
        {
            foreach (Component c in Components().Where(c => c.awoken).ToArray())
            {
                Call(c, "OnApplicationQuit");
            }
        }

        /// <summary>
        /// Back to a fresh engine with no scenes, objects, assets or listeners, for tests.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject o in objects) { o.destroyed = true; }
            objects.Clear();
            scenes.Clear();
            coroutines.Clear();
            animationEvents.Clear();
            sceneName = "";
            sceneToLoad = null;
            frame = 0;
            trigger = null;
            Resources.assets.Clear();
            Input.Reset();
            Application.Clear();
        }

        internal static void LoadScene(object scene)
        {
            if (inFrame)
            {
                sceneToLoad = scene;
                return;
            }
            int index = scene is int i ? i : scenes.FindIndex(s => s.name == (string)scene);
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError("Scene '" + scene + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (Component c in Components().ToArray())
            {
                // Unloading the scene sends only OnDisable in this stub; Unity also sends
                // OnDestroy to the behaviours of each object it unloads, which is never called
                // here.
                if (c.awoken && Running(c)) { Call(c, "OnDisable"); }
            }
            foreach (GameObject o in objects)
            {
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            coroutines.Clear();
            animationEvents.Clear();
            trigger = null;
            sceneName = scenes[index].name;
            scenes[index].build();
        }

        internal static IEnumerable<Component> Components()
        {
            return objects.ToArray().SelectMany(o => o.components.ToArray());
        }

        internal static IEnumerable<T> Components<T>()
        {
            return Components().Where(c => c.gameObject.activeInHierarchy).OfType<T>();
        }

        static bool Running(Component c)
        {
            return !c.destroyed && (!(c is Behaviour b) || b.enabled) && c.gameObject.activeInHierarchy;
        }

        static IEnumerable<GameObject> Subtree(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform)
            {
                foreach (GameObject o in Subtree(child.gameObject)) { yield return o; }
            }
        }

        static void Wake(Component c)
        {
            c.awoken = true;
            Call(c, "Awake");
            if (Running(c)) { Call(c, "OnEnable"); }
        }

        /// <summary>
        /// Wakes or re-enables the behaviours under an object that became active, or disables them.
        /// </summary>
        internal static void Activate(GameObject o, bool on)
        {
            foreach (Component c in o.components.ToArray())
            {
                if (on && !c.awoken) { Wake(c); }
                else if (c.awoken && (!(c is Behaviour b) || b.enabled)) { Call(c, on ? "OnEnable" : "OnDisable"); }
            }
            foreach (Transform child in o.transform)
            {
                if (child.gameObject.active) { Activate(child.gameObject, on); }
            }
        }

        /// <summary>
        /// Calls a message by name, whatever its access; an exception is logged, as Unity does.
        /// </summary>
        internal static bool Call(Component c, string message, params object[] args)
        {
            var key = (c.GetType(), message, args.Length);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = c.GetType(); t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                messages[key] = method;
            }
            if (method == null) { return false; }
            ParameterInfo[] parameters = method.GetParameters();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] is IConvertible && !parameters[i].ParameterType.IsInstanceOfType(args[i]))
                {
                    args[i] = Convert.ChangeType(args[i], parameters[i].ParameterType);
                }
            }
            try
            {
                method.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static void StartCoroutine(Component owner, IEnumerator routine)
        {
            if (Advance(routine)) { coroutines.Add((owner, routine)); }
        }

        static bool Advance(IEnumerator routine)
        {
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        internal static void AnimationEvent(GameObject target, string function)
        {
            animationEvents.Add((frame + 1, target, function));
        }

        /// <summary>
        /// Fills each null serialized List, array or [Serializable] class field with an empty one, as
        /// Unity's serializer does when a component is added.
        /// </summary>
        internal static void FillSerializedFields(Component c)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.GetValue(c) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute))) { continue; }
                    Type type = f.FieldType;
                    if (type.IsArray)
                    {
                        f.SetValue(c, Array.CreateInstance(type.GetElementType(), 0));
                    }
                    else if ((type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) || OwnSerializable(type))
                    {
                        f.SetValue(c, Activator.CreateInstance(type));
                    }
                }
            }
        }

        static bool OwnSerializable(Type type)
        {
            return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly == typeof(Engine).Assembly && !typeof(Object).IsAssignableFrom(type);
        }

        /// <summary>
        /// Instantiate: copies the hierarchy, its tags, layers, active states and component fields,
        /// points references inside it at the copies, places the copy, then wakes it at once.
        /// </summary>
        internal static GameObject Copy(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject root = Clone(original, map, pairs);
            foreach (var (from, to) in pairs)
            {
                for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    // Every instance field is copied, private and non-serialized ones too, and
                    // dictionaries as well; Unity's Instantiate copies only serialized fields and
                    // leaves the others at their defaults.
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(to, Map(f.GetValue(from), map));
                    }
                }
            }
            root.name = original.name + "(Clone)";
            root.transform.SetParent(parent, false);
            root.transform.position = position;
            root.transform.rotation = rotation;
            foreach (GameObject o in Subtree(root).ToArray())
            {
                foreach (Component c in o.components.ToArray())
                {
                    if (!c.awoken && o.activeInHierarchy) { Wake(c); }
                }
            }
            return root;
        }

        static GameObject Clone(GameObject from, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            GameObject to = new GameObject(from.name) { layer = from.layer, active = from.active };
            to.tag = from.tag;
            map[from] = to;
            map[from.transform] = to.transform;
            to.transform.localPosition = from.transform.localPosition;
            to.transform.localRotation = from.transform.localRotation;
            to.transform.localScale = from.transform.localScale;
            foreach (Component c in from.components.Skip(1))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = to;
                to.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in from.transform)
            {
                Clone(child.gameObject, map, pairs).transform.SetParent(to.transform, false);
            }
            return to;
        }

        static object Map(object value, Dictionary<object, object> map)
        {
            if (value == null || value is Object || value is string)
            {
                return value != null && map.TryGetValue(value, out object copy) ? copy : value;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Array newArray = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) { newArray.SetValue(Map(array.GetValue(i), map), i); }
                return newArray;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList newList = (IList)Activator.CreateInstance(type);
                foreach (object item in list) { newList.Add(Map(item, map)); }
                return newList;
            }
            if (value is IDictionary dictionary && type.IsGenericType)
            {
                IDictionary newDictionary = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary) { newDictionary[entry.Key] = Map(entry.Value, map); }
                return newDictionary;
            }
            if (OwnSerializable(type))
            {
                object newValue = RuntimeHelpers.GetUninitializedObject(type);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    f.SetValue(newValue, Map(f.GetValue(value), map));
                }
                return newValue;
            }
            return value;
        }
    }

    public class WaitForSecondsRealtime
    {
        readonly float waitUntil;

        public WaitForSecondsRealtime(float time)
        {
            waitUntil = Time.unscaledTime + time;
        }

        public bool keepWaiting => Time.unscaledTime < waitUntil;
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is fixed at 0.02 seconds in this stub, unlike Unity, where it is the measured
        /// length of the last frame; Run divides by it, so Run(1) steps 50 frames.
        /// </summary>
        public static float deltaTime => 0.02f;

        /// <summary>
        /// unscaledTime counts only the frames stepped, at 0.02 s each, unlike Unity, which gives
        /// real seconds since startup; after 50 steps it reads 1.0.
        /// </summary>
        public static float unscaledTime => (float)(Engine.frame * 0.02);
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1920 by 1080 in this stub, unlike Unity, which reports the
        /// real window or display size.
        /// </summary>
        public static int width => 1920;

        public static int height => 1080;
    }

    public enum KeyCode
    {
        A, D, E, M, S, W
    }

    public static class Input
    {
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();
        static bool click;
        static bool clicked;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only the left button (0) can read as clicked in this stub, unlike Unity, which also
            // reports buttons 1 and 2.
            return button == 0 && clicked;
        }

        /// <summary>
        /// Host control: the key is down for the next frame.
        /// </summary>
        public static void Press(KeyCode key)
        {
            pressed.Add(key);
        }

        /// <summary>
        /// Host control: a left click at a screen point, down for the next frame.
        /// </summary>
        public static void Click(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0);
            click = true;
        }

        internal static void NextFrame()
        {
            down = pressed;
            pressed = new HashSet<KeyCode>();
            clicked = click;
            click = false;
        }

        internal static void Release()
        {
            down.Clear();
            clicked = false;
        }

        internal static void Reset()
        {
            Release();
            pressed.Clear();
            click = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>
        /// Host control: what a Resources folder would hold under that path.
        /// </summary>
        public static void Add(string path, Object asset)
        {
            assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return assets.TryGetValue(path, out Object asset) ? asset as T : null;
        }
    }

    public enum LogType
    {
        Error, Warning, Log, Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>
        /// Always true: this host has no editor, so scripts only run in play.
        /// </summary>
        public static bool isPlaying => true;

        internal static void Clear()
        {
            logMessageReceivedThreaded = null;
        }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(message, LogType.Log, null);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(string.Format(format, args), LogType.Warning, null);
        }

        public static void LogError(object message)
        {
            Write(message, LogType.Error, null);
        }

        public static void LogException(Exception exception)
        {
            Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? "");
        }

        /// <summary>
        /// Pauses the editor in Unity; there is no editor here.
        /// </summary>
        public static void DebugBreak()
        {
        }

        static void Write(object message, LogType type, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Raise(text, stackTrace ?? StackTraceUtility.ExtractStackTrace(), type);
        }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace()
        {
            return new System.Diagnostics.StackTrace(1, false).ToString();
        }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(TagManager.layers, layerName);
        }
    }

    /// <summary>
    /// Unity's built-in tags and layers, and those of ProjectSettings/TagManager.asset beside the build.
    /// </summary>
    static class TagManager
    {
        internal static readonly List<string> tags = new List<string> { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };
        internal static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        static TagManager()
        {
            Array.Resize(ref layers, 32);
            string list = null;
            int layer = 0;
            foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset")))
            {
                if (line.Trim() == "tags:" || line.Trim() == "layers:") { list = line.Trim(); continue; }
                if (!line.TrimStart().StartsWith("-")) { list = null; continue; }
                string value = line.Trim().Substring(1).Trim();
                if (list == "tags:") { tags.Add(value); }
                else if (list == "layers:" && layer < 32)
                {
                    if (value != "") { layers[layer] = value; }
                    layer++;
                }
            }
        }

        internal static string Check(string tag)
        {
            if (!tags.Contains(tag)) { throw new ArgumentException("Tag: " + tag + " is not defined."); }
            return tag;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;

        public GameObject[] GetRootGameObjects()
        {
            return Engine.objects.Where(o => o.transform.parent == null).ToArray();
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.sceneName };
        }

        /// <summary>
        /// Asked for in a frame, the load happens at the frame's end.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.LoadScene(sceneBuildIndex);
        }
    }
}

namespace UnityEngine.AI
{
}
