using System;
using UnityEngine;

/// <summary>
/// Load zoneCamera
/// </summary> 
[Serializable]
public class ZoneCameraLoader
{
    #region variables
    /// <summary>
    /// Level of the ZoneCamera
    /// </summary>
    public LevelType level;

    /// <summary>
    /// PlaceId of the ZoneCamera
    /// </summary>
    public int placeId;

    /// <summary>
    /// ZoneCameraId
    /// </summary>
    public int zoneCameraId;

    #endregion

    /// <summary>
    /// Search zone camera in the current GameController
    /// </summary>
    /// <returns>the zoneCamera</returns>
    public ZoneCamera SearchZoneCamera()
    {
        return SearchZoneCamera(GameController.GetInstance().GetPlaceController());
    }

    /// <summary>
    /// Search for the zoneCamera
    /// </summary>
    /// <param name="placeController">The placeController in which we're looking</param>
    /// <returns></returns>
    public ZoneCamera SearchZoneCamera(PlaceController placeController)
    {
        // Returns null when the place isn't loaded; callers retry the search later.
        Place place = placeController.GetPlace(level, placeId);

        if (place == null)
        {
            return null;
        }
        return place.zones.Get(zoneCameraId);
    }
}
