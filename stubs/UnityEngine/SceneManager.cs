// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes come from builders that the host registers.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal SceneData _data;

        public string name => _data?.Name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { _data = Engine.Active };

        /// <summary>
        /// Only an exact Name match is found here, while Unity also accepts a scene path.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            Queue(Engine.Registered.Find(s => s.Name == sceneName), mode, sceneName);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) =>
            Queue(Engine.Registered.Find(s => s.Index == sceneBuildIndex), mode, "#" + sceneBuildIndex);

        static AsyncOperation Queue(SceneData scene, LoadSceneMode mode, string what)
        {
            if (scene == null)
            {
                Debug.LogError($"Scene '{what}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            Engine.Loads.Add((scene, mode == LoadSceneMode.Additive, op));
            return op;
        }
    }
}
