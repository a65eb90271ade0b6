/*
 * Serialized description of one place's scene plus a runtime link to its registered Place; the
 * definition counts as loaded exactly while that link is set.
 */
using System;
using UnityEngine.SceneManagement;

[Serializable]
public class PlaceDefinition
{
    public string sceneName;
    public string[] allPortals;
    public string[] allZones;
    public string[] allInteractives;
    public int[] interactivesDefaultStates;
    public int[] interactivesNbStates;
    public string[] allPuzzles;
    public PlaceId[] placeToLoads;
    public PlaceId[] placeToKeepAlive;
    private Place place;

    public Place GetPlace()
    {
        return place;
    }

    public void SetPlace(Place newPlace)
    {
        place = newPlace;
    }

    public bool IsLoaded()
    {
        return place != null;
    }

    /// <summary>
    /// Starts an asynchronous scene unload and drops the link at once, so IsLoaded turns false
    /// before the scene is actually gone.
    /// </summary>
    public void Unload()
    {
        if (place != null)
        {
            SceneManager.UnloadSceneAsync(place.gameObject.scene);
            place = null;
        }
    }

    public bool IsScenePlace(string scenePlace)
    {
        return scenePlace.Equals(sceneName);
    }

    public bool IsValid()
    {
        return sceneName != null && !sceneName.Equals("");
    }

    /// <summary>
    /// Compares instance ids, not scene names.
    /// </summary>
    public bool IsSamePlace(Place otherPlace)
    {
        return IsLoaded() && place.GetInstanceID() == otherPlace.GetInstanceID();
    }

}
