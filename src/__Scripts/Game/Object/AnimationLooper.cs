/*
 * Fires the Animator's "Start" trigger on a timer, first after initialDelay from Resume and then
 * loopDelay after each StopAction call. While waiting it counts down in Loop. Once triggered it
 * stays in state 1 and does not count again until StopAction rearms it.
 */
using UnityEngine;

public class AnimationLooper : AbstractOperated
{
    ////PUBLIC

    public float initialDelay;
    public float loopDelay;

    ////PRIVATE

    private Animator animator;

    private bool onAnimation;
    private float timeLeft;


    ////////////
    /// UNITY
    ///////////

    override public void Init()
    {
        animator = GetComponent<Animator>();
    }

    override public void Resume()
    {
        onAnimation = false;
        // Example: initialDelay 2 and loopDelay 5 trigger at 2 s, then 5 s after every StopAction.
        timeLeft = initialDelay;
    }

    override public void Loop()
    {
        if (onAnimation == false)
        {
            timeLeft -= Time.deltaTime;

            // The flag stops the countdown, so the trigger is sent only once per cycle.
            if (timeLeft <= 0)
            {
                onAnimation = true;
                animator.SetTrigger("Start");
            }
        }
    }

    override public void LateLoop()
    {
    }

    override public void PhysicLoop()
    {
    }

    override public bool IsOnAction()
    {
        return false;
    }

    override public bool IsCinematic()
    {
        return false;
    }

    public void ForceState(int newState)
    {
    }

    override public int GetState()
    {
        if (onAnimation == false)
        {
            return 0;
        }

        return 1;
    }

    override public int GetNbState()
    {
        return 2;
    }

    override public bool IsOnAnimation()
    {
        return IsOnAction();
    }

    public void StopAction()
    {
        onAnimation = false;
        timeLeft = loopDelay;
    }
}
