// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are the root component classes registered with EngineHost.RegisterScene.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene(World.ActiveScene);
        }

        /// <summary>The scene is swapped at the start of the next frame.</summary>
        public static void LoadScene(string sceneName)
        {
            World.RequestScene(sceneName, null);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            World.RequestScene(sceneBuildIndex, null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            World.RequestScene(sceneName, op);
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            AsyncOperation op = new AsyncOperation();
            World.RequestScene(sceneBuildIndex, op);
            return op;
        }
    }
}
