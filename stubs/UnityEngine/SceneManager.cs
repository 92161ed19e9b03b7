// Stand-in for the Unity engine: scenes (rule 2). The host registers each scene as a build
// function; a load replaces the scene at the end of the frame, DontDestroyOnLoad objects stay.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int index;
        public int buildIndex => index;
        public string name => index >= 0 && index < Engine.scenes.Count ? Engine.scenes[index].name : null;
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);
        /// <summary>
        /// Only the scene's plain name is matched here, while Unity also accepts the scene's path.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.RequestLoad(Engine.SceneIndex(sceneName));
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);
        public static Scene GetActiveScene() => new Scene { index = Engine.activeScene };
    }
}

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly List<(int index, AsyncOperation op)> pendingLoads = new List<(int, AsyncOperation)>();
        internal static int activeScene = -1;

        // Build index = registration order. build() makes the scene's objects and wires them; their
        // Awake / OnEnable run only after it returns.
        public static void RegisterScene(string name, Action build) => scenes.Add((name, build));

        internal static int SceneIndex(string name)
        {
            int i = scenes.FindIndex(s => s.name == name);
            if (i < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return i;
        }

        internal static AsyncOperation RequestLoad(int index)
        {
            var op = new AsyncOperation();
            if (index < 0 || index >= scenes.Count)
            {
                if (index >= scenes.Count) Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
                return op;
            }
            pendingLoads.Add((index, op));
            return op;
        }

        static void ProcessLoads()
        {
            var loads = pendingLoads.ToArray();
            pendingLoads.Clear();
            foreach (var (index, op) in loads)
            {
                foreach (var r in roots.ToArray()) if (!r.dontDestroy) DestroyNow(r);
                activeScene = index;
                building++;
                try { scenes[index].build(); }
                catch (Exception e) { LogException(e); }
                finally { building--; }
                foreach (var r in roots.ToArray()) ActivateTree(r);
                op.Done();
                ProcessDestroys();
            }
        }
    }
}
