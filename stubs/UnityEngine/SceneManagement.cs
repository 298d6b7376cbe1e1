// Engine stand-in (not Unity): scene loading from the player's scene table, carried out at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        /// <summary>
        /// Carries only its name, unlike Unity's Scene, which also has a path and loaded state.
        /// </summary>
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation { sceneName = sceneName, mode = mode };
            Host.pendingLoads.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { sceneName = sceneName, unload = true };
            Host.pendingLoads.Add(op);
            return op;
        }

        public static Scene GetActiveScene() { return new Scene { name = Host.ActiveScene }; }
    }
}
