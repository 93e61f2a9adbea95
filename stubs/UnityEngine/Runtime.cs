// Stand-in for Unity's engine API (UnityEngine): the player loop (Engine host API), MonoBehaviour, coroutines, SceneManager, Time, Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

namespace UnityEngine
{
    // Host API (not Unity's): runs the simulated player loop, one 0.02 s frame per Frame().
    public static class Engine
    {
        public const float frameTime = 0.02f;
        public static Action<string> buildScene;
        public static event Action<string> log;
        public static bool quitRequested { get; internal set; }
        public static List<string> openedUrls { get; } = new List<string>();
        // Exceptions thrown by scripts (Unity logs them and goes on; so does this loop).
        public static List<Exception> exceptions { get; } = new List<Exception>();
        public static string activeSceneName { get; private set; } = "";
        public static bool building { get; private set; }
        public static bool sceneLoadPending { get { return pendingScene != null; } }
        public static IEnumerable<GameObject> allObjects { get { return SceneObjects(true).ToList(); } }

        internal static double now;
        internal static int frame;
        internal static bool inEndOfFrame;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<VideoPlayer> videos = new List<VideoPlayer>();
        internal static readonly List<string> screenshots = new List<string>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        static string pendingScene;
        // An async load (LoadSceneAsync) takes effect one frame later than LoadScene, so what the old scene shows while it loads (a loading screen) is drawn once.
        static int loadFrame;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Reset(string persistentDataPath, string streamingAssetsPath)
        {
            foreach (GameObject g in roots.ToArray()) DestroyNow(g);
            roots.Clear(); coroutines.Clear(); videos.Clear(); screenshots.Clear(); toDestroy.Clear(); pendingOps.Clear();
            pendingScene = null; activeSceneName = ""; building = false; inEndOfFrame = false;
            now = 0; frame = 0;
            quitRequested = false; openedUrls.Clear(); exceptions.Clear();
            Application.persistentDataPath = persistentDataPath;
            Application.streamingAssetsPath = streamingAssetsPath;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Directory.CreateDirectory(persistentDataPath);
            PlayerPrefs.Load();
            Input.ResetDevices();
            Resources.cache.Clear();
            Gizmos.wireCubes.Clear();
            Random.InitState(0);
        }

        public static void LoadFirstScene(string name) { LoadNow(name); }

        // A root GameObject kept outside any scene: a template for Instantiate.
        public static GameObject Prefab(string name) { return new GameObject(name, false) { prefabRoot = true }; }

