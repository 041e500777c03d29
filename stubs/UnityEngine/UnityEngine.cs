// Stands in for the Unity engine (namespace UnityEngine). This is not the real engine: a small plain-C# host.
// The frame loop and scene list live in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objName;
        public string name
        {
            get { return this is Component c ? c.gameObject?.objName : objName; }
            set { if (this is Component c) c.gameObject.objName = value; else objName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object b ? this == b : o == null && destroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public static Object Instantiate(Object o) { return Engine.Clone(o, null); }
        public static Object Instantiate(Object o, Transform parent) { return Engine.Clone(o, parent); }
        public static T Instantiate<T>(T o) where T : Object { return (T)Engine.Clone(o, null); }
        public static T Instantiate<T>(T o, Transform parent) where T : Object { return (T)Engine.Clone(o, parent); }
        public static T Instantiate<T>(T o, Vector3 position, Quaternion rotation) where T : Object
        {
            T c = (T)Engine.Clone(o, null);
            Transform t = c is GameObject g ? g.transform : (c as Component)?.transform;
            if (t != null) t.position = position;
            return c;
        }
        public static void Destroy(Object o, float t = 0) { Engine.Destroy(o, t); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var active = Engine.SceneObjects().Where(g => g.activeInHierarchy);
            if (typeof(T) == typeof(GameObject)) return active.Cast<T>().ToArray();
            return active.SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        internal virtual Component Copy() { return (Component)MemberwiseClone(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal float resumeAt;
        internal int resumeFrame;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;
        public Transform transform { get; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get; private set; } = true;
        internal bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null ? Engine.roots.Contains(this) : transform.parent.gameObject.activeInHierarchy); }
        }

        public GameObject(string name)
        {
            this.name = name;
            // Every GameObject here gets a RectTransform as its transform; in Unity a plain
            // GameObject has a Transform that is not a RectTransform.
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            Engine.roots.Add(this);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value) Engine.Wake(this);
        }
        internal void SetActiveQuiet(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        internal Component AddComponent(Type type)
        {
            var c = Engine.NewComponent(type);
            c.gameObject = this;
            components.Add(c);
            Engine.Wake(this);
            return c;
        }

        // Finds T (or a subclass); a missing component is added, as a scene would have held it.
        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            if (!typeof(Component).IsAssignableFrom(typeof(T)) || typeof(T).IsAbstract) return default(T);
            return (T)(object)AddComponent(typeof(T));
        }

        // An active object of that name; null when all of that name are inactive; created when none exists.
        public static GameObject Find(string name)
        {
            var all = Engine.SceneObjects().Where(g => g.name == name).ToList();
            if (all.Count == 0) return new GameObject(name);
            return all.FirstOrDefault(g => g.activeInHierarchy);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentT;
        internal Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        internal Transform parent { get { return parentT; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public Vector3 position
        {
            // World position is the plain sum of local positions up the parent chain, with no
            // parent scale or rotation applied, unlike Unity: a child at local (1,0,0) under a
            // parent at (5,0,0) with scale 2 is at (6,0,0) here but (7,0,0) in Unity.
            get { return parentT == null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT == null ? value : value - parentT.position; }
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            if (parentT != null) parentT.children.Remove(this); else Engine.roots.Remove(gameObject);
            parentT = p;
            if (p != null) p.children.Add(this); else Engine.roots.Add(gameObject);
            if (worldPositionStays) position = world;
            Engine.Wake(gameObject);
        }

        public void Rotate(float x, float y, float z) { }

        // The child of that name (path parts split by '/'), active or not; created where missing.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                var next = t.children.FirstOrDefault(c => c.name == part);
                if (next == null) { next = new GameObject(part).transform; next.SetParent(t, false); }
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public AudioClip lastPlayed;
        public void Play() { lastPlayed = clip; }
        public void PlayOneShot(AudioClip clip) { lastPlayed = clip; }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        public string lastTrigger;
        public void SetTrigger(string name) { lastTrigger = name; }
        /// <summary>
        /// The state name is stored as if it were a trigger, and layer and normalizedTime are
        /// ignored.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { lastTrigger = stateName; }
    }

    public static class Resources
    {
        static Dictionary<string, string[]> scripts;
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load<GameObject>(path); }

        // A GameObject is an inactive prefab template carrying the scripts prefabs.txt lists for the path;
        // any other asset (Sprite, AudioClip) is a blank placeholder named after the path.
        public static T Load<T>(string path) where T : Object
        {
            bool prefab = typeof(T).IsAssignableFrom(typeof(GameObject));
            string key = (prefab ? "GameObject" : typeof(T).Name) + ":" + path;
            if (cache.TryGetValue(key, out Object found) && found != null) return (T)found;
            string shortName = path.Substring(path.LastIndexOf('/') + 1);
            Object o;
            if (prefab)
            {
                var g = new GameObject(shortName) { prefab = true };
                Engine.roots.Remove(g);
                g.SetActive(false);
                foreach (var s in Scripts(path)) g.AddComponent(Engine.ScriptType(s));
                o = g;
            }
            else o = (T)Activator.CreateInstance(typeof(T), true);
            o.name = shortName;
            cache[key] = o;
            return (T)o;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string shortName = path.Substring(path.LastIndexOf('/') + 1);
            // Whatever is at the path, this returns four blank objects named after its last part
            // with _0 to _3 appended; Unity returns the assets actually found there, possibly
            // none.
            return Enumerable.Range(0, 4).Select(i => { var o = (T)Activator.CreateInstance(typeof(T), true); o.name = shortName + "_" + i; return o; }).ToArray();
        }

        // prefabs.txt: one line a prefab, "path: ScriptA ScriptB"; '#' comments and blank lines skipped.
        static string[] Scripts(string path)
        {
            if (scripts == null)
            {
                scripts = new Dictionary<string, string[]>();
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", "prefabs.txt");
                foreach (var line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                {
                    int colon = line.IndexOf(':');
                    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#") || colon < 0) continue;
                    scripts[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            return scripts.TryGetValue(path, out string[] s) ? s : new string[0];
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator *(Vector2 v, float f) { return new Vector2(v.x * f, v.y * f); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        internal static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    }

    // Nothing reads an object's rotation: Euler, Instantiate and Transform.Rotate take one and drop it.
    public struct Quaternion
    {
        public static Quaternion Euler(float x, float y, float z) { return new Quaternion(); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black { get { return new Color(0, 0, 0); } }
        public static Color clear { get { return new Color(0, 0, 0, 0); } }
        public static Color cyan { get { return new Color(0, 1, 1); } }
        public static Color green { get { return new Color(0, 1, 0); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color yellow { get { return new Color(1, 0.92156863f, 0.015686275f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
        public static Color magenta { get { return new Color(1, 0, 1); } }
        /// <summary>
        /// Compares components exactly, whereas Unity's Color == treats colours within a small
        /// tolerance as equal.
        /// </summary>
        public static bool operator ==(Color p, Color q) { return p.r == q.r && p.g == q.g && p.b == q.b && p.a == q.a; }
        public static bool operator !=(Color p, Color q) { return !(p == q); }
        public override bool Equals(object o) { return o is Color c && this == c; }
        public override int GetHashCode() { return (r, g, b, a).GetHashCode(); }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Abs(float f) { return Math.Abs(f); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeSinceLevelLoad { get { return Engine.time - Engine.levelLoadTime; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Unlike Unity, which always logs, a message is written, to standard error, only when
            // the UNITY_LOG environment variable is set.
            if (Environment.GetEnvironmentVariable("UNITY_LOG") != null) Console.Error.WriteLine(message);
        }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            // Not Unity's per-platform folder: the GAME_DATA environment variable, else a save
            // folder under the current directory, created on each read if missing.
            get { return Directory.CreateDirectory(Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.GetFullPath("save")).FullName; }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Only stored; unlike in Unity, setting it has no effect on the device.
        /// </summary>
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }
}
