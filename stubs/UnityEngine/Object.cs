// Stand-in for the game engine's object model (UnityEngine): Object, GameObject, Component, Behaviour,
// MonoBehaviour (Invoke, coroutines), ScriptableObject and the attributes the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of every engine object; a destroyed one equals null and tests false.</summary>
    public class Object
    {
        internal string m_name = "";
        internal bool destroyed;
        internal readonly long uid = nextUid++;
        static long nextUid;

        public virtual string name { get => m_name; set => m_name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is Object u ? this == u : o is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>Copies a GameObject hierarchy (or a component's one, returning the copy's matching component).</summary>
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);

        /// <summary>Copy placed under parent, keeping its local position/rotation/scale.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);

        /// <summary>Destroys at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) Host.pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target) { }
    }

    /// <summary>Scene object: a named node with components and a transform.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_transform;
        internal bool m_active = true;
        internal bool isAsset;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            m_name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Init(rect ? typeof(RectTransform) : typeof(Transform));
            foreach (Type t in components)
            {
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
            }
        }

        internal GameObject(string name, Type transformType)
        {
            m_name = name;
            Init(transformType);
        }

        void Init(Type transformType)
        {
            Host.objects.Add(this);
            m_transform = (Transform)Activator.CreateInstance(transformType, true);
            Attach(m_transform);
        }

        internal void Attach(Component c)
        {
            c.m_go = this;
            components.Add(c);
            Host.components.Add(c);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_active;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.parentInternal)
                {
                    if (!t.m_go.m_active) return false;
                }
                return true;
            }
        }

        public bool CompareTag(string t) => tag == t;

        /// <summary>Activates or deactivates; runs OnEnable/OnDisable when the hierarchy state changes.</summary>
        public void SetActive(bool value)
        {
            if (m_active == value || destroyed) return;
            bool was = activeInHierarchy;
            m_active = value;
            Host.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds a component (a RectTransform replaces the Transform); wakes it if the object is live.</summary>
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (m_transform is RectTransform) return m_transform;
                var rt = new RectTransform();
                rt.TakeOver(m_transform);
                components[components.IndexOf(m_transform)] = rt;
                rt.m_go = this;
                Host.components.Add(rt);
                m_transform.destroyed = true;
                m_transform = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            c.OnAdded();
            if (!isAsset && activeInHierarchy) Host.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed) return t;
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed) list.Add(t);
            }
            return list.ToArray();
        }
    }

    /// <summary>Part attached to a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject m_go;
        internal bool awoken;
        internal bool started;
        internal bool enabledLive;

        public GameObject gameObject => m_go;
        public Transform transform => m_go.m_transform;
        public override string name { get => m_go.name; set => m_go.name = value; }
        public string tag => m_go.tag;

        public bool CompareTag(string t) => m_go.tag == t;
        public T GetComponent<T>() => m_go.GetComponent<T>();
        public T[] GetComponents<T>() => m_go.GetComponents<T>();

        /// <summary>Whether this component counts as enabled (Behaviour, Collider, Renderer override).</summary>
        internal virtual bool IsEnabled => true;

        /// <summary>Hook run by AddComponent after attaching (not for copies).</summary>
        internal virtual void OnAdded() { }

        /// <summary>Live: on a non-asset object active in the hierarchy, not destroyed.</summary>
        internal bool IsLive => !destroyed && !m_go.isAsset && m_go.activeInHierarchy;
    }

    /// <summary>Component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        internal override bool IsEnabled => m_Enabled;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (value && IsLive && awoken) Host.Wake(this);
                else if (!value && enabledLive) Host.Disable(this);
            }
        }
    }

    /// <summary>Base of game scripts: lifecycle callbacks, Invoke and coroutines.</summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Calls the named method after delay seconds (even while inactive).</summary>
        public void Invoke(string methodName, float time) => Host.AddInvoke(this, methodName, time);

        public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => i.owner == this && i.name == methodName);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!IsLive)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, routine = routine };
            Host.Step(co);
            if (!co.done) Host.coroutines.Add(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }
    }

    /// <summary>Handle of a running coroutine.</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double due;
        internal int frame;
        internal bool done;
    }

    /// <summary>Coroutine wait of a number of seconds of loop time.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Data asset object.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header) { this.header = header; }
    }
}
