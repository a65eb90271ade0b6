/*
 * Shows the powder pour of the balance. LaunchAction activates this object with the machine sound,
 * StopPowder stops the sound and the animation, and StopAction hides it and launches the arm.
 * IsOnAction holds while the object is active or the arm still waits.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using UnityEngine;

public class TransmutationBalancePowderPuzzle : MonoBehaviour
{
    public Animator animator;
    public TransmutationBalanceArmPuzzle arm;

    public void Init()
    {
        arm.Init();
    }
    public void Resume()
    {
        gameObject.SetActive(false);
        arm.Resume();
    }

    public void LaunchAction()
    {
        SoundUtils.PostEvent("Play_transmu_machineOn", arm.gameObject);
        gameObject.SetActive(true);
    }

    public void StopAction()
    {
        gameObject.SetActive(false);
        arm.Launch();
    }

    public void StopPowder()
    {
        SoundUtils.PostEvent("Stop_transmu_machineOn", arm.gameObject);
        animator.SetTrigger("Stop");
    }

    public bool IsOnAction()
    {
        return gameObject.activeSelf || arm.IsOnAction();
    }
}
