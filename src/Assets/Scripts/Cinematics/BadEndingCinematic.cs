/*
 * Runs the bad ending as numbered steps sent to LaunchCinematic or, when onSimuFlag is not OFF, a
 * second false-ending sequence that reuses the same step ids. Both sequences hide the cursor and
 * close the journal at step 0, then start player actions and pass this object to
 * cutoffUI.LaunchBink as the cutoff definition. SwitchCamera reads simuLauncherFlag. While that
 * flag is OFF, it stops the player action, moves to a travelling camera and sets the travelling
 * flag and skybox values. Once the flag is ON, it resumes the target portal's place and puts the
 * player at the portal. GetTargetPlaceId makes the same split on simuLauncherFlag.
 */
using UnityEngine;

public class BadEndingCinematic : AbstractCinematic, CutoffDefinition {
	public InvisibleSwitch journalFlag;
	public InvisibleSwitch cutPrismeFlag;
	public InvisibleSwitch travellingFlag;
	public InvisibleSwitch simuLauncherFlag;
	public ExternalState onSimuFlag;

	public ZoneCamera travellingCamera;
	public ZoneCamera falseEndCamera;
    public Vector2 skyboxOffset;
	public Vector2 skyboxScale;

	public PortalLoader targetPortalLoader;
	public GameObject[] lightCircles;
	public ParticleSystem[] lightParticles;

	public override void LaunchCinematic(int cinematicId)
    {
        // Any state other than OFF selects the second sequence, so a given step id means a
        // different action depending on onSimuFlag.
        if (onSimuFlag.GetState() == (int)SwitchStateBase.OFF) {
			switch (cinematicId) {
			case 0:
                GameController gameController = GameController.GetInstance();
                gameController.GetInputsController().DisplayCursor(false);
                gameController.GetUIController().journalOpenUI.CloseJournalButton(false);
				break;
			
			case 1:
				// The journal flag is raised before the BAD_ENDING_JOURNAL action starts on the
				// player.
				journalFlag.ForceState((int)SwitchStateBase.ON, false);
                GameController.GetInstance().GetPlayerController().GetHumanoid().StartAction(HumanoidActionType.BAD_ENDING_JOURNAL, null);
				break;
			
			case 2:
				cutPrismeFlag.ForceState((int)SwitchStateBase.ON, false);
				break;
			
			case 3:
                HumanoidMove humanoidMove = GameController.GetInstance().GetPlayerController().GetHumanoid();
                humanoidMove.ForceStopAction();
                humanoidMove.StartAction(HumanoidActionType.BAD_ENDING_ABANDON, null);
				break;

            case 4:
                // The cutoff UI receives this object, so the SwitchCamera and GetTargetPlaceId
                // members below are what it gets as the definition.
                GameController.GetInstance().GetUIController().cutoffUI.LaunchBink(this, BlinkType.WAKE_UP_END);
                break;

            case 5:
                GameController.GetInstance().GetUIController().loadUI.Launch(true);
                break;

			case 6:
				// Step 6 hides every light circle and stops every light particle system; empty
				// arrays make it do nothing.
				foreach (GameObject lightCircle in lightCircles) {
					lightCircle.gameObject.SetActive(false);
				}
				foreach (ParticleSystem lightParticle in lightParticles) {
					lightParticle.Stop();
				}
				break;
			}
		}
		else {
			switch (cinematicId) {
			case 0:
                GameController gameController = GameController.GetInstance();
                gameController.GetInputsController().DisplayCursor(false);
                gameController.GetUIController().journalOpenUI.CloseJournalButton(false);
				// In the second sequence, step 0 also loads the target portal loader's place right
				// away.
				gameController.GetPlaceController().LoadPlace(targetPortalLoader.level, targetPortalLoader.placeId, true, false);
				break;
			
			case 1:
				GameController.GetInstance().GetPlayerController().GetHumanoid().StartAction(HumanoidActionType.FALSE_ENDING_ABANDON, null);
				break;
			
			case 2:
				GameController.GetInstance().GetUIController().cutoffUI.LaunchBink(this, BlinkType.WAKE_UP_FALSE_END);
				break;
			
			case 3:
				GameController.GetInstance().GetUIController().endText.gameObject.SetActive(true);
				break;

            case 4:
                GameController.GetInstance().GetUIController().cutoffUI.LaunchBink(this, BlinkType.INTRO_SIMU);
                break;
		}
		}
	}
	
	public float GetTransitionDelay()
    {
		return 0;
	}

    public bool SwitchCamera()
    {
		GameController gameController = GameController.GetInstance();
		
        // simuLauncherFlag is OFF for the first cutoff of either sequence. The second sequence
        // sets it ON below, so that sequence's next cutoff takes the else branch and resumes the
        // portal's place.
        if (simuLauncherFlag.GetState() == (int) SwitchStateBase.OFF) {
			CameraController cameraController = gameController.GetCameraController();
            gameController.GetPlayerController().GetHumanoid().ForceStopAction();

            if (onSimuFlag.GetState() == (int)SwitchStateBase.OFF) {
			    cameraController.LookToCameraDefinition(travellingCamera, true);
			    cameraController.SetCameraTrigger("BadEndingTravelling");

				// Only the bad ending path starts the credits here; the false ending path uses
				// falseEndCamera instead.
				gameController.uiController.LaunchCredits();
			}
			else {
				simuLauncherFlag.ForceState((int)SwitchStateBase.ON, false);
				cameraController.LookToCameraDefinition(falseEndCamera, true);
			    cameraController.SetCameraTrigger("FalseEndingTravelling");
			}
			// Both paths raise the travelling flag and apply the inspector skybox offset and scale
			// to the color effect.
			travellingFlag.ForceState((int)SwitchStateBase.ON, false);
			cameraController.GetColorEffect().skyboxOffset = skyboxOffset;
			cameraController.GetColorEffect().skyboxScale = skyboxScale;
		} else {
			Portal portal = targetPortalLoader.SearchPortal();
			gameController.GetUIController().endText.gameObject.SetActive(false);
			// Resumes the portal's place with its zone camera. The player is then moved to the
			// portal exit and faces the portal's forward direction flattened to x and z, and the
			// camera snaps to that zone.
			gameController.GetPlaceController().ResumePlace(portal.GetPlace(), portal, true, true, true, portal.GetZoneCamera());
			
			gameController.GetPlayerController().GetHumanoid().ChangePosition(portal.GetExit(true), new Vector2(portal.transform.forward.x, portal.transform.forward.z), true);
            gameController.GetPlayerController().GetHumanoid().Stop(false, false, true);
			gameController.GetCameraController().LookToCameraDefinition(portal.GetZoneCamera(), true);
		}
		// Always reports success.
		return true;
	}
	
	/// <summary>
	/// Mirrors SwitchCamera: EXIL place 2 while simuLauncherFlag is OFF, otherwise the portal
	/// loader's level and place.
	/// </summary>
	public PlaceId GetTargetPlaceId () {
		if (simuLauncherFlag.GetState() == (int) SwitchStateBase.OFF) {
			return new PlaceId(LevelType.EXIL, 2);
		}
		else {
			return new PlaceId(targetPortalLoader.level, targetPortalLoader.placeId);
		}
	}
}
