// Stand-in for the Unity engine: SceneManager and Scene. Scenes are built by the builders that the player
// registers in StandIn.Engine.Scenes; a load happens at the end of the frame, an async one holds its
// progress at 0.9 while allowSceneActivation is false.
using System.Linq;
using StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        public int handle => data?.handle ?? 0;
        public GameObject[] GetRootGameObjects() => data == null ? new GameObject[0] : data.roots.ToArray();
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object o) => o is Scene s && s.data == data;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static int sceneCount => Engine.LoadedScenes.Count;
        public static Scene GetActiveScene() => new Scene(Engine.activeScene);
        public static Scene GetSceneAt(int index) => new Scene(Engine.LoadedScenes[index]);
        public static Scene GetSceneByName(string name) => new Scene(Engine.FindScene(name));
        public static bool SetActiveScene(Scene scene) => Engine.SetActiveScene(scene.name);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            var op = LoadSceneAsync(sceneName, mode);
            op.progress = 0.9f;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            op.action = () => Engine.LoadSceneNow(sceneName, mode == LoadSceneMode.Additive);
            Engine.loads.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { progress = 0.9f };
            op.action = () => { var s = Engine.FindScene(sceneName); if (s != null) Engine.UnloadNow(s); };
            Engine.loads.Add(op);
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene.name);
    }
}
