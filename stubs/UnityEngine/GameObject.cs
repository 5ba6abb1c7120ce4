// Stand-in for UnityEngine.GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeSelf_ = true, asset, ddol;
        /// <summary>
        /// Any string is accepted here; Unity throws when a tag that is not defined in the tag
        /// manager is assigned.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any number is kept here; Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer;

        public GameObject(string name) : this(name, false, new Transform()) { }

        // asset: made outside the scene (prefab loader, Instantiate before the copy is complete).
        internal GameObject(string name, bool asset, Transform t)
        {
            this.name = name;
            this.asset = asset;
            Attach(t);
            if (!asset) Host.objects.Add(this);
        }

        internal Component Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            return c;
        }

        public Transform transform => (Transform)comps[0];
        public bool activeSelf => activeSelf_;
        public bool activeInHierarchy => activeSelf_ && (transform.parent_ == null || transform.parent_.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf_ == value) return;
            activeSelf_ = value;
            Host.Refresh(this);
        }

        // This object and its descendants, depth first (a snapshot).
        internal List<GameObject> Tree()
        {
            var l = new List<GameObject>();
            Walk(l);
            return l;
        }
        void Walk(List<GameObject> l)
        {
            l.Add(this);
            foreach (var c in transform.children) c.gameObject.Walk(l);
        }

        public Component GetComponent(Type t)
        {
            foreach (var c in comps) if (t.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in comps) if (c is T t && !c.destroyed) l.Add(t);
            return l.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            foreach (var g in Tree())
                if (includeInactive || g.activeInHierarchy) l.AddRange(g.GetComponents<T>());
            return l.ToArray();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = Add(t);
            if (c is Behaviour b && !asset)
            {
                Host.behaviours.Add(b);
                Host.Sync(b);
            }
            return c;
        }

        // Adds without life cycle; a RectTransform replaces the Transform.
        internal Component Add(Type t)
        {
            if (!typeof(Transform).IsAssignableFrom(t)) return Attach((Component)Activator.CreateInstance(t, true));
            if (t == typeof(RectTransform) && !(transform is RectTransform))
            {
                var o = transform;
                var n = new RectTransform { go = this, lp = o.lp, lr = o.lr, ls = o.ls, parent_ = o.parent_, children = o.children };
                foreach (var ch in n.children) ch.parent_ = n;
                if (o.parent_ != null) o.parent_.children[o.parent_.children.IndexOf(o)] = n;
                comps[0] = n;
                o.destroyed = true;
            }
            return transform;
        }

        /// <summary>
        /// Compares the whole name only; Unity's Find also accepts a slash-separated path through
        /// the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var g in Host.objects)
                if (!g.destroyed && !g.asset && g.name == name && g.activeInHierarchy) return g;
            return null;
        }
    }
}
