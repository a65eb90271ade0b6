/*
 * Wraps the balance light animator. SetState writes the State integer, and LaunchError plays Error
 * and reports busy through IsOnAction until StopAnimation clears it.
 */
using UnityEngine;

public class TransmutationBalanceLightPuzzle : MonoBehaviour
{
    public Animator animator;

    private bool waitAnimation;

    public void Resume()
    {
        waitAnimation = false;
        SetState(0);
    }

    public void LaunchError()
    {
        animator.SetTrigger("Error");
        waitAnimation = true;
    }

    public void SetState(int state)
    {
        animator.SetInteger("State", state);
    }

    public bool IsOnAction()
    {
        return waitAnimation;
    }

    public void StopAnimation()
    {
        waitAnimation = false;
    }
}
