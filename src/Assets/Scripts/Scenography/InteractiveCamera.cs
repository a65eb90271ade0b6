using System;

/// <summary>
/// Camera definition for zooms on interactiveItems
/// </summary>
[Serializable]
public class InteractiveCamera : CutoffDefinition
{
    #region variables
    /// <summary>
    /// Interactive Camera type
    /// </summary>
    public InteractiveCameraType cameraType = InteractiveCameraType.OFF;

    /// <summary>
    /// How much the camera is zooming, in meters
    /// </summary>
    public float zoom = 0f;

    /// <summary>
    /// The delay, in seconds, before making the cutoff of the camera.
    /// </summary>
    public float cutoffDelay = 0f;

    /// <summary>
    /// The delay, in seconds, before making the cutoff of the camera, when the UI closes.
    /// </summary>
    public float cutoffExitDelay = 0f;

    /// <summary>
    /// The loader of the destinationZoneCamera
    /// </summary>
    public ZoneCameraLoader targetZoneLoader;

    /// <summary>
    /// Tell if the player should be moved or not for the cutoff
    /// </summary>
    public bool movePlayer = false;

    /// <summary>
    /// If it's necessary to move the player, put it on this position
    /// </summary>
    public UnityEngine.Vector3 forcedPlayerPosition;

    /// <summary>
    /// If it's necessary to move the player, put it on this rotation
    /// </summary>
    public UnityEngine.Vector3 forcedPlayerRotation;

    //Our target zoneCamera, where we're going to
    private AbstractZoneCamera targetZone;
    //The previous zone camera
    private AbstractZoneCamera previousZone;
    //Tell if we entered the interaction or not
    private bool inInteraction;
    #endregion

    //Constructor
    public InteractiveCamera()
    {
        // Default to OFF so a new definition does nothing: every entry point checks for OFF before
        // acting.
        this.cameraType = InteractiveCameraType.OFF;
    }

    /// <summary>
    /// Initialize the definition
    /// </summary>
    public void Init()
    {
        if (cameraType != InteractiveCameraType.OFF)
        {
            // The lookup returns null if the target place isn't loaded yet, so EnterTransition and
            // SwitchCamera try again later.
            targetZone = targetZoneLoader.SearchZoneCamera();
        }
    }

    /// <summary>
    /// Called when we start a zoom with this camera
    /// </summary>
    /// <param name="interactive">The interactive that triggered the event</param>
    public void EnterTransition(AbstractInteractive interactive)
    {
        if (cameraType != InteractiveCameraType.OFF)
        {
            GameController gameController = GameController.GetInstance();

            //Initialize things
            inInteraction = false;
            // Remember where the camera was, so SwitchCamera can return there on exit.
            previousZone = gameController.GetCameraController().GetTargetZone();

            //Depending on the zoom type
            switch (cameraType)
            {
                // A CUTOFF doesn't move the camera here; the cutoff UI runs the transition, and
                // the actual switch is done in SwitchCamera.
                case InteractiveCameraType.CUTOFF:
                    gameController.GetUIController().cutoffUI.LaunchTransition(this, CutoffType.ZOOM);
                    break;

                default:
                    // Retry the lookup, since Init may have run before the target place was
                    // loaded.
                    if (targetZone == null)
                    {
                        targetZone = targetZoneLoader.SearchZoneCamera();
                    }

                    switch (cameraType)
                    {
                        // A CHANGE hands the target zone to the camera controller as an
                        // interaction, and its exit never calls StopInteraction.
                        case InteractiveCameraType.CHANGE:
                            gameController.GetCameraController().StartInteraction(targetZone);
                            break;

                        default:
                            // Any other type (STATIC) looks at the target zone with false as the
                            // second argument; SwitchCamera passes true instead.
                            gameController.GetCameraController().LookToCameraDefinition(targetZone, false);
                            break;
                    }
                    break;
            }
        }
    }

