// Stand-in for the Unity engine: UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode).
// A scene is built by the builder registered with StandInEngine.AddSceneBuilder, or stays empty.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    /// <summary>A loaded scene: its name and its root objects.</summary>
    internal sealed class SceneData
    {
        public readonly string name;
        public readonly List<GameObject> roots = new List<GameObject>();
        public bool isLoaded = true;

        public SceneData(string name)
        {
            this.name = name;
        }
    }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data?.name; }
        }

        public bool isLoaded
        {
            get { return data != null && data.isLoaded; }
        }
    }

    public static class SceneManager
    {
        /// <summary>The scene is loaded at the end of a frame once its activation is allowed; until then it waits at 0.9.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            string name = StandInEngine.SceneName(Path.GetFileNameWithoutExtension(sceneName));
            AsyncOperation operation = new AsyncOperation(() => StandInEngine.LoadSceneNow(name, mode));
            operation.waitsForActivation = true;
            StandInEngine.AddOperation(operation);
            StandInEngine.RequestScene(name);
            return operation;
        }

        /// <summary>Destroys the scene's objects at the end of the frame. The last scene can't be unloaded (null).</summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || scene.data == StandInEngine.DontDestroyScene || StandInEngine.loadedScenes.Count <= 2)
            {
                return null;
            }
            AsyncOperation operation = new AsyncOperation(() => StandInEngine.UnloadSceneNow(scene.data));
            StandInEngine.AddOperation(operation);
            return operation;
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            StandInEngine.activeScene = scene.data;
            return true;
        }
    }
}
