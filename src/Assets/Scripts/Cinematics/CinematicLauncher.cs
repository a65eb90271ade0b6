/*
 * Forwards a numbered cinematic step to the current place's cinematic.
 */
using UnityEngine;

public class CinematicLauncher : MonoBehaviour {

	public void LaunchCinematic (int cinematicId){
		GameController.GetInstance().GetPlaceController().GetCurrentPlace().GetCinematic().LaunchCinematic(cinematicId);
	}
}
