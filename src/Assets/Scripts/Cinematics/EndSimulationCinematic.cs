/*
 * Ends a simulation sequence: step 0 loads the target portal loader's place, and step 1 starts the
 * SIMU_END cutoff with this object as its definition. SwitchCamera then resumes that place at the
 * portal and forces the portal's interactive state. It also puts the player at the exit facing the
 * portal's forward direction, snaps the camera to the portal's zone, and lets the portal try to
 * start its action automatically.
 */
using UnityEngine;

public class EndSimulationCinematic : AbstractCinematic, CutoffDefinition {

	public PortalLoader targetPortalLoader;

	public override void LaunchCinematic(int cinematicId){
		switch (cinematicId) {
		case 0:
			GameController.GetInstance().GetPlaceController().LoadPlace(targetPortalLoader.level, targetPortalLoader.placeId, true, false);
			break;
		case 1:
			GameController.GetInstance().GetUIController().cutoffUI.LaunchBink(this, BlinkType.SIMU_END);
			break;
		}
	}
	
	public float GetTransitionDelay(){
		return 0;
	}
	
	public bool SwitchCamera(){
		GameController gameController = GameController.GetInstance();
		Portal portal = targetPortalLoader.SearchPortal();
		HumanoidMove player = gameController.GetPlayerController().GetHumanoid();
		gameController.GetPlaceController().ResumePlace(portal.GetPlace(), portal, true, true, true, portal.GetZoneCamera());
        portal.ForcePortalActionInteractiveState();

        player.ChangePosition(portal.GetExit(true), new Vector2(portal.transform.forward.x, portal.transform.forward.z), true);
        player.Stop(false, false, true);
        gameController.GetCameraController().LookToCameraDefinition(portal.GetZoneCamera(), true);
        portal.TryLaunchActionAuto(player, false);
		return true;
	}
	
	public PlaceId GetTargetPlaceId () {
		return new PlaceId(targetPortalLoader.level, targetPortalLoader.placeId);
	}
}
