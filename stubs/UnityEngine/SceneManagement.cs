// Stands in for Unity's UnityEngine.SceneManagement (not the real engine): scenes are built by the host
// when sceneLoaded is raised.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // As in Unity the load waits for the end of the frame (or, outside a frame, the start of the next one):
        // then every object of the current scene is destroyed, timeSinceLevelLoad restarts and the host builds scene i.
        public static void LoadScene(int sceneBuildIndex) { Engine.pendingScene = sceneBuildIndex; }

        internal static void Load(int sceneBuildIndex)
        {
            foreach (var g in Engine.roots.ToList()) Engine.DestroyNow(g);
            Engine.levelLoadTime = Engine.time;
            sceneLoaded?.Invoke(new Scene { buildIndex = sceneBuildIndex }, LoadSceneMode.Single);
        }
    }
}
