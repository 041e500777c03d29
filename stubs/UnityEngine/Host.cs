// Stands in for the Unity engine's player loop (not the real engine): the scene list, Awake/Start/Update,
// coroutines, delayed Destroy, and EngineHost, the host API that example/ and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        internal static float time, levelLoadTime;
        internal static int frame;
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static Dictionary<string, Type> scriptTypes;
        static readonly List<ExceptionDispatchInfo> errors = new List<ExceptionDispatchInfo>();

        internal static IEnumerable<GameObject> Tree(GameObject g)
        {
            yield return g;
            foreach (var c in g.transform.children.ToList()) foreach (var d in Tree(c.gameObject)) yield return d;
        }
        internal static IEnumerable<GameObject> SceneObjects() { return roots.ToList().SelectMany(Tree); }

        internal static MethodInfo Method(Type type, string name, params Type[] args)
        {
            string key = type.FullName + "." + name;
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
            return methods[key] = m;
        }
        // As Unity's serializer does, a script's public fields of [Serializable] class types start as new instances, not null.
        internal static Component NewComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.GetValue(c) == null && f.FieldType.IsClass && f.FieldType.IsDefined(typeof(SerializableAttribute), false) && !f.FieldType.IsAbstract && f.FieldType != typeof(string) && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
            return c;
        }
        internal static void Send(MonoBehaviour b, string name, params object[] args)
        {
            var m = Method(b.GetType(), name, args.Select(a => a.GetType()).ToArray());
            if (m != null) Guard(() => { if (m.Invoke(b, args) is IEnumerator e) StartCoroutine(b, e); });
        }

        // As in Unity, a script's exception does not stop the other scripts; the host rethrows the first one (EngineHost).
        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { errors.Add(ExceptionDispatchInfo.Capture(e is TargetInvocationException t ? t.InnerException : e)); }
        }
        internal static void ThrowErrors()
        {
            var first = errors.FirstOrDefault();
            errors.Clear();
            first?.Throw();
        }

        internal static Type ScriptType(string name)
        {
            if (scriptTypes == null)
                scriptTypes = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine"))
                    .SelectMany(a => a.GetTypes()).Where(t => t.IsSubclassOf(typeof(MonoBehaviour)))
                    .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
            if (scriptTypes.TryGetValue(name, out Type type)) return type;
            throw new InvalidOperationException("prefabs.txt names an unknown script: " + name);
        }

        // Awake, at once, on every not yet awoken MonoBehaviour of the active part of g's tree; Start waits for the next frame.
        internal static void Wake(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var o in Tree(g).Where(x => x.activeInHierarchy && !x.destroyed))
                foreach (var b in o.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
                {
                    b.awoken = true;
                    pendingStart.Add(b);
                    Send(b, "Awake");
                }
        }

        internal static Object Clone(Object o, Transform parent)
        {
            if (o is Component c) return CloneTree(c.gameObject, parent).components[c.gameObject.components.IndexOf(c)];
            if (!(o is GameObject g)) { var copy = (Object)Activator.CreateInstance(o.GetType(), true); copy.name = o.name; return copy; }
            return CloneTree(g, parent);
        }
        static GameObject CloneTree(GameObject g, Transform parent)
        {
            var clone = Copy(g, parent);
            clone.name = g.name + "(Clone)";
            if (g.prefab) clone.SetActive(true);
            Wake(clone);
            return clone;
        }
        static GameObject Copy(GameObject g, Transform parent)
        {
            var c = new GameObject(g.name);
            c.SetActiveQuiet(g.activeSelf);
            var t = (RectTransform)c.transform;
            var from = (RectTransform)g.transform;
            t.localPosition = from.localPosition; t.localScale = from.localScale;
            t.anchoredPosition = from.anchoredPosition; t.sizeDelta = from.sizeDelta;
            if (parent != null) t.SetParent(parent, false);
            foreach (var k in g.components.Skip(1))
            {
                // A script component is rebuilt by NewComponent rather than copied, so the clone's
                // script fields start at their defaults; Unity's Instantiate copies the source
                // script's serialized field values into the clone.
                Component n = k is MonoBehaviour ? NewComponent(k.GetType()) : k.Copy();
                n.gameObject = c;
                c.components.Add(n);
            }
            foreach (var child in g.transform.children.ToList()) Copy(child.gameObject, t);
            return c;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            Step(co);
            return co;
        }
        static void Step(Coroutine co)
        {
            coroutines.Remove(co);
            if (!co.routine.MoveNext()) return;
            co.resumeFrame = frame + 1;
            // Any yielded value other than WaitForSeconds resumes the routine on the next frame,
            // including a nested Coroutine or IEnumerator; Unity would instead wait for that
            // nested routine to finish.
            co.resumeAt = co.routine.Current is WaitForSeconds w ? time + w.seconds : time;
            coroutines.Add(co);
        }

        internal static void Destroy(Object o, float t)
        {
            if ((object)o != null) pendingDestroy.Add(new KeyValuePair<Object, float>(o, time + t));
        }
        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); return; }
            var g = (GameObject)o;
            var p = g.transform.parent;
            if (p != null) p.children.Remove(g.transform); else roots.Remove(g);
            foreach (var x in Tree(g)) { x.destroyed = true; foreach (var k in x.components) k.destroyed = true; }
        }

        internal static int? pendingScene;
        static void LoadPendingScene()
        {
            if (pendingScene == null) return;
            int i = pendingScene.Value;
            pendingScene = null;
            SceneManagement.SceneManager.Load(i);
        }
        /// <summary>
        /// Unlike Unity's player loop, this loop and EngineHost send only Awake, Start, Update and
        /// OnApplicationPause: there is no FixedUpdate, LateUpdate, OnEnable, OnDisable or
        /// OnDestroy, so deactivating or destroying an object runs none of its scripts' code.
        /// </summary>
        internal static void Frame(float dt)
        {
            LoadPendingScene();
            frame++;
            time += dt;
            Time.deltaTime = dt;
            for (var ready = Ready(); ready.Count > 0; ready = Ready())
                foreach (var b in ready)
                    if (pendingStart.Remove(b) && !b.destroyed) { b.started = true; Send(b, "Start"); }
            foreach (var b in Behaviours().Where(b => b.started).ToList())
                if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Send(b, "Update");
            foreach (var co in coroutines.ToList())
                if (co.owner.destroyed) coroutines.Remove(co);
                else if (frame >= co.resumeFrame && time + 1e-4f >= co.resumeAt) Guard(() => Step(co));
            foreach (var d in pendingDestroy.Where(d => d.Value <= time + 1e-4f).ToList()) { pendingDestroy.Remove(d); DestroyNow(d.Key); }
            LoadPendingScene();
        }
        static List<MonoBehaviour> Ready()
        {
            return pendingStart.Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy).ToList();
        }
        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>());
        }

        internal static void Clear()
        {
            foreach (var g in roots.ToList()) DestroyNow(g);
            foreach (var o in Resources.cache.Values) if (o is GameObject g) DestroyNow(g);
            Resources.cache.Clear();
            pendingStart.Clear(); coroutines.Clear(); pendingDestroy.Clear(); errors.Clear(); pendingScene = null;
        }
    }

    // The host API Unity keeps internal; used only by example/ and the tests.
    public static class EngineHost
    {
        // One frame of dt seconds: pending Starts, Update, coroutines, then due Destroys; then rethrows a script's first exception.
        public static void Frame(float dt)
        {
            Engine.Frame(dt);
            Engine.ThrowErrors();
        }
        // Frames of 0.1 seconds; a script's first exception is rethrown after the last frame.
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += 0.1f) Engine.Frame(0.1f);
            Engine.ThrowErrors();
        }
        // OnApplicationPause(paused) to every active MonoBehaviour.
        public static void Pause(bool paused)
        {
            foreach (var b in Engine.Behaviours().ToList()) if (!b.destroyed) Engine.Send(b, "OnApplicationPause", paused);
            Engine.ThrowErrors();
        }
        // Destroys everything (scene and prefab templates) and clears pending Starts, coroutines, Destroys and clocks.
        public static void Reset()
        {
            Engine.Clear();
            Engine.time = Engine.levelLoadTime = 0;
            Time.deltaTime = 0;
        }
        public static List<GameObject> AllObjects() { return Engine.SceneObjects().Where(g => g.activeInHierarchy).ToList(); }
        public static string Path(GameObject g)
        {
            var p = g.transform.parent;
            return p == null ? g.name : Path(p.gameObject) + "/" + g.name;
        }
    }
}
