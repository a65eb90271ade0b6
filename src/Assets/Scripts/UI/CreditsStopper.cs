/*
 * Each Loop makes its own object's active state follow whether a click is held, and changes
 * nothing while the load UI is active. StopCredits launches that load UI with true.
 */
using UnityEngine;

public class CreditsStopper : MonoBehaviour {
    
    public void Loop()
    {
        GameController gameController = GameController.GetInstance();
        if (gameController.GetUIController().loadUI.gameObject.activeSelf)
        {
            return;
        }
        if (gameObject.activeSelf)
        {
            if (!gameController.GetInputsController().IsOnClic())
            {
                gameObject.SetActive(false);
            }
        }
        else if (gameController.GetInputsController().IsOnClic())
        {
            gameObject.SetActive(true);
        }
    }

    public void StopCredits()
    {
        GameController.GetInstance().GetUIController().loadUI.Launch(true);
    }
    
}
