// Stand-in for UnityEngine.Object: Unity's null rules, Destroy, Instantiate (hierarchy clone), Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string objName;
        internal bool destroyed;

        public virtual string name { get => objName; set => objName = value; }

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = !Alive(a), bn = !Alive(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        /// <summary>
        /// Compares reference identity only; Unity's Equals applies the same rule as ==, so there a
        /// destroyed object equals null.
        /// </summary>
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object o, float t = 0f)
        {
            if (o) Host.destroyQueue.Add((o, Time.time + t));
        }
        public static void DestroyImmediate(Object o) => Host.DestroyNow(o);

        public static void DontDestroyOnLoad(Object o)
        {
            var g = o as GameObject ?? (o as Component)?.gameObject;
            // Marks the root of the hierarchy even when given a child; Unity logs a warning that
            // DontDestroyOnLoad works only for root objects.
            if (g) g.transform.root.gameObject.ddol = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            var all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var l = new List<T>();
            foreach (var g in Host.objects)
            {
                if (g.destroyed || g.asset || !g.activeInHierarchy) continue;
                if (g is T gt) l.Add(gt);
                foreach (var c in g.comps) if (c is T ct && !c.destroyed) l.Add(ct);
            }
            return l.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null, default);

        static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // Fields are copied shallowly here, so reference-type values are shared with the
                // original; Unity clones such an object through its serialized data.
                var o = (Object)original.MemberwiseClone();
                o.name = original.name + "(Clone)";
                return o;
            }
            // The copy is built as an asset (no life cycle), fields copied and re-pointed, then made live.
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(src, map);
            root.name = src.name + "(Clone)";
            foreach (var kv in new List<KeyValuePair<object, object>>(map))
                if (kv.Key is Component c) CopyFields(c, (Component)kv.Value, map);
            if (parent != null) root.transform.SetParent(parent, false);
            if (pos.HasValue) { root.transform.position = pos.Value; root.transform.rotation = rot; }
            foreach (var g in root.Tree())
            {
                g.asset = false;
                Host.objects.Add(g);
                foreach (var c in g.comps) if (c is Behaviour b) Host.behaviours.Add(b);
            }
            Host.Refresh(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject s, Dictionary<object, object> map)
        {
            var g = new GameObject(s.name, true, s.transform is RectTransform ? new RectTransform() : new Transform())
                { activeSelf_ = s.activeSelf_, tag = s.tag, layer = s.layer };
            map[s] = g;
            map[s.transform] = g.transform;
            for (int i = 1; i < s.comps.Count; i++)
                map[s.comps[i]] = g.Attach((Component)Activator.CreateInstance(s.comps[i].GetType(), true));
            foreach (var ch in s.transform.children)
            {
                var cg = CopyTree(ch.gameObject, map);
                cg.transform.parent_ = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Type[] coreTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        // Instance fields of t and its bases, stopping at the engine's own base classes.
        static FieldInfo[] Fields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var fs)) return fs;
            var l = new List<FieldInfo>();
            for (var b = t; b != null && Array.IndexOf(coreTypes, b) < 0; b = b.BaseType)
                l.AddRange(b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fieldCache[t] = l.ToArray();
        }

        static void CopyFields(Component s, Component d, Dictionary<object, object> map)
        {
            if (s is Transform st) { var dt = (Transform)d; dt.lp = st.lp; dt.lr = st.lr; dt.ls = st.ls; }
            if (s is Behaviour sb) ((Behaviour)d).on = sb.on;
            foreach (var f in Fields(s.GetType())) f.SetValue(d, Dup(f.GetValue(s), map));
        }

        static readonly Dictionary<Type, bool> deepCache = new Dictionary<Type, bool>();

        // Types whose values are copied member by member: serializable classes (and UnityEvents) and structs holding references.
        static bool Deep(Type t)
        {
            if (deepCache.TryGetValue(t, out var d)) return d;
            deepCache[t] = false;
            if (t.IsPrimitive || t.IsEnum || t.Assembly == typeof(object).Assembly || typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) d = false;
            else if (t.IsValueType) d = Array.Exists(Fields(t), f => !f.FieldType.IsValueType || Deep(f.FieldType));
            else d = t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace == "UnityEngine.Events";
            return deepCache[t] = d;
        }

        static object Dup(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object) return v;
            var t = v.GetType();
            if (v is Array a)
            {
                var b = (Array)a.Clone();
                map[v] = b;
                for (int i = 0; i < b.Length; i++) b.SetValue(Dup(a.GetValue(i), map), i);
                return b;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                map[v] = l;
                foreach (var x in (IList)v) l.Add(Dup(x, map));
                return l;
            }
            if (v is Delegate d)
            {
                // A call on an object of the copied hierarchy is pointed at its copy.
                Delegate r = null;
                foreach (var x in d.GetInvocationList())
                    r = Delegate.Combine(r, x.Target != null && map.TryGetValue(x.Target, out var nt) ? Delegate.CreateDelegate(t, nt, x.Method) : x);
                return r;
            }
            if (!Deep(t)) return v;
            // A serializable instance is made anew like the engine does: [NonSerialized] fields keep their initial values.
            object o;
            try { o = Activator.CreateInstance(t, true); } catch (MissingMethodException) { o = RuntimeHelpers.GetUninitializedObject(t); }
            if (!t.IsValueType) map[v] = o;
            foreach (var f in Fields(t))
                if (!f.IsDefined(typeof(NonSerializedAttribute))) f.SetValue(o, Dup(f.GetValue(v), map));
            return o;
        }
    }
}
