/*
 * Runs the good ending as numbered steps. Step 0 hides the cursor, closes the journal and holds
 * the player on idle 2. Steps 1 to 28 move each PNJ through its states, with step 23 moving the
 * player to playerEndSpot. Steps 29 to 31 each store a camera index and start a cutoff, and step
 * 32 launches the load UI. SwitchCamera uses the stored index to pick a travelling camera and set
 * the flag and skybox values. Only on index 2 does it also start the credits and the sun flag.
 */
using UnityEngine;

public class GoodEndingCinematic : AbstractCinematic, CutoffDefinition {
	public PNJ devot;	
	public PNJ enfant;
	public PNJ guerrier1;
	public PNJ guerrier2;
	public PNJ bardeFemme;
	public PNJ bardeHomme;
	public PNJ alchimiste1;	
	public PNJ alchimiste2;
	public PNJ reclus;

	public CinematicTarget playerEndSpot;
    public InvisibleSwitch travellingFlag;
	public InvisibleSwitch sunFlag;
    public ZoneCamera[] travellingCameras;
    public Vector2 skyboxOffset;
	public Vector2 skyboxScale;
    /// <summary>
    /// Index into travellingCameras, set to 0, 1 or 2 by steps 29, 30 and 31 before each cutoff.
    /// SwitchCamera reads it, so the array needs at least three entries.
    /// </summary>
    private int cameraId;

	public override void LaunchCinematic(int cinematicId)
	{
		switch (cinematicId) {
		case 0:
			GameController gameController = GameController.GetInstance();
			HumanoidAnimator humanoidAnimator = gameController.GetPlayerController().GetHumanoid().GetAnimator();
			gameController.GetInputsController().DisplayCursor(false);
			gameController.GetUIController().journalOpenUI.CloseJournalButton(false);	
			// Automatic idle changes are turned off and the idle count is set to 4 before idle 2
			// starts, so the player stays on the chosen idle.
			humanoidAnimator.autoChangeIddle = false;
			humanoidAnimator.nbIddleAnimation = 4;
			humanoidAnimator.StartIddle(2, false);
			break;
		
		case 1:
			// Each PNJ advances through rising state numbers across its steps. For example, enfant
			// goes to 4, 5 and 6 at steps 2, 11 and 19, and reclus to 2, 3 and 4 at steps 1, 18
			// and 27.
			reclus.ForceChangeState(2, false);
			break;
		
		case 2:
			enfant.ForceChangeState(4, false);
			break;

		case 3:
			bardeFemme.ForceChangeState(1, false);
			break;

        case 4:
            devot.ForceChangeState(1, false);
            break;

		case 5:
			guerrier1.ForceChangeState(1, false);
			break;

        case 6:
            bardeHomme.ForceChangeState(1, false);
            break;

		case 7:
			guerrier2.ForceChangeState(1, false);
			break;

        case 8:
            alchimiste2.ForceChangeState(1, false);
            break;

		case 9:
			alchimiste1.ForceChangeState(1, false);
			break;

        case 10:
            devot.ForceChangeState(2, false);
            break;

		case 11:
			enfant.ForceChangeState(5, false);
			break;

		case 12:
			guerrier1.ForceChangeState(2, false);
			break;

		case 13:
			guerrier2.ForceChangeState(2, false);
			break;

		case 14:
			bardeFemme.ForceChangeState(2, false);
			break;

		case 15:
			bardeHomme.ForceChangeState(2, false);
			break;

		case 16:
			alchimiste1.ForceChangeState(2, false);
			break;

		case 17:
			alchimiste2.ForceChangeState(2, false);
			break;

		case 18:
			reclus.ForceChangeState(3, false);
			break;

		case 19:
			enfant.ForceChangeState(6, false);
			break;

		case 20:
			alchimiste2.ForceChangeState(3, false);
			break;

		case 21:
			bardeFemme.ForceChangeState(3, false);
			break;

		case 22:
			guerrier1.ForceChangeState(3, false);
			break;

		case 23:
			HumanoidMove humanoidMove = GameController.GetInstance().GetPlayerController().GetHumanoid();
			// Moves the player to the interaction spot that playerEndSpot gives for this humanoid,
			// then switches it to idle 3.
			humanoidMove.ChangeSpot(playerEndSpot.GetNewInteractionSpot(humanoidMove), true);
            humanoidMove.GetAnimator().StartIddle(3, false);
			break;

		case 24:
			bardeHomme.ForceChangeState(3, false);
			break;

		case 25:
			devot.ForceChangeState(3, false);
			break;

		case 26:
			alchimiste1.ForceChangeState(3, false);
			break;

		case 27:
			reclus.ForceChangeState(4, false);
			break;

		case 28:
			guerrier2.ForceChangeState(3, false);
			break;

        case 29:
            // cameraId must be set before LaunchBink, because SwitchCamera reads it to choose the
            // camera.
            cameraId = 0;
            GameController.GetInstance().GetUIController().cutoffUI.LaunchBink(this, BlinkType.DEFAULT);
            break;
		case 30:
            cameraId = 1;
			GameController.GetInstance().GetUIController().cutoffUI.LaunchBink(this, BlinkType.DEFAULT);
			break;
		case 31:
			cameraId = 2;
			// Only step 31 uses index 2 and WAKE_UP_END. SwitchCamera pairs that index with the
			// credits and the sun flag.
			GameController.GetInstance().GetUIController().cutoffUI.LaunchBink(this, BlinkType.WAKE_UP_END);
			break;
        case 32:
            GameController.GetInstance().GetUIController().loadUI.Launch(true);
            break;
        }
    }

    public float GetTransitionDelay() {
        return 0;
    }

    public bool SwitchCamera() {
        GameController gameController = GameController.GetInstance();
        CameraController cameraController = gameController.GetCameraController();
        gameController.GetPlayerController().GetHumanoid().ForceStopAction();
        
        // A cameraId outside travellingCameras makes this index throw; the steps above only set 0,
        // 1 or 2.
        cameraController.LookToCameraDefinition(travellingCameras[cameraId], true);
        // All three cases currently set the same "GoodEndingTravelling" trigger.
        switch (cameraId) {
            case 0:
                cameraController.SetCameraTrigger("GoodEndingTravelling");
                break;
            case 1:
                cameraController.SetCameraTrigger("GoodEndingTravelling");
                break;
			default:
				cameraController.SetCameraTrigger("GoodEndingTravelling");
                break;
        }
        // The travelling flag and skybox values are applied for every camera index.
        travellingFlag.ForceState((int)SwitchStateBase.ON, false);
		cameraController.GetColorEffect().skyboxOffset = skyboxOffset;
		cameraController.GetColorEffect().skyboxScale = skyboxScale;
        if (cameraId == 2) {
			gameController.uiController.LaunchCredits();
			sunFlag.ForceState((int)SwitchStateBase.ON, false);
		}
        return true;
	}

    public PlaceId GetTargetPlaceId () {
		return new PlaceId(LevelType.EXIL, 3);
	}
}
