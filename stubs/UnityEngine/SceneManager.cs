// Stand-in for UnityEngine.SceneManagement: loads finish in a later Host.Frame; scene content comes from sceneLoaded handlers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene(null, -1);
        static readonly List<(Scene scene, LoadSceneMode mode, AsyncOperation op)> pending = new List<(Scene, LoadSceneMode, AsyncOperation)>();

        /// <summary>Raised when a load completes, before OnLevelWasLoaded; the host puts the scene's objects in here.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int index = Array.IndexOf(Host.BuildList, sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add((new Scene(sceneName, index), mode, op));
            return op;
        }

        internal static void ProcessLoads()
        {
            var now = pending.ToArray();
            pending.Clear();
            foreach (var (scene, mode, op) in now)
            {
                if (mode == LoadSceneMode.Single)
                {
                    Host.UnloadScene();
                    active = scene;
                }
                sceneLoaded?.Invoke(scene, mode);
                Host.LevelWasLoaded(scene.buildIndex);
                op.isDone = true;
            }
        }

        internal static void Reset()
        {
            active = new Scene(null, -1);
            pending.Clear();
            sceneLoaded = null;
        }
    }
}
