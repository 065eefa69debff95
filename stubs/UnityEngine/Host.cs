// Stand-in for the game engine's player loop (UnityEngine): the Host drives frames at a fixed step and
// runs the lifecycle callbacks, Invoke, coroutines and deferred Destroy; also Time and Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Host calls for the example program and tests: reset, assets, running frames, errors.</summary>
    public static class Host
    {
        internal sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string name;
            public MethodInfo method;
            public double due;
            public long seq;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static double time;
        internal static int frameCount;
        static long invokeSeq;

        /// <summary>Every logged error or exception (message + first stack line).</summary>
        public static List<string> Errors = new List<string>();

        /// <summary>Drops every object without callbacks and clears time, queues, tweens, joystick, errors and (unless keepPrefs) PlayerPrefs.</summary>
        public static void Reset(string dataPath, bool keepPrefs = false)
        {
            foreach (GameObject go in objects) go.destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            pendingDestroy.Clear();
            invokes.Clear();
            coroutines.Clear();
            Physics.pairs.Clear();
            time = 0;
            frameCount = 0;
            Time.deltaTime = 0;
            Screen.width = 1080;
            Screen.height = 1920;
            Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = dataPath;
            PlayerPrefs.Load(!keepPrefs);
            DG.Tweening.DOTween.Clear();
            CnControls.CnInputManager.Axes.Clear();
            Errors.Clear();
        }

        /// <summary>Marks go and its subtree as assets (prefabs): no callbacks, not in the loop.</summary>
        public static void MarkAsset(GameObject go)
        {
            go.isAsset = true;
            foreach (Transform c in go.transform.children) MarkAsset(c.gameObject);
        }

        /// <summary>Runs frames at a fixed step for the given time.</summary>
        public static void Run(float seconds, float step = 1f / 30f)
        {
            int n = (int)Math.Round(seconds / step);
            for (int i = 0; i < n; i++) Frame(step);
        }

        /// <summary>Live scene root objects in creation order.</summary>
        public static List<GameObject> Roots() =>
            objects.Where(g => !g.destroyed && !g.isAsset && g.transform.parent == null).ToList();

        /// <summary>Live (non-asset, not destroyed) components of T in creation order.</summary>
        public static IEnumerable<T> All<T>() where T : Component =>
            components.OfType<T>().Where(c => !c.destroyed && !c.gameObject.isAsset).ToList();

        /// <summary>One frame: Start, Update, coroutines, Invokes, tweens, triggers, LateUpdate, Destroys.</summary>
        public static void Frame(float step)
        {
            time += step;
            Time.deltaTime = step;
            frameCount++;

            bool any = true;
            while (any)
            {
                any = false;
                foreach (Component c in components.ToArray())
                {
                    if (c.started || !c.awoken || !(c is MonoBehaviour) || !c.IsEnabled || !c.IsLive) continue;
                    c.started = true;
                    any = true;
                    Call(c, Callbacks.Start);
                }
            }

            RunPhase(Callbacks.Update);

            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.frame < frameCount && time >= co.due - 1e-6) Step(co);
            }
            coroutines.RemoveAll(co => co.done);

            var due = invokes.Where(i => time >= i.due - 1e-6).OrderBy(i => i.due).ThenBy(i => i.seq).ToList();
            foreach (InvokeEntry i in due)
            {
                invokes.Remove(i);
                if (!i.owner.destroyed) Invoke(i.owner, i.method, null);
            }

            Safe(() => DG.Tweening.DOTween.Update(step));
            // Triggers are handled after Update here, whereas Unity runs its physics step and the
            // OnTrigger messages in the fixed-step phase that comes before Update.
            Safe(Physics.TriggerPass);
            RunPhase(Callbacks.LateUpdate);
            ApplyDestroys();
        }

        static void RunPhase(int which)
        {
            foreach (Component c in components.ToArray())
            {
                if (c.started && c.IsEnabled && c.IsLive) Call(c, which);
            }
        }

        static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Calls a lifecycle callback of a MonoBehaviour if its type has one.</summary>
        internal static void Call(Component c, int which, object arg = null)
        {
            if (!(c is MonoBehaviour)) return;
            MethodInfo m = Callbacks.Get(c.GetType())[which];
            if (m != null) Invoke(c, m, arg == null ? null : new[] { arg });
        }

        static void Invoke(Component c, MethodInfo m, object[] args)
        {
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Awake (once) then OnEnable if enabled.</summary>
        internal static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, Callbacks.Awake);
            }
            if (!c.enabledLive && c.IsEnabled && c.IsLive)
            {
                c.enabledLive = true;
                Call(c, Callbacks.OnEnable);
            }
        }

        internal static void Disable(Component c)
        {
            c.enabledLive = false;
            Call(c, Callbacks.OnDisable);
        }

        /// <summary>Runs activation or deactivation callbacks if go's activeInHierarchy changed from was.</summary>
        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (go.isAsset || was == go.activeInHierarchy) return;
            if (was) Deactivate(go);
            else Activate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (go.activeInHierarchy && !c.destroyed) Wake(c);
            }
            foreach (Transform t in go.transform.children.ToArray())
            {
                if (t.gameObject.m_active) Activate(t.gameObject);
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.enabledLive) Disable(c);
                coroutines.ForEach(co => { if (co.owner == c) co.done = true; });
            }
            foreach (Transform t in go.transform.children.ToArray())
            {
                if (t.gameObject.m_active) Deactivate(t.gameObject);
            }
        }

        /// <summary>Wakes a fresh copy's hierarchy if it is live.</summary>
        internal static void WakeCopy(GameObject go)
        {
            if (!go.isAsset && go.activeInHierarchy) Activate(go);
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float delay)
        {
            MethodInfo m = Callbacks.Find(owner.GetType(), name, Type.EmptyTypes);
            if (m == null)
            {
                Debug.LogError($"Trying to Invoke method: {owner.GetType().Name}.{name} couldn't be called.");
                return;
            }
            invokes.Add(new InvokeEntry { owner = owner, name = name, method = m, due = time + delay, seq = invokeSeq++ });
        }

        /// <summary>Advances a coroutine to its next yield.</summary>
        internal static void Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                co.done = true;
                Debug.LogException(e);
                return;
            }
            co.frame = frameCount;
            // Only WaitForSeconds delays by time here. Any other yielded value, including a nested
            // IEnumerator or a Coroutine, resumes on the next frame, whereas Unity waits for a
            // yielded coroutine or IEnumerator to finish.
            co.due = time + (co.routine.Current is WaitForSeconds w ? w.seconds : 0);
        }

        static void ApplyDestroys()
        {
            for (int i = 0; i < pendingDestroy.Count; i++)
            {
                Object o = pendingDestroy[i];
                if (o.destroyed) continue;
                if (o is GameObject go)
                {
                    DestroyTree(go);
                    go.transform.Detach();
                }
                else if (o is Component c && !(c is Transform))
                {
                    DestroyComponent(c);
                    c.gameObject.components.Remove(c);
                }
                else if (!(o is Component))
                {
                    o.destroyed = true;
                }
            }
            pendingDestroy.Clear();
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            foreach (Transform t in go.transform.children.ToArray()) DestroyTree(t.gameObject);
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.enabledLive) Disable(c);
            if (c.awoken) Call(c, Callbacks.OnDestroy);
            c.destroyed = true;
            invokes.RemoveAll(i => i.owner == c);
            coroutines.ForEach(co => { if (co.owner == c) co.done = true; });
        }
    }

    /// <summary>Per-type cache of the lifecycle methods (private ones included).</summary>
    internal static class Callbacks
    {
        /// <summary>
        /// This loop never sends FixedUpdate, the OnCollision messages or OnApplicationQuit, unlike
        /// Unity, which calls them on any MonoBehaviour that declares them.
        /// </summary>
        public const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, LateUpdate = 4, OnDisable = 5, OnDestroy = 6,
            OnTriggerEnter = 7, OnTriggerExit = 8, OnTriggerEnter2D = 9, OnTriggerExit2D = 10;

        static readonly string[] names = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy",
            "OnTriggerEnter", "OnTriggerExit", "OnTriggerEnter2D", "OnTriggerExit2D" };

        static readonly Dictionary<Type, MethodInfo[]> cache = new Dictionary<Type, MethodInfo[]>();

        public static MethodInfo[] Get(Type t)
        {
            if (cache.TryGetValue(t, out MethodInfo[] ms)) return ms;
            ms = new MethodInfo[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                Type p = i >= OnTriggerEnter2D ? typeof(Collider2D) : i >= OnTriggerEnter ? typeof(Collider) : null;
                ms[i] = Find(t, names[i], p == null ? Type.EmptyTypes : new[] { p });
            }
            return cache[t] = ms;
        }

        /// <summary>Most derived instance method with that name and parameters, any visibility.</summary>
        public static MethodInfo Find(Type t, string name, Type[] args)
        {
            const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, f, null, args, null);
                if (m != null) return m;
            }
            return null;
        }

        public static bool Has(Type t, int which) => Get(t)[which] != null;
    }

    /// <summary>Loop time.</summary>
    public static class Time
    {
        public static float time => (float)Host.time;
        public static float deltaTime { get; internal set; }
    }

    /// <summary>Logging: errors and exceptions go to Host.Errors; nothing is printed.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
        }

        public static void LogError(object message)
        {
            var frame = new System.Diagnostics.StackTrace(1, false).GetFrame(0)?.GetMethod();
            Host.Errors.Add($"{message} | at {frame?.DeclaringType?.Name}.{frame?.Name}");
        }

        public static void LogException(Exception exception)
        {
            string first = exception.StackTrace?.Split('\n')[0].Trim() ?? "";
            Host.Errors.Add($"{exception.GetType().Name}: {exception.Message} | {first}");
        }
    }
}
