// Stands in for Unity (UnityEngine): GameObject with its components, activation, tags and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        /// <summary>True while the object belongs to the scene (prefabs and objects being loaded do not).</summary>
        internal bool inScene;
        internal bool destroyPending;
        readonly Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool scene)
        {
            this.name = name;
            tr = new Transform { go = this };
            components.Add(tr);
            if (scene) { inScene = true; EngineHost.roots.Add(this); }
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is kept as the tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && inScene && !destroyed && (tr.parent == null || tr.parent.go.activeInHierarchy);
        /// <summary>Active along the parents, whether or not the object is in the scene.</summary>
        internal bool ActiveChain => m_Active && (tr.parent == null || tr.parent.go.ActiveChain);

        /// <summary>Runs Awake/OnEnable or OnDisable for the subtree when activeInHierarchy changes.</summary>
        public void SetActive(bool value)
        {
            if (m_Active == value || destroyed) return;
            EngineHost.ChangeHierarchy(this, () => m_Active = value);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        /// <summary>Adds the RequireComponent types first; Awake/OnEnable run at once on an active object.</summary>
        public Component AddComponent(Type type)
        {
            int first = components.Count;
            Component c = AddRaw(type, null);
            if (activeInHierarchy)
                foreach (Component added in components.Skip(first).ToArray()) EngineHost.Wake(added);
            return c;
        }
        internal Component AddRaw(Type type, HashSet<Component> auto)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type0) == null)
                {
                    Component added = AddRaw(rc.m_Type0, auto);
                    auto?.Add(added);
                }
            if (type == typeof(Transform)) return tr;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        /// <summary>Depth first, this object first; inactive objects only with includeInactive.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || ActiveChain) Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, List<T> list, bool includeInactive)
        {
            foreach (Component c in g.components) if (c is T t && !c.destroyed) list.Add(t);
            foreach (Transform ch in g.tr.children)
                if (includeInactive || ch.go.m_Active) Collect(ch.go, list, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; t != null; t = t.parent)
            {
                if (!t.go.ActiveChain) continue;
                object c = t.go.GetComponent(typeof(T));
                if (c != null) return (T)c;
            }
            return default;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => EngineHost.FindAll(typeof(GameObject)).Cast<GameObject>().Where(g => g.tag == tag).ToArray();

        /// <summary>Calls the method by name (private too) on every component of an active object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            // A message that no component has a method for is dropped silently in this stub,
            // unlike Unity, whose default options log an error that the message has no receiver.
            foreach (Component c in components.ToArray())
            {
                if (c.destroyed) continue;
                MethodInfo m = EngineHost.FindMethod(c.GetType(), methodName, true);
                if (m == null) continue;
                object[] args = null;
                if (m.GetParameters().Length == 1)
                {
                    Type pt = m.GetParameters()[0].ParameterType;
                    args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
                }
                EngineHost.Invoke(m, c, args);
            }
        }
    }
}
