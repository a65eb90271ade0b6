/*
 * Runs a multi-state animated object whose state follows a list of conditions. Each Loop takes the
 * target from the first valid condition. When the target differs from the current state, Loop
 * plays the clip of the first transition between them and marks the object busy. No further state
 * change happens until StopAction clears onAction. Resume sets the starting state, either snapping
 * straight to it or playing it in, as initAnimation chooses.
 */
using UnityEngine;

public class Operated : AbstractOperated
{
    ////PUBLIC

    public OperatedInitAnimation initAnimation;

    /// <summary>
    /// Order matters: GetTargetState takes the first valid condition, so earlier entries win.
    /// </summary>
    public AbstractInteractiveState.OperatedCondition[] conditions;

    public AbstractInteractiveState.OperatedTransition[] transitions;

    public bool launchCinematic;

    public bool backgroundAction;

    /// <summary>
    /// Makes transitions match on their final state alone, ignoring the state they start from.
    /// </summary>
    public bool checkOnlyFinalState;

    public AnimatorParam[] animatorParams;

    public PNJ pnjToAlert;

    ////PRIVATE

    private Animator animator;
    private bool onAction;
    private int currentState;

    ////////////
    /// UNITY
    ///////////

    override public void Init()
    {
        animator = GetComponentInChildren<Animator>();

        InitSound();
    }

    override public void Resume()
    {
        if (initAnimation == OperatedInitAnimation.OFF)
        {
            currentState = GetTargetState();
            if (currentState < 0)
            {
                currentState = 0;
            }

            // Turned off so the pose sampled below is not overwritten; PlayAnimation turns it back
            // on for a loop clip.
            animator.enabled = false;

            bool first = true;
            foreach (AbstractInteractiveState.OperatedTransition transition in transitions)
            {
                if (first == true && transition.finalState == currentState)
                {
                    // With no loop clip, the transition's clip is sampled at its last frame, which
                    // shows the finished pose without playing it.
                    if (transition.loopClipName.Length <= 0)
                    {
                        ForceOnAnimationEnd(transition.clipName);
                    }
                    else
                    {
                        PlayAnimation(transition.loopClipName);
                    }
                    first = false;
                    break;
                }
            }

            // If no transition ends at this state, the first frame of a transition leaving it is
            // shown instead; checkOnlyFinalState skips this fallback.
            if (!checkOnlyFinalState && first == true)
            {
                foreach (AbstractInteractiveState.OperatedTransition transition in transitions)
                {
                    if (transition.initalState == currentState)
                    {
                        ForceOnAnimationBegin(transition.clipName);
                        first = false;
                        break;
                    }
                }
            }

            // Cleared even when a loop clip was started above, so that clip never blocks Loop.
            onAction = false;
        }
        else
        {
            // -1 makes the Loop call below act as if coming from no state, so only transitions
            // whose initalState is -1 match, unless checkOnlyFinalState is set.
            currentState = -1;

            Loop();

            // Still -1 means Loop changed nothing, so the object rests in state 0 with its
            // Animator off.
            if (currentState < 0)
            {
                currentState = 0;

                animator.enabled = false;

                onAction = false;
            }
            else
            {
                // ANIMATION_WITHOUT_ACTION lets the intro clip play while Loop keeps evaluating;
                // ANIMATION_WITH_ACTION keeps the object busy until StopAction.
                onAction = initAnimation == OperatedInitAnimation.ANIMATION_WITH_ACTION;
            }
        }
    }

