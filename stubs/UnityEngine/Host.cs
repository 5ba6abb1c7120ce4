// The engine's frame loop and life cycle (no Unity counterpart): the example and the tests drive the world through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Scene names by build index.</summary>
        public static string[] BuildList = { };
        /// <summary>Exceptions thrown by scripts' messages and coroutines (logged and swallowed, as the engine does).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object o, float at)> destroyQueue = new List<(Object, float)>();

        enum M { Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnLevelWasLoaded, OnApplicationPause }
        static readonly Dictionary<Type, MethodInfo[]> methods = new Dictionary<Type, MethodInfo[]>();

        static MethodInfo[] Methods(Type type)
        {
            if (methods.TryGetValue(type, out var a)) return a;
            a = new MethodInfo[9];
            for (int i = 0; i < a.Length; i++)
            {
                string n = ((M)i).ToString();
                int argc = i >= (int)M.OnLevelWasLoaded ? 1 : 0;
                for (var t = type; a[i] == null && t != null && t != typeof(Behaviour); t = t.BaseType)
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == n && mi.GetParameters().Length == argc) { a[i] = mi; break; }
            }
            return methods[type] = a;
        }

        static void Call(Behaviour b, M m, object arg = null)
        {
            var mi = Methods(b.GetType())[(int)m];
            if (mi == null) return;
            try
            {
                var r = mi.Invoke(b, arg == null ? null : new[] { arg });
                // Any message that returns an IEnumerator becomes a coroutine here; Unity accepts
                // this from Start but reports an error for Update or LateUpdate.
                if (r is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Report(ex.InnerException); }
        }

        static void Report(Exception ex)
        {
            Exceptions.Add(ex);
            Debug.LogException(ex);
        }

        // Brings one behaviour's Awake/OnEnable/OnDisable state in line with its object and enabled flag.
        internal static void Sync(Behaviour b)
        {
            if (b.destroyed || b.go.asset || b.go.destroyed) return;
            bool act = b.go.activeInHierarchy;
            if (act && !b.awoken)
            {
                b.awoken = true;
                Call(b, M.Awake);
                if (b.destroyed) return;
                act = b.go.activeInHierarchy;
            }
            bool want = act && b.on;
            if (want && !b.live) { b.live = true; Call(b, M.OnEnable); }
            else if (!want && b.live) { b.live = false; Call(b, M.OnDisable); }
            if (!act && b is MonoBehaviour mb) StopCoroutines(mb);
        }

        internal static void Refresh(GameObject g)
        {
            if (g.asset || g.destroyed) return;
            foreach (var o in g.Tree())
                foreach (var c in o.comps.ToArray())
                    if (c is Behaviour b) Sync(b);
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            if (o is Component c) { Kill(c); c.go.comps.Remove(c); return; }
            if (!(o is GameObject g)) { o.destroyed = true; return; }
            var tree = g.Tree();
            foreach (var x in tree)
                foreach (var k in x.comps.ToArray())
                    if (k is Behaviour b && b.live) { b.live = false; Call(b, M.OnDisable); }
            foreach (var x in tree)
            {
                // Moved out of g by an OnDestroy before its turn: no longer part of g, so it lives on where it was put.
                var t = x.transform;
                while (t is object && !ReferenceEquals(t, g.transform)) t = t.parent_;
                if (t is null) { Refresh(x); continue; }
                foreach (var k in x.comps.ToArray()) Kill(k);
                x.destroyed = true;
            }
            g.transform.parent_?.children.Remove(g.transform);
        }

        static void Kill(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.live) { b.live = false; Call(b, M.OnDisable); }
                if (b.awoken) { b.awoken = false; Call(b, M.OnDestroy); }
                if (b is MonoBehaviour mb) StopCoroutines(mb);
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour m, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!m || m.go.asset || !m.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + m?.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = m };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested, a finished one resumes its caller.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Report(ex); Stop(c); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Stop(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.frame = Time.frameCount;
                c.ready = Waiter(y);
                return;
            }
        }

        static Func<bool> Waiter(object y)
        {
            switch (y)
            {
                case null: return null;
                case WaitForSeconds w: { float t = Time.time + w.seconds; return () => Time.time >= t; }
                case WaitForSecondsRealtime w: { float t = Time.unscaledTime + w.seconds; return () => Time.unscaledTime >= t; }
                case Coroutine co: return () => co.done;
            }
            // AsyncOperation, WWW and anything else with a public bool isDone: wait until it is true.
            var p = y.GetType().GetProperty("isDone", typeof(bool));
            return p == null ? null : () => (bool)p.GetValue(y);
        }

        internal static void Stop(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        internal static void StopCoroutines(MonoBehaviour m)
        {
            for (int i = coroutines.Count - 1; i >= 0; i--)
                if (ReferenceEquals(coroutines[i].owner, m)) { coroutines[i].done = true; coroutines.RemoveAt(i); }
        }

        /// <summary>One frame: scene loads, Start, Update, coroutines, LateUpdate, due destroys.</summary>
        public static void Frame(float realDeltaTime = 0.02f)
        {
            // This frame has no FixedUpdate, physics step or end-of-frame stage, all of which
            // Unity's player loop has.
            Time.frameCount++;
            Time.unscaledDeltaTime = realDeltaTime;
            // The real step is used whole here; Unity caps each time step at
            // Time.maximumDeltaTime.
            Time.deltaTime = realDeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += realDeltaTime;
            SceneManager.ProcessLoads();
            foreach (var b in behaviours.ToArray()) if (b.live && !b.started) { b.started = true; Call(b, M.Start); }
            foreach (var b in behaviours.ToArray()) if (b.live && b.started) Call(b, M.Update);
            // Repeated so that a coroutine waiting on one that finished in this pass resumes in the same frame.
            for (bool again = true; again;)
            {
                again = false;
                foreach (var c in coroutines.ToArray())
                    if (!c.done && c.frame < Time.frameCount && (c.ready == null || c.ready())) { Step(c); again = true; }
            }
            foreach (var b in behaviours.ToArray()) if (b.live && b.started) Call(b, M.LateUpdate);
            for (int i = 0; i < destroyQueue.Count; i++)
            {
                if (destroyQueue[i].at > Time.time) continue;
                var o = destroyQueue[i].o;
                destroyQueue.RemoveAt(i--);
                DestroyNow(o);
            }
            behaviours.RemoveAll(b => b.destroyed || b.go.asset);
            objects.RemoveAll(g => g.destroyed || g.asset);
        }

        /// <summary>Frames of real elapsed time (about 5 ms apart) until cond() holds or maxRealSeconds pass; returns cond().</summary>
        public static bool RunUntil(Func<bool> cond, float maxRealSeconds = 15f)
        {
            var sw = Stopwatch.StartNew();
            double last = 0;
            while (!cond())
            {
                if (sw.Elapsed.TotalSeconds > maxRealSeconds) return false;
                Thread.Sleep(5);
                double now = sw.Elapsed.TotalSeconds;
                Frame((float)(now - last));
                last = now;
            }
            return true;
        }

        /// <summary>Simulated frames of dt until the given seconds have passed.</summary>
        public static void Run(float seconds, float dt = 0.05f)
        {
            for (int n = (int)Math.Ceiling(seconds / dt - 1e-4); n > 0; n--) Frame(dt);
        }

        /// <summary>Drops every object (no messages), coroutine, pending load and loaded resource; time back to 0.</summary>
        public static void Reset()
        {
            foreach (var g in objects)
            {
                g.destroyed = true;
                foreach (var c in g.comps) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            foreach (var c in coroutines) c.done = true;
            coroutines.Clear();
            destroyQueue.Clear();
            Exceptions.Clear();
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            SceneManager.Reset();
            Resources.Reset();
        }

        public static void CallRuntimeInitializeMethods(Assembly assembly)
        {
            var list = new List<(MethodInfo m, RuntimeInitializeLoadType when)>();
            foreach (var t in assembly.GetTypes())
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is RuntimeInitializeOnLoadMethodAttribute a) list.Add((m, a.loadType));
            // Every load type runs in this one call, ordered only by load type; Unity runs
            // AfterSceneLoad methods only after the first scene has loaded.
            list.Sort((x, y) => y.when.CompareTo(x.when));
            foreach (var (m, _) in list)
            {
                try { m.Invoke(null, null); }
                catch (TargetInvocationException ex) { Report(ex.InnerException); }
            }
        }

        public static void ApplicationPause(bool paused) => Send(M.OnApplicationPause, paused);
        internal static void LevelWasLoaded(int level) => Send(M.OnLevelWasLoaded, level);

        // To the behaviours of active scene objects, enabled or not.
        static void Send(M m, object arg)
        {
            foreach (var b in behaviours.ToArray())
                if (b.awoken && !b.destroyed && !b.go.asset && b.go.activeInHierarchy) Call(b, m, arg);
        }

        /// <summary>Takes go out of the scene like a prefab asset: not updated or found, kept over loads; Instantiate copies are live.</summary>
        public static void MakeAsset(GameObject go)
        {
            go.transform.parent_?.children.Remove(go.transform);
            go.transform.parent_ = null;
            foreach (var g in go.Tree())
            {
                g.asset = true;
                foreach (var c in g.comps)
                    if (c is Behaviour b) { b.live = false; if (b is MonoBehaviour mb) StopCoroutines(mb); }
            }
        }

        // Single scene load: every scene root not kept with DontDestroyOnLoad goes.
        internal static void UnloadScene()
        {
            foreach (var g in objects.ToArray())
                if (!g.destroyed && !g.asset && g.transform.parent_ == null && !g.ddol) DestroyNow(g);
        }
    }
}
