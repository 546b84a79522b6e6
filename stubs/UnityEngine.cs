// Stand-in for the Unity engine (UnityEngine), not the engine itself: only the members that the
// game calls, plus Engine, the player loop that a host drives one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;

        public string name { get; set; }

        public static implicit operator bool(Object o) {
            return o != null && !o.destroyed;
        }

        public static void DestroyImmediate(Object o) {
            if (o is GameObject go) {
                go.transform.SetParent(null);
                go.Destroy();
            } else if (o is Component c) {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            } else if (o != null) {
                o.destroyed = true;
            }
        }
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        bool activeSelf = true;

        public GameObject(string name, params Type[] types) {
            this.name = name;
            // Every object gets a RectTransform here, while Unity gives a plain Transform unless
            // RectTransform is among the types.
            AddComponent(typeof(RectTransform));
            foreach (Type t in types) {
                if (!typeof(Transform).IsAssignableFrom(t)) { AddComponent(t); }
            }
        }

        public Transform transform {
            get { return (Transform)components[0]; }
        }

        public bool activeInHierarchy {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T GetComponent<T>() where T : class {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type) {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            if (c is MonoBehaviour mb) {
                Engine.behaviours.Add(mb);
                if (activeInHierarchy) { mb.Wake(); }
            }
            return c;
        }

        public void SetActive(bool value) {
            activeSelf = value;
            if (activeInHierarchy) {
                // Activating sends only Awake; Unity also sends OnEnable, and OnDisable on
                // deactivation, neither of which this stub ever sends.
                foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList()) { mb.Wake(); }
            }
        }

        internal void Destroy() {
            foreach (Transform child in transform.children.ToList()) { child.gameObject.Destroy(); }
            foreach (Component c in components) { c.destroyed = true; }
            destroyed = true;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }

        public Transform transform {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : class {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) {
            Coroutine c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Resume();
            return c;
        }

        public void StopAllCoroutines() {
            foreach (Coroutine c in Engine.coroutines.Where(c => c.owner == this)) { c.done = true; }
        }

        internal void Wake() {
            if (awoken) { return; }
            awoken = true;
            SendMessage("Awake");
        }

        // Messages are looked up by name, private ones too, as the engine does.
        internal void SendMessage(string message) {
            for (Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) {
                    // A message method that returns IEnumerator is only invoked here, so its body
                    // never runs, whereas Unity runs such a Start as a coroutine.
                    m.Invoke(this, null);
                    return;
                }
            }
        }
    }

    public class Transform : Component {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public int childCount {
            get { return children.Count; }
        }

        public Transform GetChild(int index) {
            return children[index];
        }

        public void SetParent(Transform p) {
            if (parent != null) { parent.children.Remove(this); }
            parent = p;
            if (p != null) { p.children.Add(this); }
        }

        public void SetSiblingIndex(int index) {
            if (parent == null) { return; }
            parent.children.Remove(this);
            parent.children.Insert(Math.Min(index, parent.children.Count), this);
        }
    }

    public class RectTransform : Transform {
        public Vector2 anchorMin { get; set; } = Vector2.zero;
        public Vector2 anchorMax { get; set; } = Vector2.one;
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Vector3 anchoredPosition3D { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Rect rect {
            get {
                Rect s = ScreenRect;
                return new Rect(-pivot.x * s.width, -pivot.y * s.height, s.width, s.height);
            }
        }

        // A root RectTransform covers the screen; a child is laid out by its anchors and offsets.
        internal Rect ScreenRect {
            get {
                if (!(parent is RectTransform p)) { return new Rect(0, 0, Screen.width, Screen.height); }
                Rect r = p.ScreenRect;
                float xMin = r.x + r.width * anchorMin.x + offsetMin.x, yMin = r.y + r.height * anchorMin.y + offsetMin.y;
                float xMax = r.x + r.width * anchorMax.x + offsetMax.x, yMax = r.y + r.height * anchorMax.y + offsetMax.y;
                return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
            }
        }
    }

    public static class RectTransformUtility {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
            Rect s = rect.ScreenRect;
            localPoint = new Vector2(screenPoint.x - s.x - rect.pivot.x * s.width, screenPoint.y - s.y - rect.pivot.y * s.height);
            return true;
        }
    }

    public class Camera : Behaviour {
        static readonly List<Camera> cameras = new List<Camera>();

        public Camera() {
            cameras.Add(this);
        }

        public static Camera main {
            // Any live camera counts here, the last one made, while Unity's Camera.main is the
            // first enabled camera tagged MainCamera.
            get { return cameras.LastOrDefault(c => c); }
        }

        public Color backgroundColor { get; set; }
    }

    public class Sprite : Object {
    }

    public sealed class Coroutine {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeTime;
        internal int frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            this.owner = owner;
            stack.Push(routine);
        }

        // Runs to the next yield; a yielded IEnumerator runs nested, and its parent waits for it.
        internal void Resume() {
            while (!done) {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext()) {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested) {
                    stack.Push(nested);
                    continue;
                }
                wait = top.Current;
                frame = Engine.frameCount;
                if (wait is WaitForSeconds w) { resumeTime = Time.time + w.seconds; }
                return;
            }
        }
    }

    public class YieldInstruction {
    }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction {
    }

    /// <summary>
    /// The engine's player loop, driven by the host: each Frame moves game time by Step, applies
    /// the touches and held keys set for it, runs Start and Update, then resumes coroutines.
    /// </summary>
    public static class Engine {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frameCount;

        public static float Step = 1f / 30f;
        /// <summary>Touches of the next frame only; Frame clears them.</summary>
        public static readonly List<Touch> Touches = new List<Touch>();
        /// <summary>Keys held from the next frame on, until removed.</summary>
        public static readonly HashSet<KeyCode> HeldKeys = new HashSet<KeyCode>();

        public static void Frame() {
            frameCount++;
            Time.deltaTime = Step;
            Time.time += Step;
            Input.BeginFrame(Touches, HeldKeys);
            Touches.Clear();

            // Only Start and Update are sent each frame; Unity also sends FixedUpdate and
            // LateUpdate, which no behaviour receives here.
            List<MonoBehaviour> live = behaviours.Where(b => b && b.awoken && b.enabled && b.gameObject.activeInHierarchy).ToList();
            foreach (MonoBehaviour b in live.Where(b => !b.started)) {
                b.started = true;
                b.SendMessage("Start");
            }
            foreach (MonoBehaviour b in live) { b.SendMessage("Update"); }

            foreach (Coroutine c in coroutines.ToList()) {
                if (!c.done && c.frame < frameCount && !(c.wait is WaitForEndOfFrame) && (!(c.wait is WaitForSeconds) || Time.time >= c.resumeTime)) { c.Resume(); }
            }
            foreach (Coroutine c in coroutines.ToList()) {
                if (!c.done && c.wait is WaitForEndOfFrame) { c.Resume(); }
            }
            coroutines.RemoveAll(c => c.done || !c.owner);
        }

        public static void Quit() {
            foreach (MonoBehaviour b in behaviours.Where(b => b && b.awoken).ToList()) { b.SendMessage("OnApplicationQuit"); }
        }

        /// <summary>Unloads the scene: every behaviour, coroutine, input and clock starts anew.</summary>
        public static void Reset() {
            behaviours.Clear();
            coroutines.Clear();
            Touches.Clear();
            HeldKeys.Clear();
            Input.BeginFrame(Touches, HeldKeys);
            Time.time = 0;
            frameCount = 0;
        }
    }

    public static class Time {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum TouchPhase {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public enum KeyCode {
        None,
        Escape,
    }

    public static class Input {
        static Touch[] touches = new Touch[0];
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>
        /// Both flags are only stored and nothing here reads them, while Unity changes its touch
        /// and mouse input by them.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;

        public static int touchCount {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index) {
            return touches[index];
        }

        public static bool GetKeyDown(KeyCode key) {
            return down.Contains(key);
        }

        public static bool GetKey(KeyCode key) {
            return held.Contains(key);
        }

        internal static void BeginFrame(IEnumerable<Touch> frameTouches, IEnumerable<KeyCode> heldKeys) {
            touches = frameTouches.ToArray();
            HashSet<KeyCode> now = new HashSet<KeyCode>(heldKeys);
            down = new HashSet<KeyCode>(now.Except(held));
            held = now;
        }
    }

    public static class Screen {
        /// <summary>
        /// A fixed 800 by 1240 that can be set; Unity's Screen.width and height report the real
        /// window and have no setter.
        /// </summary>
        public static int width { get; set; } = 800;
        public static int height { get; set; } = 1240;
    }

    public enum SystemLanguage {
        Chinese,
        ChineseSimplified,
        ChineseTraditional,
        English,
    }

    public static class Application {
        public static SystemLanguage systemLanguage {
            // Read from the LANG variable: a zh prefix gives ChineseSimplified and anything else
            // English, while Unity reports the operating system's language.
            get { return (Environment.GetEnvironmentVariable("LANG") ?? string.Empty).StartsWith("zh") ? SystemLanguage.ChineseSimplified : SystemLanguage.English; }
        }

        /// <summary>
        /// Settable here, while Unity's persistentDataPath is read-only.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Gomoku");
    }

    /// <summary>Integer settings kept in a file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        static string loadedFrom;

        static string FilePath {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        public static int GetInt(string key, int defaultValue = 0) {
            Load();
            return values.TryGetValue(key, out int v) ? v : defaultValue;
        }

        /// <summary>
        /// Held in memory until Save; Unity also writes prefs to disk when the application quits,
        /// which Engine.Quit does not do here.
        /// </summary>
        public static void SetInt(string key, int value) {
            Load();
            values[key] = value;
        }

        public static void Save() {
            Load();
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture)));
        }

        static void Load() {
            if (loadedFrom == FilePath) { return; }
            loadedFrom = FilePath;
            values.Clear();
            if (!File.Exists(FilePath)) { return; }
            foreach (string line in File.ReadAllLines(FilePath)) {
                int i = line.LastIndexOf('=');
                if (i > 0) { values[line.Substring(0, i)] = int.Parse(line.Substring(i + 1), CultureInfo.InvariantCulture); }
            }
        }
    }

    /// <summary>Fills serialized fields from JSON, as the engine fills them when it loads a scene.</summary>
    public static class JsonUtility {
        public static void FromJsonOverwrite(string json, object objectToOverwrite) {
            using (JsonDocument doc = JsonDocument.Parse(json)) {
                Fill(doc.RootElement, objectToOverwrite);
            }
        }

        static void Fill(JsonElement e, object o) {
            for (Type t = o.GetType(); t != null; t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField));
                    if (serialized && e.TryGetProperty(f.Name, out JsonElement v)) {
                        f.SetValue(o, Read(v, f.FieldType));
                    }
                }
            }
        }

        static object Read(JsonElement v, Type type) {
            if (type == typeof(string)) { return v.GetString(); }
            if (type == typeof(bool)) { return v.GetBoolean(); }
            if (type.IsEnum) { return Enum.ToObject(type, v.GetInt32()); }
            if (type.IsPrimitive) { return Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture); }
            if (type.IsArray) {
                Type element = type.GetElementType();
                Array a = Array.CreateInstance(element, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in v.EnumerateArray()) { a.SetValue(Read(item, element), i++); }
                return a;
            }
            // A type with a public implicit conversion from a primitive is read from that
            // primitive, so an ObscuredInt field takes a plain number; Unity's JsonUtility has no
            // such rule.
            MethodInfo implicitFrom = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType.IsPrimitive);
            if (implicitFrom != null) {
                return implicitFrom.Invoke(null, new[] { Read(v, implicitFrom.GetParameters()[0].ParameterType) });
            }
            // Any class or struct is filled here, while Unity's JsonUtility fills nested objects
            // only of types marked Serializable.
            object o = Activator.CreateInstance(type, true);
            Fill(v, o);
            return o;
        }
    }

    public struct Rect {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    [Serializable]
    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white {
            get { return new Color(1f, 1f, 1f, 1f); }
        }
        public static Color clear {
            get { return new Color(0f, 0f, 0f, 0f); }
        }
    }

    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero {
            get { return new Vector2(0, 0); }
        }
        public static Vector2 one {
            get { return new Vector2(1, 1); }
        }
    }

    public struct Vector2Int {
        public int x, y;

        public Vector2Int(int x, int y) {
            this.x = x;
            this.y = y;
        }

        public static Vector2Int zero {
            get { return new Vector2Int(0, 0); }
        }
        public static Vector2Int one {
            get { return new Vector2Int(1, 1); }
        }
        public static Vector2Int right {
            get { return new Vector2Int(1, 0); }
        }

        public static Vector2Int operator *(Vector2Int v, int d) {
            return new Vector2Int(v.x * d, v.y * d);
        }
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero {
            get { return new Vector3(0, 0, 0); }
        }
        public static Vector3 one {
            get { return new Vector3(1, 1, 1); }
        }
    }

    public struct Vector3Int {
        public int x, y, z;

        public Vector3Int(int x, int y, int z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public static class Mathf {
        public static int Clamp(int value, int min, int max) {
            return value < min ? min : (value > max ? max : value);
        }

        public static int Max(int a, int b) {
            return Math.Max(a, b);
        }

        public static int Min(int a, int b) {
            return Math.Min(a, b);
        }

        public static int CeilToInt(float f) {
            return (int)Math.Ceiling(f);
        }
    }

    public static class Random {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// NextDouble never reaches 1, so value stays below 1 and Range never returns max; Unity's
        /// value and float Range can return 1 and max.
        /// </summary>
        public static float value {
            get { return (float)random.NextDouble(); }
        }

        public static float Range(float min, float max) {
            return min + (max - min) * value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute {
    }
}

namespace UnityEngine.UI {
    public class Image : Behaviour {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform {
            get { return (RectTransform)transform; }
        }
    }

    /// <summary>
    /// Only holds aspectRatio; Unity's fitter resizes its RectTransform to that ratio, which
    /// nothing here does.
    /// </summary>
    public class AspectRatioFitter : Behaviour {
        public float aspectRatio { get; set; } = 1f;
    }
}
