/*
 * Plays the exit transition. Launch passes end-game info to the platform controller and triggers
 * the "Out" or "OutLong" animation, and EndAnimation returns to the title screen.
 */
using UnityEngine;

public class LoadUI : MonoBehaviour {
	public void Init() {
		gameObject.SetActive(true);
		animator = GetComponent<Animator>();
		// The animator stays disabled until Launch, so nothing plays while the object is hidden.
		animator.enabled = false;
		gameObject.SetActive(false);
	}

    public void Launch(bool outLong) {
        Launch(outLong, false);
    }

	public void Launch(bool outLong, bool endDemo) {
        GameController controller = GameController.GetInstance();
        if (endDemo) {
            // The validated rune count is reported only at the end of the demo; every other exit
            // reports -1.
            controller.GetPlateformController().SetEndGameInfos(controller.GetLanguageController().GetNbValidedRunes(), controller.GetInputsController().GetControllerType());
        } else {
            controller.GetPlateformController().SetEndGameInfos(-1, controller.GetInputsController().GetControllerType());
        }
        gameObject.SetActive(true);
		// The animator is enabled before the trigger is set, so the trigger is processed by a
		// running animator.
		animator.enabled = true;
		if (outLong) {
			animator.SetTrigger("OutLong");
		} else {
			animator.SetTrigger("Out");
		}
	}

	public void EndAnimation() {
		GameController.GetInstance().GetPlaceController().BackToTitle();
	}

	#region private members

	Animator animator;

	#endregion
}
