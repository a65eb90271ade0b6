using UnityEngine;

/// <summary>
/// RefreshPortalLoader must run before SwitchCamera or GetTargetPlaceId, which read portalLoader
/// without a null check.
/// </summary>
public class TitleScreen : Place, CutoffDefinition
{
    /// <summary>	
    /// Camera to use when we come back to title screen
    /// </summary>
    public ZoneCamera cameraZone;
    /// <summary>	
    /// Starting PortalLoader
    /// </summary>
    public PortalLoader beginPortalLoader;

    private PortalLoader portalLoader;

    /// <summary>	
    /// Search the access portal loader
    /// </summary>
    public void RefreshPortalLoader()
    {
        PlaceController placeController = GameController.GetInstance().GetPlaceController();
        GameSave gameSave = placeController.GetGameSave();

        // An empty save starts at beginPortalLoader. Otherwise a new loader is built from the
        // saved place and portal.
        if (gameSave.IsEmptySave())
        {
            portalLoader = beginPortalLoader;
        }
        else
        {
            portalLoader = new PortalLoader();
            portalLoader.level = gameSave.GetCurrentPlaceId().level;
            portalLoader.placeId = gameSave.GetCurrentPlaceId().id;
            portalLoader.portalId = gameSave.GetCurrentPortalId();
        }

        placeController.LoadPlace(new PlaceId(portalLoader.level, portalLoader.placeId), true, false);
    }

    /// <summary>
    /// Transition interface : get the delay 
    /// </summary>
    /// <returns>the delai in second</returns>
    public float GetTransitionDelay()
    {
        return 0.0f;
    }

    /// <summary>
    /// Transition interface : switch camera for transition on another place
    /// </summary>
    /// <returns>True if the camera was switched</returns>
    public bool SwitchCamera()
    {
        GameController gameController = GameController.GetInstance();
        Portal entryPortal = portalLoader.SearchPortal();

        UIController uiController = gameController.GetUIController();
        uiController.mainMenu.Hide();
        uiController.ChangeCanevasOrder();

        // If the entry portal cannot be found, the load UI is launched unless it is already
        // active. True is returned either way.
        if (entryPortal == null)
        {            
            if (!uiController.loadUI.gameObject.activeSelf)
            {
                uiController.loadUI.Launch(false);
            }
        }
        else
        {
            // The player controller is set up on the portal before the place is resumed and the
            // camera looks at the portal's zone camera.
            entryPortal.ForcePortalActionInteractiveState();
            gameController.InitPlayerController(entryPortal);
            gameController.GetPlaceController().ResumePlace(entryPortal.GetPlace(), entryPortal, false, true, true, entryPortal.GetZoneCamera());
            gameController.GetCameraController().LookToCameraDefinition(entryPortal.GetZoneCamera(), true);
            gameController.GetUIController().journalOpenUI.ForceRefreshDisplay();
        }

        return true;
    }

    /// <summary>
    /// Transition interface : get the targeted placeId
    /// </summary>
    /// <returns>the placeId</returns>
    public PlaceId GetTargetPlaceId()
    {
        return new PlaceId(portalLoader.level, portalLoader.placeId);
    }

    /// <summary>
    /// Transition interface : call when the cutoff fade is ended
    /// </summary>
    public void OnCutoffEnd()
    {
    }
}
