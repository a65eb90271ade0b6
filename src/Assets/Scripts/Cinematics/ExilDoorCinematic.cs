/*
 * Drives a sequence on the player humanoid: stop, look at robotLeft, fear, electrocution, then two
 * cutoffs at steps 5 and 7, each with this object as definition. The switches record progress:
 * lightningSwitch during the electrocution, onSimuSwitch and displayPlayerOnFloor after the first
 * cutoff. SwitchCamera uses displayPlayerOnFloor to tell the two cutoffs apart, so it has to
 * alternate with them in order. GetTargetPlaceId always returns EXIL place 5.
 */
using UnityEngine;

public class ExilDoorCinematic : AbstractCinematic, CutoffDefinition {
	public InvisibleSwitch lightningSwitch;
	public InvisibleSwitch startCinematicSwitch;
	public InvisibleSwitch onSimuSwitch;
	public ActionInteractive walkBackLauncher;
	public Operated cinematic;
	public Transform robotLeft;

	public InvisibleSwitch displayPlayerOnFloor;
	public Animator playerAuSol;

	public override void LaunchCinematic(int cinematicId){
		GameController gameController = GameController.GetInstance();
		HumanoidMove humanoidMove = gameController.GetPlayerController().GetHumanoid();
		
		switch (cinematicId) {
		case 0:
			gameController.GetPlaceController().PlayStringer("Drone");
			gameController.PlayGlobalSound("Play_drones_sequence");
			humanoidMove.Stop(false, false, true);
			break;
		
		case 1:
			humanoidMove.LookAt(robotLeft.transform.position);
			break;
		
		case 2:
			humanoidMove.StartAction(HumanoidActionType.FEAR_IDLE, null);
			break;

		case 3:
			// walkBackLauncher is switched ON before it is passed to the FEAR action.
			walkBackLauncher.ForceState((int)SwitchStateBase.ON, false);
			humanoidMove.ForceStopAction();
			humanoidMove.StartAction(HumanoidActionType.FEAR, walkBackLauncher, false);
			break;

		case 4:
			// The player leaves its anchor and the fear action is stopped before the ELECTROCUTE
			// action and the lightning switch start.
			humanoidMove.QuitAnchor();
			humanoidMove.ForceStopAction();
			humanoidMove.StartAction(HumanoidActionType.ELECTROCUTE, null);
            lightningSwitch.ForceState((int)SwitchStateBase.ON, false);
            break;

		case 5:
			GameController.GetInstance().GetUIController().cutoffUI.LaunchBink(this, BlinkType.ELECTROCUTE);
			break;

        case 6:
            playerAuSol.SetTrigger("Reveil");
            break;

        case 7:
            GameController.GetInstance().GetUIController().cutoffUI.LaunchBink(this, BlinkType.WAKE_UP_GLICH);
            break;
		}
	}
	
	public float GetTransitionDelay(){
		return 0;
	}

    public bool SwitchCamera(){
        PlayerController playerController = GameController.GetInstance().GetPlayerController();
        HumanoidMove humanoidMove = playerController.GetHumanoid();
        // displayPlayerOnFloor alternates the two cutoffs. The first call finds it OFF, so it
        // clears the lightning, sets onSimuSwitch, hides the player and sets the flag ON. The
        // second call finds it ON, so it clears the flag and startCinematicSwitch, stops the
        // cinematic, and shows the player waking up facing robotLeft.
        if (displayPlayerOnFloor.GetState() == (int)SwitchStateBase.OFF) {
            humanoidMove.ForceStopAction();
            lightningSwitch.ForceState((int)SwitchStateBase.OFF, false);
            onSimuSwitch.ForceState((int)SwitchStateBase.ON, false);
            playerController.DisplayPlayer(false);

            displayPlayerOnFloor.ForceState((int)SwitchStateBase.ON, false);
        } else {
            startCinematicSwitch.ForceState((int)SwitchStateBase.OFF, false);
            displayPlayerOnFloor.ForceState((int)SwitchStateBase.OFF, false);

            cinematic.StopAction();
            playerController.DisplayPlayer(true);
            humanoidMove.LookAt(robotLeft.transform.position);
            humanoidMove.StartAction(HumanoidActionType.WAKE_UP, null, false);
        }
        return true;
    }
	
	public PlaceId GetTargetPlaceId () {
		return new PlaceId(LevelType.EXIL, 5);
	}
}
