using UnityEngine;

/// <summary>
/// Singleton containing all the infos needed during the loadScene
/// </summary>
public class LoadSceneInfos : MonoBehaviour
{
    //Last loaded place when changing level (used when going back to title screen)
    private PlaceLoader titleSceneLoader;

    //Creates a singleton.
    public static void Create(PlaceLoader newTitleSceneLoader)
    {
        GameObject managerObject = new GameObject("LoadSceneInfos");
        LoadSceneInfos infos = managerObject.AddComponent<LoadSceneInfos>();

        infos.titleSceneLoader = newTitleSceneLoader;

        // Kept across scene loads, so the title scene loader survives a level change.
        DontDestroyOnLoad(managerObject);
    }

    /// <summary>
    /// Check if a tsl was specified or not
    /// </summary>
    /// <returns>Is null ?</returns>
    public bool HasPreLoadTitle()
    {
        // Null means no title loader was given to Create.
        return titleSceneLoader != null;
    }

    /// <summary>
    /// Get the Title Scene Loader
    /// </summary>
    /// <returns>The tsl</returns>
    public PlaceLoader GetPreLoadTitle()
    {
        return titleSceneLoader;
    }
}