        public static void Frame()
        {
            frame++;
            now += frameTime;
            Input.BeginFrame();
            // Start before the first Update (components added during Start are started too).
            for (bool again = true; again;)
            {
                again = false;
                foreach (MonoBehaviour mb in Behaviours())
                {
                    if (mb.started || !Live(mb)) continue;
                    mb.started = again = true;
                    Send(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in Behaviours()) if (mb.started && Live(mb)) Send(mb, "Update");
            foreach (MonoBehaviour mb in Behaviours()) if (mb.started && Live(mb)) Send(mb, "FixedUpdate");
            foreach (Animator a in SceneObjects(false).SelectMany(g => g.components).OfType<Animator>().ToList())
                if (a.isActiveAndEnabled) Guard(() => a.Tick(frameTime));
            foreach (VideoPlayer v in videos.ToArray()) Guard(v.Tick);
            RunCoroutines(false);
            foreach (MonoBehaviour mb in Behaviours()) if (mb.started && Live(mb)) Send(mb, "LateUpdate");
            // End of frame: screenshots, WaitForEndOfFrame, destroys, pending scene load.
            inEndOfFrame = true;
            foreach (string file in screenshots) Guard(() => ScreenCapture.Write(file));
            screenshots.Clear();
            RunCoroutines(true);
            inEndOfFrame = false;
            ProcessDestroys();
            if (pendingScene != null && frame >= loadFrame) LoadNow(pendingScene);
            Input.EndFrame();
        }

        internal static void Log(string line) { log?.Invoke(line); }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            exceptions.Add(e);
            string where = (e.StackTrace ?? "").Split('\n').FirstOrDefault()?.Trim();
            Log("Exception: " + e.GetType().Name + ": " + e.Message + " " + where);
        }
        static void Guard(Action a) { try { a(); } catch (Exception e) { Report(e); } }

        static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

        // Objects of the scene (and DontDestroyOnLoad) in hierarchy order: roots in creation order, children depth-first.
        internal static IEnumerable<GameObject> SceneObjects(bool includeInactive)
        {
            return roots.ToArray().SelectMany(r => r.Descendants(includeInactive));
        }
        static List<MonoBehaviour> Behaviours()
        {
            return SceneObjects(false).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
        }

        internal static void AddRoot(GameObject g) { if (!g.prefabRoot && !roots.Contains(g)) roots.Add(g); }
        internal static void RemoveRoot(GameObject g) { roots.Remove(g); }

        // Unity messages (Awake, Start, Update, ...), private or public; a Start returning IEnumerator runs as a coroutine.
        internal static void Send(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message);
            if (m == null) return;
            try
            {
                if (m.Invoke(mb, null) is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (Exception e) { Report(e); }
        }
        static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && !building && c.gameObject.activeInHierarchy)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
        }
        internal static void OnActivated(GameObject g) { if (!building) AwakeTree(g); }
        static void AwakeTree(GameObject root)
        {
            foreach (GameObject g in root.Descendants(false).ToList())
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                    if (!mb.awoken && !mb.destroyed && g.activeInHierarchy)
                    {
                        mb.awoken = true;
                        Send(mb, "Awake");
                    }
        }

        static void LoadNow(string name)
        {
            pendingScene = null;
            ProcessDestroys();
            foreach (GameObject g in roots.ToArray()) if (!g.dontDestroy) DestroyNow(g);
            activeSceneName = name;
            var before = new HashSet<GameObject>(roots);
            building = true;
            try { buildScene?.Invoke(name); }
            finally { building = false; }
            foreach (GameObject g in roots.ToArray()) if (!before.Contains(g)) AwakeTree(g);
            foreach (AsyncOperation op in pendingOps) op.isDone = true;
            pendingOps.Clear();
        }
        internal static void RequestLoad(string name, AsyncOperation op)
        {
            pendingScene = name;
            loadFrame = op != null ? frame + 1 : frame;
            if (op != null) pendingOps.Add(op);
        }

