/*
 * Plays a crypt intro in a normal or a simu variant chosen by the simu field. Steps 0 to 5 show
 * the sarcophagus, play a stringer, drive the intro text animator with sounds 0 to 2, and enable
 * the bloom animator. The last step then starts the INTRO cutoff with this object as its
 * definition. SwitchCamera snaps to startCamera, sets the variant's ending camera trigger, hides
 * both sarcophagus objects and shows the cursor again. GetTargetPlaceId picks SIMULATION 0 or
 * ABBAYE 0 by the same flag.
 */
using UnityEngine;

public class CrypteIntroCinematic : AbstractCinematic, CutoffDefinition {
	public ZoneCamera startCamera;
	public GameObject sarcophage;
	public Animator sarcophageBloom;
	public bool simu;

	public float GetTransitionDelay(){
		return 0;
	}

	public bool SwitchCamera(){
        GameController gameController = GameController.GetInstance();
		gameController.GetCameraController().LookToCameraDefinition(startCamera, true);
		if (simu) {
			// Only the simu variant reopens the journal button, matching step 0, which closes it
			// in that variant.
			gameController.GetUIController().journalOpenUI.ReOpenJournalButton();
			gameController.GetCameraController().SetCameraTrigger("EndIntroSimu");
		}
		else {
			gameController.GetCameraController().SetCameraTrigger("EndIntro");
		}
        sarcophageBloom.gameObject.SetActive (false);
        sarcophage.SetActive(false);
        gameController.GetInputsController().DisplayCursor(true);
		return true;
	}
	
	public override void LaunchCinematic(int cinematicId){
		GameController gameController = GameController.GetInstance();

		switch (cinematicId) {
		case 0:
            sarcophageBloom.gameObject.SetActive (true);
            // The bloom object is shown with its animator disabled; step 3 enables the animator
            // later.
            sarcophageBloom.enabled=false;
            sarcophage.SetActive(true);
                if (simu) {
					gameController.GetPlaceController().PlayStringer("Exil_introGlitch");
                    gameController.GetUIController().journalOpenUI.CloseJournalButton(true);
				}
				else {
                    gameController.GetPlaceController().PlayStringer("Intro_abbaye");
                }
			break;
		
		case 1:
            Animator introTextAnimator = gameController.GetUIController().introTextAnimator;
			introTextAnimator.gameObject.SetActive(true);
			if (simu) {
				// The Simu integer tells the intro text animator which variant to show: 1 for
				// simu, 0 otherwise.
				introTextAnimator.SetInteger("Simu", 1);
			}
			else {
				introTextAnimator.SetInteger("Simu", 0);
            }
            PlaySound(0);
            break;
		
		case 2:
            gameController.GetUIController().introTextAnimator.SetTrigger("NextText");
			PlaySound(1);
			break;
		
		case 3:
            sarcophageBloom.enabled=true;
            break;

        case 4:
            PlaySound(2);
            break;

		case 5:
			gameController.GetUIController().cutoffUI.LaunchBink(this, BlinkType.INTRO);
			gameController.GetUIController().introTextAnimator.gameObject.SetActive(false);
			break;
		}
    }
	
	public PlaceId GetTargetPlaceId () {
		if (simu) {
			return new PlaceId(LevelType.SIMULATION, 0);
		}
		else {
			return new PlaceId(LevelType.ABBAYE, 0);
		}
	}
}
