// Stand-in for the Unity engine (UnityEngine.dll): the player loop, time, logging and the scene manager.
// Not Unity's code. Message methods (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable,
// OnDestroy, OnApplicationQuit) are found by name, private ones included, and called in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Stand-in only: what Unity's player does each frame. The host program calls Frame or Run.</summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> Live = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;
        static float fixedTimeLeft;

        /// <summary>Exceptions thrown by the game's message methods and coroutines, logged as Unity does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static void Register(GameObject go)
        {
            go.inScene = true;
            Live.Add(go);
        }

        internal static void MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            go.inScene = false;
            Live.Remove(go);
            foreach (Transform child in go.transform.children) MakePrefab(child.gameObject);
        }

        internal static void Awaken(GameObject go)
        {
            if (loading || !go.inScene || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList()) Awaken(c);
            foreach (Transform child in go.transform.children.ToList()) Awaken(child.gameObject);
        }

        internal static void Awaken(Component c)
        {
            if (loading || !(c is Behaviour b) || b.destroyed) return;
            if (!b.awakened)
            {
                b.awakened = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
                if (b.awakened && b.enabled) Send(b, "OnDisable");
            coroutines.RemoveAll(co => co.owner.gameObject == go);
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = found;
        }

        internal static void Send(Behaviour b, string message)
        {
            MethodInfo m = Find(b.GetType(), message);
            if (m == null) return;
            try
            {
                object result = m.Invoke(b, null);
                if (result is IEnumerator routine && b is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        /// <summary>Stand-in only: logs an exception thrown by the game's code, as Unity does, and goes on.</summary>
        public static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static void Step(Coroutine co)
        {
            co.frame = Time.frameCount;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; return; }
                if (!moved)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                // Any yielded value other than an IEnumerator, such as a Coroutine or a wait
                // instruction, resumes on the next frame here. Unity waits for a yielded Coroutine
                // to finish and honours wait instructions such as WaitForSeconds.
                if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                return;
            }
        }

        internal static void ScheduleDestroy(Object obj, float time)
        {
            destroys.Add(new KeyValuePair<Object, float>(obj, time));
        }

        /// <summary>
        /// As Unity does, every component hears OnDisable and OnDestroy while all of them still
        /// exist; only then are they gone.
        /// </summary>
        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                List<Component> components = go.components.ToList();
                bool active = go.activeInHierarchy;
                foreach (Component c in components) Notify(c, active, "OnDisable");
                foreach (Component c in components) Notify(c, true, "OnDestroy");
                foreach (Component c in components) Gone(c);
                go.destroyed = true;
                go.transform.SetParentRaw(null);
                if (go.inScene) Live.Remove(go);
                go.inScene = false;
            }
            else if (o is Component c && !(c is Transform))
            {
                Notify(c, c.gameObject.activeInHierarchy, "OnDisable");
                Notify(c, true, "OnDestroy");
                Gone(c);
                c.gameObject.components.Remove(c);
            }
        }

        static void Notify(Component c, bool active, string message)
        {
            if (c is Behaviour b && b.awakened && c.gameObject.inScene && active && (b.enabled || message == "OnDestroy"))
                Send(b, message);
        }

        static void Gone(Component c)
        {
            c.destroyed = true;
            coroutines.RemoveAll(co => co.owner == (object)c);
        }

        static List<Behaviour> Behaviours()
        {
            return Live.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToList()).OfType<Behaviour>().ToList();
        }

        static void SendAll(List<Behaviour> all, string message)
        {
            foreach (Behaviour b in all)
                if (!b.destroyed && b.started && b.isActiveAndEnabled) Send(b, message);
        }

        /// <summary>One frame of game time: Start, FixedUpdate, Update, coroutines, LateUpdate, destroys.</summary>
        public static void Frame()
        {
            if (SceneManager.pending != null) LoadNow();
            Time.frameCount++;
            // Every frame lasts exactly one fixedDeltaTime of game time scaled by timeScale,
            // whatever the wall clock does. Unity's deltaTime follows real frame duration. So here
            // FixedUpdate runs exactly once per frame at timeScale 1, twice at 2 and never at 0.
            Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            List<Behaviour> all = Behaviours();
            foreach (Behaviour b in all)
                if (!b.destroyed && b.awakened && !b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            all = Behaviours();
            for (fixedTimeLeft += Time.deltaTime; fixedTimeLeft >= Time.fixedDeltaTime * 0.999f; fixedTimeLeft -= Time.fixedDeltaTime)
                SendAll(all, "FixedUpdate");
            SendAll(all, "Update");
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else if (co.frame != Time.frameCount) Step(co);
            }
            coroutines.RemoveAll(co => co.done);
            SendAll(Behaviours(), "LateUpdate");
            foreach (var d in destroys.ToList())
                if (d.Value <= Time.time)
                {
                    destroys.Remove(d);
                    DestroyNow(d.Key);
                }
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given seconds of game time (at least one frame).</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / Time.fixedDeltaTime));
            for (int i = 0; i < frames && !Application.isQuitting; i++) Frame();
        }

        static void LoadNow()
        {
            string name = SceneManager.pending;
            SceneManager.pending = null;
            foreach (GameObject go in Live.Where(g => g.transform._parent == null).ToList()) DestroyNow(go);
            coroutines.Clear();
            destroys.Clear();
            SceneManager.active = new Scene(name);
            loading = true;
            try { SceneManager.Builder?.Invoke(name); }
            finally { loading = false; }
            foreach (GameObject go in Live.Where(g => g.transform._parent == null).ToList()) Awaken(go);
        }

        internal static void Quit()
        {
            foreach (Behaviour b in Behaviours()) Send(b, "OnApplicationQuit");
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        /// <summary>The fixed step of a frame, in game seconds.</summary>
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>Stand-in only: where logged lines go; the console unless the host program sets it.</summary>
        public static Action<string> Output = Console.WriteLine;

        public static void Log(object message) { Output?.Invoke(message == null ? "Null" : message.ToString()); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string _name;

        internal Scene(string name) { _name = name; }

        public string name { get { return _name; } }

        public bool IsValid() { return _name != null; }
    }

    public static class SceneManager
    {
        internal static string pending;
        internal static Scene active;

        /// <summary>Stand-in only: builds a scene by its name, as the editor's scene file would.</summary>
        public static Action<string> Builder { get; set; }

        /// <summary>
        /// Until a scene is loaded, this gives a default, invalid Scene. In Unity, a running player
        /// always has a valid active scene.
        /// </summary>
        public static Scene GetActiveScene() { return active; }

        /// <summary>Loads at the start of the next frame: every object is destroyed and the builder runs again.</summary>
        public static void LoadScene(string sceneName) { pending = sceneName; }

        /// <summary>
        /// Does nothing and returns a new operation. Unity unloads the scene and destroys its
        /// objects.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return new AsyncOperation(); }
    }
}
