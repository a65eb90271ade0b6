/*
 * Plays the arm step of the balance. Launch starts its animation and sound, updates the puzzle
 * lights, sets its light to 2 and waits until StopAnimation. StopAnimation clears the light and
 * reports element -3 to TransmutationBalancePuzzle.
 */
using UnityEngine;

public class TransmutationBalanceArmPuzzle : MonoBehaviour
{
    public Animator animator;
    public TransmutationBalanceLightPuzzle lightPuzzle;
    public TransmutationBalancePuzzle puzzle;
    bool waitAnimation;

    public void Init()
    {
        // Added when missing so the Wwise events posted on this object have an AkGameObj.
        if(GetComponent<AkGameObj>() == null)
        {
            gameObject.AddComponent<AkGameObj>().isEnvironmentAware = false;
        }
    }

    public void Resume()
    {
        waitAnimation = false;
        lightPuzzle.SetState(0);
    }

    public void Launch()
    {
        animator.SetTrigger("Launch");
        SoundUtils.PostEvent("Play_transmu_bolVerse", gameObject);
        puzzle.UpdateLights(true);
        lightPuzzle.SetState(2);
        waitAnimation = true;
    }

    public bool IsOnAction()
    {
        return waitAnimation;
    }

    public void StopAnimation()
    {
        waitAnimation = false;
        lightPuzzle.SetState(0);
        puzzle.ClicOnElement(-3);
    }
}
