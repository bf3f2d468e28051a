// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are the root component classes registered with EngineHost.RegisterScene.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }

        public int buildIndex { get; }

        public bool isLoaded
        {
            get { return name == World.ActiveScene; }
        }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene(World.ActiveScene, World.ActiveSceneIndex);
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
