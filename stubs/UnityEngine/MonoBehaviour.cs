// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool on = true, awoken, started, live;
        public bool enabled
        {
            get => on;
            set { if (on == value) return; on = value; Host.Sync(this); }
        }
        public bool isActiveAndEnabled => on && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        /// <summary>
        /// Unity also has StopCoroutine overloads taking an IEnumerator or a method name.
        /// </summary>
        public void StopCoroutine(Coroutine routine) { if (routine != null) Host.Stop(routine); }
        public void StopAllCoroutines() => Host.StopCoroutines(this);
    }
}
