// Stands in for Unity (UnityEngine): the engine's player loop. EngineHost is the host side (not a Unity
// name) that the example and the tests drive: it runs frames at a fixed frame time and forgets all
// objects on Reset. LaterFrames (not a Unity name either) lets the other stand-ins answer on later
// frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal sealed class Pending
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double at;
            internal bool done;
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        static readonly List<Object> destroyQueue = new List<Object>();
        internal static double now;
        internal static float deltaTime = 1f / 30;
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        /// <summary>Seconds per frame (default 1/30).</summary>
        public static float FrameTime { get; set; } = 1f / 30;
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; set; }
        public static int FrameCount { get; private set; }

        /// <summary>The scene's root objects, in order.</summary>
        public static List<GameObject> RootObjects() => new List<GameObject>(roots);

        /// <summary>Runs frames for the given seconds (at least one frame when seconds > 0).</summary>
        public static void Step(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < n; i++) RunFrame();
        }

        /// <summary>One frame: Start, Update, Invokes, coroutines, LateUpdate, then the destroys of the frame.</summary>
        public static void RunFrame()
        {
            FrameCount++;
            deltaTime = FrameTime;
            now += deltaTime;
            Input.BeginFrame();

            // Start before the first Update; objects made by a Start get theirs in the same pass.
            for (bool more = true; more;)
            {
                more = false;
                foreach (Component c in Active())
                    if (!c.started && c.enableCalled && !c.destroyed && c.go.activeInHierarchy)
                    {
                        c.started = more = true;
                        if (Call(c, "Start") is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
                    }
            }
            List<Component> live = Active().Where(c => c.started).ToList();
            foreach (Component c in live) if (c.enableCalled && !c.destroyed) Call(c, "Update");

            foreach (Pending p in invokes.ToArray())
            {
                if (p.done || now + 1e-6 < p.at) continue;
                if (p.owner == null) { p.done = true; continue; }
                p.done = true;
                MethodInfo m = FindMethod(p.owner.GetType(), p.method, false);
                if (m == null) Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.method + " couldn't be called.");
                else Invoke(m, p.owner, null);
            }
            invokes.RemoveAll(p => p.done);

            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || FrameCount <= co.waitFrame) continue;
                if (co.waitFor != null) { if (!co.waitFor.done) continue; co.waitFor = null; }
                else if (now + 1e-6 < co.waitUntil) continue;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);

            foreach (Component c in live) if (c.enableCalled && !c.destroyed) Call(c, "LateUpdate");

            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        /// <summary>The app goes to the background and comes back: OnApplicationPause(true), then (false), to the live behaviours.</summary>
        public static void PauseAndResume()
        {
            foreach (bool paused in new[] { true, false })
                foreach (Component c in Active())
                {
                    MethodInfo m = c.enableCalled && !c.destroyed ? FindMethod(c.GetType(), "OnApplicationPause", true) : null;
                    if (m != null && m.GetParameters().Length == 1) Invoke(m, c, new object[] { paused });
                }
        }

        /// <summary>Forgets every object, coroutine, Invoke and loaded prefab; time starts again at 0.</summary>
        public static void Reset()
        {
            foreach (GameObject g in roots) MarkDestroyed(g);
            roots.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            Serializer.prefabs.Clear();
            now = 0;
            deltaTime = FrameTime;
            FrameCount = 0;
            QuitRequested = false;
            Input.Clear();
            PlayerPrefs.Unload();
        }

        // ---- lifecycle ----

        /// <summary>Components of the active scene objects, depth first.</summary>
        static List<Component> Active()
        {
            var list = new List<Component>();
            foreach (GameObject g in roots.ToArray()) if (g.m_Active) CollectActive(g, list);
            return list;
        }
        static void CollectActive(GameObject g, List<Component> list)
        {
            list.AddRange(g.components);
            foreach (Transform t in g.transform.children) if (t.go.m_Active) CollectActive(t.go, list);
        }

        internal static List<Object> FindAll(Type type)
        {
            var list = new List<Object>();
            foreach (GameObject g in roots.ToArray())
                if (g.m_Active) Walk(g, g2 =>
                {
                    if (type.IsInstanceOfType(g2)) list.Add(g2);
                    foreach (Component c in g2.components) if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
                });
            return list;
        }
        static void Walk(GameObject g, Action<GameObject> act)
        {
            act(g);
            foreach (Transform t in g.transform.children) if (t.go.m_Active) Walk(t.go, act);
        }

        /// <summary>Applies a change and runs the lifecycle if it changed activeInHierarchy.</summary>
        internal static void ChangeHierarchy(GameObject g, Action change)
        {
            bool was = g.activeInHierarchy;
            change();
            bool now = g.activeInHierarchy;
            if (!was && now) Activate(g);
            else if (was && !now) Deactivate(g);
        }
        /// <summary>Awake (first time) then OnEnable, component by component, parents first.</summary>
        internal static void Activate(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (!g.activeInHierarchy) return;
                Wake(c);
            }
            foreach (Transform t in g.transform.children.ToArray())
                if (t.go.m_Active && g.activeInHierarchy) Activate(t.go);
        }
        internal static void Wake(Component c)
        {
            if (c.destroyed || c.go == null) return;
            if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
            if (c.IsEnabled && !c.enableCalled && !c.destroyed && c.go.activeInHierarchy) { c.enableCalled = true; Call(c, "OnEnable"); }
        }
        /// <summary>OnDisable and, as in Unity, the coroutines of the deactivated object stop.</summary>
        internal static void Deactivate(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                Sleep(c);
                StopCoroutines(c);
            }
            foreach (Transform t in g.transform.children.ToArray()) if (t.go.m_Active) Deactivate(t.go);
        }
        internal static void Sleep(Component c)
        {
            if (!c.enableCalled) return;
            c.enableCalled = false;
            Call(c, "OnDisable");
        }
        internal static void StopCoroutines(Component c)
        {
            foreach (Coroutine co in coroutines) if (co.owner == (object)c) co.done = true;
        }

        // ---- destroy ----

        internal static void DestroyLater(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (o is GameObject g) { if (g.destroyPending) return; g.destroyPending = true; }
            if (!destroyQueue.Contains(o)) destroyQueue.Add(o);
        }
        /// <summary>OnDisable, OnDestroy (of awoken components), then detached and == null.</summary>
        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) Deactivate(g);
                CallDestroy(g);
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
                roots.Remove(g);
                MarkDestroyed(g);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (o is Component c)
            {
                Sleep(c);
                StopCoroutines(c);
                if (c.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                c.go.components.Remove(c);
                invokes.RemoveAll(p => p.owner == (object)c);
            }
            else o.destroyed = true;
        }
        static void CallDestroy(GameObject g)
        {
            foreach (Component c in g.components.ToArray()) { StopCoroutines(c); if (c.awoken && !c.destroyed) Call(c, "OnDestroy"); }
            foreach (Transform t in g.transform.children.ToArray()) CallDestroy(t.go);
        }
        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
            invokes.RemoveAll(p => p.owner != null && p.owner.go == g);
            foreach (Transform t in g.transform.children) MarkDestroyed(t.go);
        }

        // ---- coroutines ----

        /// <summary>Runs the coroutine to its next yield: null waits a frame, WaitForSeconds the scaled time,
        /// an IEnumerator runs nested, a Coroutine is waited for.</summary>
        internal static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { LogException(ex); co.done = true; return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.done = true;
                    // A coroutine waiting for this one goes on in the same frame.
                    foreach (Coroutine waiter in coroutines.ToArray())
                        if (waiter.waitFor == co && !waiter.done && FrameCount > waiter.waitFrame) { waiter.waitFor = null; Advance(waiter); }
                    return;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitFrame = FrameCount;
                co.waitUntil = y is WaitForSeconds w ? now + w.seconds : 0;
                co.waitFor = y as Coroutine;
                return;
            }
        }

        // ---- reflection ----

        /// <summary>A method by name on the type or its bases, private too; Unity's messages take no argument
        /// (or one, where allowed).</summary>
        internal static MethodInfo FindMethod(Type type, string name, bool allowArg)
        {
            var key = (type, name, allowArg);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethod && (m.GetParameters().Length == 0 || allowArg && m.GetParameters().Length == 1))
                    {
                        found = m;
                        if (m.GetParameters().Length == 0) break;
                    }
            return methods[key] = found;
        }
        static object Call(Component c, string name)
        {
            MethodInfo m = FindMethod(c.GetType(), name, false);
            return m == null ? null : Invoke(m, c, null);
        }
        /// <summary>Invokes; an exception is logged as Unity's console does, and the caller goes on.</summary>
        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException ex) { LogException(ex.InnerException ?? ex); }
            return null;
        }
        internal static void LogException(Exception ex) => Console.WriteLine(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
    }

    /// <summary>Runs a library stand-in's answers on the following frames, one a frame, as the real library
    /// answers asynchronously. It lives on a root object named after the library, destroyed with the last answer.</summary>
    internal sealed class LaterFrames : MonoBehaviour
    {
        internal static void Run(string name, params Action[] steps)
        {
            LaterFrames frames = new GameObject(name).AddComponent<LaterFrames>();
            frames.StartCoroutine(frames.Play(steps));
        }

        IEnumerator Play(Action[] steps)
        {
            for (int i = 0; i < steps.Length; i++)
            {
                yield return null;
                if (i == steps.Length - 1) Destroy(gameObject);
                steps[i]();
            }
        }
    }
}
