// Stand-in for the Unity engine: AssetBundle. A bundle is a file under Application.streamingAssetsPath
// whose lines are the paths of the scenes it holds; its assets are those handed to StandInEngine.AddBundleAsset.
// A bundle file that isn't there is a placeholder: it holds one empty scene of the bundle's name.
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private readonly string[] scenePaths;

        private AssetBundle(string path)
        {
            name = Path.GetFileName(path);
            scenePaths = File.Exists(path) ? File.ReadAllLines(path).Where(line => line.Trim().Length > 0).Select(line => line.Trim()).ToArray() : new[] { name };
        }

        public static AssetBundle LoadFromFile(string path)
        {
            return new AssetBundle(path);
        }

        /// <summary>The bundle is read now; the request is done at the end of the frame.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest(new AssetBundle(path));
            StandInEngine.AddOperation(request);
            return request;
        }

        public string[] GetAllScenePaths()
        {
            return (string[])scenePaths.Clone();
        }

        public T LoadAsset<T>(string assetName) where T : Object
        {
            return StandInEngine.GetBundleAssets(name).TryGetValue(assetName, out Object asset) ? asset as T : null;
        }

        /// <summary>The bundle is gone at the end of the frame.</summary>
        public AsyncOperation UnloadAsync(bool unloadAllLoadedObjects)
        {
            AsyncOperation operation = new AsyncOperation(() => destroyed = true);
            StandInEngine.AddOperation(operation);
            return operation;
        }
    }

    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle assetBundle) : base(null)
        {
            this.assetBundle = assetBundle;
        }

        public AssetBundle assetBundle { get; }
    }
}