    /// <summary>
    ///  Called when we stop a zoom with this camera
    /// </summary>
    /// <param name="interactive">The interactive that triggered the event</param>
    public void ExitTransition(AbstractInteractive interactive)
    {
        // inInteraction is cleared on each enter and set on the first exit, so repeated exits are
        // ignored. From here on it means "leaving": GetTransitionDelay and SwitchCamera read it
        // that way.
        if (cameraType != InteractiveCameraType.OFF && !inInteraction)
        {
            GameController gameController = GameController.GetInstance();

            inInteraction = true;

            switch (cameraType)
            {
                case InteractiveCameraType.CUTOFF:
                    gameController.GetUIController().cutoffUI.LaunchTransition(this, CutoffType.UNZOOM);
                    break;

                default:
                    if (cameraType != InteractiveCameraType.CHANGE)
                    {
                        gameController.GetCameraController().StopInteraction();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Tell if the cursor must be hidden when entering a zoom
    /// </summary>
    /// <returns>True if the cursor must be hidden</returns>
    public bool HideCursorOnEnter()
    {
        return cameraType == InteractiveCameraType.CUTOFF;
    }

    /// <summary>
    /// Tell if the cursor must be hidden when exiting a zoom
    /// </summary>
    /// <returns>True if the cursor must be hidden</returns>
    public bool HideCursorOnExit()
    {
        return cameraType == InteractiveCameraType.CUTOFF;
    }

    /// <summary>
    /// Tell if a camera transition is playing relatively to this camera
    /// </summary>
    /// <returns>True if the camera is transiting.</returns>
    public bool IsCameraTransition()
    {
        if (cameraType != InteractiveCameraType.OFF)
        {
            GameController gameController = GameController.GetInstance();
            return gameController.GetUIController().cutoffUI.IsOnTransition() || gameController.GetCameraController().IsMoving();
        }

        return false;
    }

    /// <summary>
    /// Get the delay before the transition
    /// </summary>
    /// <returns>the delay (in seconds)</returns>
    public float GetTransitionDelay()
    {
        // Before an exit the enter delay applies, after it the exit delay. With cutoffDelay 0.5
        // and cutoffExitDelay 0.2, the zoom waits 0.5 s and the unzoom waits 0.2 s.
        return inInteraction ? cutoffExitDelay : cutoffDelay;
    }

    /// <summary>
    /// Switch the camera
    /// </summary>
    /// <returns>True if it's done</returns>
    public bool SwitchCamera()
    {
        // Only CUTOFF switches anything; the other types return true without side effects.
        if (cameraType == InteractiveCameraType.CUTOFF)
        {
            GameController gameController = GameController.GetInstance();
            if (inInteraction)
            {
                // Going back relies on previousZone, which is only set by EnterTransition.
                gameController.GetPlaceController().ResumePlace(previousZone.GetPlace(), null, false, false, false, previousZone);
                gameController.GetCameraController().LookToCameraDefinition(previousZone, true);

                previousZone.AfterCutout();

                //Don't move player anymore
                gameController.GetPlayerController().GetHumanoid().StopForcePosition();
            }
            else
            {
                // Retry the lookup in case Init ran before the target place existed.
                if (targetZone == null)
                {
                    targetZone = targetZoneLoader.SearchZoneCamera();
                }

                gameController.GetPlaceController().ResumePlace(targetZone.GetPlace(), null, false, false, false, targetZone);
                gameController.GetCameraController().LookToCameraDefinition(targetZone, true);

                //Move player if need it
                if (cameraType == InteractiveCameraType.CUTOFF && movePlayer)
                {
                    // The forced position is released in the exit branch above, through
                    // StopForcePosition.
                    gameController.GetPlayerController().GetHumanoid().StartForcePosition(forcedPlayerPosition, forcedPlayerRotation);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Get the target zone camera
    /// </summary>
    /// <returns>the target zone camera</returns>
    public AbstractZoneCamera GetTargetZone()
    {
        return targetZone;
    }

    /// <summary>
    /// Get the target place id
    /// </summary>
    /// <returns>the target place id</returns>
    public PlaceId GetTargetPlaceId()
    {
        // Built from the loader fields alone, so it works even before targetZone is resolved.
        return new PlaceId(targetZoneLoader.level, targetZoneLoader.placeId);
    }

    /// <summary>
    /// What must be done when the cutout is finished
    /// </summary>
    public void OnCutoffEnd()
    {

    }

    /// <summary>
    /// Define the different available camera types
    /// </summary>
    public enum InteractiveCameraType { OFF, STATIC, CUTOFF, CHANGE };
}