    override public void Loop()
    {
        if (isActiveAndEnabled == true && !onAction)
        {
            int targetState = GetTargetState();

            if (animatorParams != null)
            {
                foreach (AnimatorParam param in animatorParams)
                {
                    // Each listed parameter receives another object's state as a float on every
                    // frame in which this object is idle.
                    animator.SetFloat(param.paramName, (param.state).GetState());
                }
            }

            if (targetState != currentState)
            {
                foreach (AbstractInteractiveState.OperatedTransition transition in transitions)
                {
                    // Only the first matching transition plays. A target of -1 matches only a
                    // transition whose finalState is -1, and with no match the state stays and is
                    // tried again next frame.
                    if ((checkOnlyFinalState || transition.initalState == currentState) && transition.finalState == targetState)
                    {
                        PlayAnimation(transition.clipName);
                        if (transition.hasSavePortal)
                        {
                            PlaceController controller = GameController.GetInstance().GetPlaceController();
                            controller.GetGameSave().SavePlace(controller.GetCurrentPlace());
                        }
                        currentState = targetState;
                        return;
                    }
                }
            }
        }
    }

    override public void LateLoop()
    {
    }

    override public void PhysicLoop()
    {
    }

    private int GetTargetState()
    {
        foreach (AbstractInteractiveState.OperatedCondition condition in conditions)
        {
            if (condition.IsValid() == true)
            {
                return condition.targetState;
            }
        }
        return -1;
    }

    private void ForceOnAnimationBegin(string animationName)
    {
        foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
        {
            // Clip names are compared with the controller's clips regardless of case; with no
            // match the pose is left unchanged.
            if (clip.name.ToUpper().Equals(animationName.ToUpper()))
            {
                clip.SampleAnimation(gameObject, 0);
                return;
            }
        }
    }

    private void ForceOnAnimationEnd(string animationName)
    {
        foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
        {
            if (clip.name.ToUpper().Equals(animationName.ToUpper()))
            {
                clip.SampleAnimation(gameObject, clip.length);
                return;
            }
        }
    }

    public void PlayAnimation(string clipName)
    {
        // Ignored while busy, so a clip that is already playing is never cut off by another call.
        if (!onAction)
        {
            animator.enabled = true;
            animator.Play(clipName, 0);

            onAction = true;
        }
    }

    override public bool IsOnAction()
    {
        return onAction && !backgroundAction;
    }

    override public bool IsOnAnimation()
    {
        return onAction;
    }

    public bool IsOnAnchorAction()
    {
        return onAction;
    }

    override public bool IsCinematic()
    {
        return launchCinematic && onAction;
    }

    public void StopAction()
    {
        onAction = false;
    }

    override public int GetState()
    {
        return currentState;
    }

    override public int GetNbState()
    {
        if (transitions == null)
        {
            return 2;
        }

        if (checkOnlyFinalState)
        {
            return transitions.Length;
        }

        // Each case maps a full set of n*(n-1) transitions back to n states, e.g. 12 = 4*3 gives
        // 4; any other count gives 2.
        switch (transitions.Length)
        {
            case 30:
                return 6;
            case 20:
                return 5;
            case 12:
                return 4;
            case 6:
                return 3;
            default:
                return 2;
        }
    }

    public void ForceStop()
    {
        if (animator != null)
        {
            animator.enabled = false;
        }
    }

    public Animator GetAnimator()
    {
        return animator;
    }

    public void SetTrigger(string triggerName)
    {
        animator.enabled = true;
        // Unlike PlayAnimation, this does not check onAction first, and it marks the object busy
        // until StopAction.
        onAction = true;

        animator.SetTrigger(triggerName);
    }

    public void AlertPnj()
    {
        if (pnjToAlert != null)
        {
            // The PNJ is alerted only in places where CanCover is true, by calling
            // ForceDetectPlayer with null.
            if (GameController.GetInstance().GetPlaceController().GetCurrentPlace().CanCover())
            {
                pnjToAlert.ForceDetectPlayer(null);
            }
        }
    }

    public void RefreshItems()
    {
        GameController gameController = GameController.GetInstance();
        gameController.GetUIController().inventoryUI.RefreshItems(true, true, gameController.GetPlaceController().GetCurrentPlace());
    }

    public enum OperatedInitAnimation
    {
        OFF = 0,
        ANIMATION_WITHOUT_ACTION = 1,
        ANIMATION_WITH_ACTION = 2
    }

    [System.Serializable]
    public class AnimatorParam
    {
        public string paramName;
        public AbstractInteractiveState state;
    }
}
