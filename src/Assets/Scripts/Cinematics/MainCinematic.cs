/*
 * Forwards numbered cinematic steps to the current place's cinematic and lets callers force the
 * player humanoid's speed.
 */
using UnityEngine;

public class MainCinematic : MonoBehaviour {

	public void LaunchCinematic(int cinematicId) {
		GameController.GetInstance().GetPlaceController().GetCurrentPlace().GetCinematic().LaunchCinematic(cinematicId);
	}

	public void ForcePlayerSpeed(float newSpeed){
		GameController.GetInstance().GetPlayerController().GetHumanoid().ForceSpeed(newSpeed);
	}
}