        internal static void Destroy(Object o) { if (!Object.IsNull(o) && !toDestroy.Contains(o)) toDestroy.Add(o); }
        static void ProcessDestroys()
        {
            foreach (Object o in toDestroy.ToArray()) DestroyNow(o);
            toDestroy.Clear();
            coroutines.RemoveAll(c => c.done || Object.IsNull(c.owner));
        }
        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                Transform t = g.transform;
                if (t.parentT != null) t.parentT.children.Remove(t); else roots.Remove(g);
                foreach (GameObject d in g.Descendants(true).ToList())
                {
                    d.destroyed = true;
                    foreach (Component c in d.components) c.destroyed = true;
                }
            }
            else if (o is Component c)
            {
                if (c is Transform) return;
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        // Deep clone: components copied member by member, references into the cloned tree remapped.
        internal static GameObject Instantiate(GameObject src, Transform parent, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneNode(src, map);
            foreach (Component c in map.Values.OfType<Component>().ToList())
            {
                if (c is Transform) continue;
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.FieldType.IsValueType) f.SetValue(c, Remap(f.GetValue(c), map));
                c.AfterClone();
            }
            clone.name = src.name + "(Clone)";
            Transform ct = clone.transform;
            if (parent != null)
            {
                ct.parentT = parent;
                parent.children.Add(ct);
            }
            else
            {
                ct.localPosition = src.transform.position;
                ct.localRotation = src.transform.rotation;
                AddRoot(clone);
            }
            if (clone.activeInHierarchy && !building) AwakeTree(clone);
            return clone;
        }
        static GameObject CloneNode(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyFrom(src.transform);
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)c.ShallowClone();
                copy.gameObject = go;
                if (copy is MonoBehaviour mb) mb.awoken = mb.started = false;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CloneNode(child.gameObject, map);
                cc.transform.parentT = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }
        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out object r)) return r;
            if (v is Events.UnityEventBase ev) return ev.CloneFor(map);
            if (v is Array a && a.Rank == 1)
            {
                Type et = a.GetType().GetElementType();
                if (et.IsValueType) return a.Clone();
                Array copy = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            Type vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(vt);
                foreach (object e in (IList)v) copy.Add(Remap(e, map));
                return copy;
            }
            return v;
        }

        // Coroutines: a nested IEnumerator runs at once and its caller waits for it.
        internal static void Step(Coroutine c)
        {
            if (c.done) return;
            c.running = true;
            try
            {
                while (true)
                {
                    if (Object.IsNull(c.owner)) { Kill(c); return; }
                    bool more;
                    try { more = c.routine.MoveNext(); }
                    catch (Exception e) { Report(e); more = false; }
                    if (!more) { Finish(c); return; }
                    object y = c.routine.Current;
                    c.child = null;
                    c.wait = y;
                    c.endOfFrame = false;
                    c.readyFrame = frame + 1;
                    if (y is IEnumerator ie)
                    {
                        var ch = new Coroutine(c.owner, ie) { waiter = c, nested = true };
                        c.child = ch;
                        coroutines.Add(ch);
                        Step(ch);
                        if (ch.done) continue;
                        return;
                    }
                    if (y is Coroutine co)
                    {
                        if (co.done) continue;
                        c.child = co;
                        co.waiter = c;
                        return;
                    }
                    if (y is WaitForSeconds w) c.readyTime = now + w.seconds;
                    else if (y is WaitForEndOfFrame)
                    {
                        c.endOfFrame = true;
                        c.readyFrame = inEndOfFrame ? frame + 1 : frame;
                    }
                    return;
                }
            }
            finally { c.running = false; }
        }
        static void Finish(Coroutine c)
        {
            c.done = true;
            Coroutine w = c.waiter;
            if (w != null && w.child == c && !w.done)
            {
                w.child = null;
                if (!w.running) Step(w);
            }
        }
        internal static void Kill(Coroutine c)
        {
            c.done = true;
            if (c.child != null && c.child.nested) Kill(c.child);
        }
        static bool Ready(Coroutine c, bool endPhase)
        {
            if (c.done || c.child != null || c.running) return false;
            if (endPhase || c.endOfFrame) return endPhase && c.endOfFrame && frame >= c.readyFrame;
            if (frame < c.readyFrame) return false;
            if (c.wait is WaitForSeconds) return now >= c.readyTime - 1e-6;
            if (c.wait is WWW www) return www.isDone;
            if (c.wait is AsyncOperation op) return op.isDone;
            return true;
        }
        static void RunCoroutines(bool endPhase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (Object.IsNull(c.owner) || !c.owner.gameObject.activeInHierarchy) Kill(c);
                else if (Ready(c, endPhase)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        // Runs the routine up to its first yield now; Unity refuses to start one on an inactive object.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            Engine.Step(c);
            return c;
        }
        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal object wait;
        internal Coroutine child, waiter;
        internal bool done, running, nested, endOfFrame;
        internal int readyFrame;
        internal double readyTime;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        public static float deltaTime { get { return Engine.frameTime; } }
        public static float smoothDeltaTime { get { return Engine.frameTime; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Engine.Log("Error: " + message); }
    }
}

namespace UnityEngine.SceneManagement
{

    // Loads take effect at the end of the frame.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName, null); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.RequestLoad(sceneName, op);
            return op;
        }
    }
}
