// Stand-in for the Unity engine: Resources. No asset is kept in memory here, so unloading the unused ones is done at once.
namespace UnityEngine
{
    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation(null);
            StandInEngine.AddOperation(operation);
            return operation;
        }
    }
}
