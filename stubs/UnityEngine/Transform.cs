// Stands in for Unity (UnityEngine): Transform, the parent/child tree. Positions add up through the
// parents (translation only); rotation and scale are held.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTr;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => parentTr == null ? localPosition : parentTr.position + localPosition;
            set => localPosition = parentTr == null ? value : value - parentTr.position;
        }
        public Vector3 InverseTransformPoint(Vector3 p) => p - position;
        public Vector3 TransformPoint(Vector3 p) => position + p;

        public Transform parent { get => parentTr; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>Moves the subtree; the scene membership follows the new parent, with the lifecycle of that change.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 wp = position;
            EngineHost.ChangeHierarchy(go, () => Attach(p));
            if (worldPositionStays) position = wp;
        }
        internal void Attach(Transform p)
        {
            if (parentTr != null) parentTr.children.Remove(this);
            else EngineHost.roots.Remove(go);
            parentTr = p;
            if (p != null) { p.children.Add(this); SetScene(p.go.inScene); }
            else if (go.inScene) EngineHost.roots.Add(go);
        }
        internal void SetScene(bool scene)
        {
            go.inScene = scene;
            foreach (Transform c in children) c.SetScene(scene);
        }

        /// <summary>A child by name, or a path "a/b" through children (inactive ones too).</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
