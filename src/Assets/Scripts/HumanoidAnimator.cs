using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives a child Animator from the state of a HumanoidMove. Init must run first: it caches the
/// Animator and its trigger names, and records which type floats exist. Restart must run before
/// Loop, because Loop and ChangeAnimation call Contains on previousAnimation, which is null until
/// Restart sets it. Loop then runs every frame: it blends floats and fires the Move, Stop or pick
/// trigger unless an action or talk holds the animation. StartAction and StartTalk fire through
/// ChangeAnimation, and StopAction and StopActionsAnimation release them.
/// </summary>
public class HumanoidAnimator : MonoBehaviour
{
    // == FIELDS ==

    // The state machine parameters
    private const string IDDLE = "Stop";
    /// <summary>
    /// These constants are trigger names, and they are also the values stored in previousAnimation,
    /// which the switch in Loop compares against. StopLong is fired instead of Stop when the
    /// previous trigger contained "Action" or "Talk".
    /// </summary>
    private const string IDDLE_LONG = "StopLong";
    private const string MOVE = "Move";
    /// <summary>
    /// PICK is fired with isAction true. Because its name contains "Action", a pick counts as an
    /// action both for the flags and for the substring checks on previousAnimation.
    /// </summary>
    private const string PICK = "ActionPick";

    // The available animation types
    private static string[] ANIMATION_TYPES = new string[] {
        "DefaultAnimation",
        "PreyAnimation",
        "TorchAnimation",
        "PatrolAnimation",
        "LanceAnimation",
        "BigBoxAnimation",
        "LittleBoxAnimation",
        "SwordAnimation",
        "SitAnimation",
        "StealthAnimation",
        "BottleAnimation",
        "BraseroAnimation",
        "LanternAnimation"
    };

    // The available action animations
    private static string[] ACTION_TYPES = new string[] {
        "ActionOn", "ActionOff", "ActionUnlock", "ActionPull", "ActionLaunch",
        "ActionOpen", "ActionClose", "ActionPush", "ActionLookAround", "ActionSurprised",
        "ActionTryUnlock", "ActionSearch", "ActionJournal", "ActionCaught", "ActionGrabPull",
        "ActionGrabPush", "ActionGrabEchelle", "ActionNope", "ActionLookDown",
        "ActionGiveDown", "ActionTakeDown", "ActionSearchDown", "ActionFoundDown",
        "ActionTakeTable", "ActionGuardOpen", "ActionGuardClose", "ActionTurn",
        "ActionPickDown", "ActionUseLens", "ActionNewTatoo", "ActionPickLance",
        "ActionPushLance", "ActionPickUp", "ActionRun", "ActionTerminal",
        "ActionDownHitLeft", "ActionDownHitRight", "ActionPickBigBox", "ActionPoseBigBox",
        "ActionPoseUpBigBox", "ActionPickLittleBox", "ActionPoseLittleBox", "ActionPoseUpLittleBox",
        "ActionPoseUp2BigBox", "ActionPickBottle", "ActionPoseBottle", "ActionPoseUpBottle",
        "ActionPickEpee", "ActionPoseEpee", "ActionPickBrasero", "ActionPoseBrasero",
        "ActionRunShort", "ActionRunFailed", "ActionPickFilterItem", "ActionPickBottleItem",
        "ActionPoseFilterItem", "ActionLookTelescope", "ActionPoseBottleItem", "ActionTakeTool",
        "ActionTakeFruit", "ActionJump", "ActionSearchWayDow", "ActionSearchWater",
        "ActionGiveItem", "ActionTakeItem", "ActionPickTorch", "ActionLookFloor",
        "ActionPickLantern", "ActionLookLantern", "ActionPickAlliage",
        "ActionFairyDoorOK", "ActionFairyDoorKO",
        "ActionBadEndingJournal", "ActionBadEndingAbandon",
        "ActionEndMachine", "ActionStun", "ActionStun2", "ActionElectrocute", "ActionFear", "ActionWakeUp",
        "ActionFalseEndingAbandon", "ActionFearIdle", "ActionPodWakeUp", "ActionWagonDown", "ActionPickLingot",
        "ActionSwitchBroken", "ActionFearMonster", "ActionTelepherique", "ActionPetTheCat",
        "ActionDropAlliage", "ActionFindBriquet"
    };

    // The available talk animations
    private static string[] TALK_TYPES = new string[] { "TalkRandom", "TalkNegative", "TalkHey", "TalkThanks", "TalkShow", "TalkCome",
        "TalkMe", "TalkGive", "TalkStop", "TalkRead", "TalkTake", "TalkHey2", "TalkGive2", "TalkCome2", "TalkNegative2", "TalkShow2",
        "TalkLaugh", "TalkSing", "TalkAngry" };

    [Header("IDDLE")]
    public int nbIddleAnimation;
    /// <summary>
    /// When true, a countdown in Loop picks a new RandomIddle value and blends to it. When false,
    /// RandomIddle is written directly and LookPlayer is blended instead.
    /// </summary>
    public bool autoChangeIddle;
    /// <summary>
    /// These are the float bounds, in seconds, for each countdown drawn by Restart and by Loop when
    /// the timer expires.
    /// </summary>
    public float iddleChangeTimeMin;
    public float iddleChangeTimeMax;

    public Transform lookPivot;
    public Transform leftHandPivot;
    public Transform rightHandPivot;
    public Transform thoraxPivot;
    public Transform headPivot;
    public Transform leftArmPivot;
    public Transform rightArmPivot;
    /// <summary>
    /// animatorId passed to PlaySubAnimator or StopSubAnimator must be a valid index into this
    /// array.
    /// </summary>
    public Animator[] subAnimators;

    [Header("MOVE")]
    public AnimationCurve walkRunCurve;
    /// <summary>
    /// The MoveBack float is only written when this is true. Loop also requires
    /// humanoid.IsWalkBack() before it blends MoveBack towards 1.
    /// </summary>
    public bool canMoveBack;

    [Header("BLEND")]
    public float iddleBlendSpeed;
    public float runWalkBlendSpeed;
    public float upDownBlendSpeed;
    public float leftRightBlendSpeed;

    /// <summary>
    /// StartTalk sets RandomTalk with the integer Random.Range(0, nbTalkAnimation), so the values
    /// run from 0 to nbTalkAnimation - 1.
    /// </summary>
    [Header("TALK")]
    public int nbTalkAnimation;

    [Header("COVER")]
    public AnimationCurve coverDownMoveCurve;
    public AnimationSpeed coverRunAnimationSpeed;
    /// <summary>
    /// GetPositionOffset returns this while the humanoid is down and not on a LinkSpot. It returns
    /// bixBoxPositionOffset for BIG_BOX when no action runs.
    /// </summary>
    public Vector3 coverPositionOffset;
    public Vector3 bixBoxPositionOffset;

    [Header("SOUND")]
    public FootStepSound footStepSound;
    /// <summary>
    /// PlaySound(int) indexes this array. Entries are trimmed, and null or blank ones post nothing.
    /// </summary>
    public string[] soundEvents;

    private Animator humanoidAnimator;
    /// <summary>
    /// This holds the last trigger name that ChangeAnimation actually fired.
    /// </summary>
    private string previousAnimation;
    /// <summary>
    /// Loop only decrements this while it is above 0, so the value 0 set by Restart in manual mode
    /// keeps the timer off.
    /// </summary>
    private float newIddleTimeLeft;
    /// <summary>
    /// This is the target value for the RandomIddle float, set by StartIddle, by the auto timer, or
    /// by Init to 0.
    /// </summary>
    private int currentIddleAnimation;

    // Animation types animator values
    private float[] refAnimationTypes;

    /// <summary>
    /// ChangeAnimation sets this and actionAnimation together. StopAction clears only this one, and
    /// StopActionsAnimation clears only actionAnimation. StartAction is ignored while this is true.
    /// </summary>
    private bool action; // Do we play an animation for an other action that playing it
    private bool actionAnimation; // Do we play an animation for an other action that playing it

    /// <summary>
    /// These talk flags work like the action flags. Loop keeps choosing its own animation only
    /// while all four flags are false.
    /// </summary>
    private bool talkAction; // Do we play an animation for an other action that playing it
    private bool talkAnimation; // Do we play an animation for an other action that playing it

    private bool canCover;

    /// <summary>
    /// These are all Trigger parameter names. ChangeAnimation resets every one of them before
    /// setting a new trigger, so that an earlier unconsumed trigger cannot fire later.
    /// </summary>
    private List<string> triggers;

    /// <summary>
    /// A negative value turns off footsteps, footStepSound.UpdateSwitches and PlaySound(int).
    /// </summary>
    private int footStepId;
    private bool playFootStep;

    /// <summary>
    /// Restart resets this to "". It stays null between Init and the first Restart.
    /// </summary>
    private string currentTalkAnimation;
    /// <summary>
    /// StartSpeech consumes this once and then clears it.
    /// </summary>
    private SpeechUI talkSpeech;

    /// <summary>
    /// Loop applies this last, so a speed of 0 overrides the anchor speed and every other speed
    /// choice.
    /// </summary>
    private bool onPause;

    // Animation states and assigned values
    private float walkRunOld;
    /// <summary>
    /// Each Old field is the last value written to its Animator float. BlendParam moves it towards
    /// the target and writes it back.
    /// </summary>
    private float upDownOld;
    private float randomIddleOld;
    private float lookPlayerOld;
    private float leftRightOld;
    private float coverOld;
    private float angleOld;
    private float moveBackOld;

    // == METHODS ==

    public void Init(bool newCanCover, int newFootStepId)
    {
        // GetComponentInChildren also searches this GameObject itself, and takes the first
        // Animator it finds.
        humanoidAnimator = GetComponentInChildren<Animator>();
        footStepId = newFootStepId;

        // Float parameter names are collected so that ANIMATION_TYPES entries the controller lacks
        // can be skipped. Bool and int parameters are ignored.
        HashSet<string> animatorHashSet = new HashSet<string>();

        triggers = new List<string>();

        foreach (AnimatorControllerParameter parameter in humanoidAnimator.parameters)
        {
            if (parameter.type == AnimatorControllerParameterType.Trigger)
            {
                triggers.Add(parameter.name);
            }

            else if (parameter.type == AnimatorControllerParameterType.Float)
            {
                animatorHashSet.Add(parameter.name);
            }
        }

        // Move parameters
        walkRunOld = 0;
        upDownOld = 0;

        randomIddleOld = 0;
        lookPlayerOld = 0;

        leftRightOld = 0;

        coverOld = 0;
        angleOld = 0;

        moveBackOld = 0;

        // WalkRun, UpDown, RandomIddle and LeftRight are written without checking, unlike the type
        // floats below. Cover, Angle and MoveBack are written only when their options are on.
        humanoidAnimator.SetFloat("WalkRun", 0);
        humanoidAnimator.SetFloat("UpDown", 0);
        humanoidAnimator.SetFloat("RandomIddle", 0);

        canCover = newCanCover;
        humanoidAnimator.SetFloat("LeftRight", 0);

        if (canCover)
        {
            humanoidAnimator.SetFloat("Cover", 0);
            humanoidAnimator.SetFloat("Angle", 0);
        }

        if (canMoveBack)
        {
            humanoidAnimator.SetFloat("MoveBack", 0);
        }

        // There is one slot per ANIMATION_TYPES entry. The value -1 marks a float that is absent
        // from the controller, and every later loop skips it. Any other value is the current
        // blended weight, from 0 to 1.
        refAnimationTypes = new float[ANIMATION_TYPES.Length];
        for (int i = 0; i < ANIMATION_TYPES.Length; i++)
        {
            if (animatorHashSet.Contains(ANIMATION_TYPES[i]))
            {
                refAnimationTypes[i] = 0;
                humanoidAnimator.SetFloat(ANIMATION_TYPES[i], 0);
            }

            else
            {
                refAnimationTypes[i] = -1;
            }
        }

        currentIddleAnimation = 0;

        // Action parameters
        action = false;
        actionAnimation = false;

        talkAction = false;
        talkAnimation = false;

        talkSpeech = null;

        playFootStep = false;

        // AkGameObj is added only if missing, with isEnvironmentAware off. It is added before
        // footStepSound.Init receives this gameObject.
        if(GetComponent<AkGameObj>() == null)
            gameObject.AddComponent<AkGameObj>().isEnvironmentAware = false;
        footStepSound.Init(gameObject);

        onPause = false;
    }

    /// <summary>
    /// Returns the animator to the Stop baseline without firing any trigger. It resets timers and
    /// flags and zeroes the move floats. Cover, Angle and the type weights snap straight to the
    /// humanoid's current state instead of blending, and the position offset snaps too.
    /// </summary>
    public void Restart(HumanoidMove humanoid)
    {
        previousAnimation = IDDLE;

        if (autoChangeIddle)
        {
            newIddleTimeLeft = UnityEngine.Random.Range(iddleChangeTimeMin, iddleChangeTimeMax);
        }

        else
        {
            newIddleTimeLeft = 0f;
        }

        action = false;
        actionAnimation = false;

        talkAction = false;
        talkAnimation = false;

        currentTalkAnimation = "";
        talkSpeech = null;

        walkRunOld = 0f;
        upDownOld = 0f;

        // RandomIddle keeps the current iddle choice instead of being reset to 0.
        randomIddleOld = currentIddleAnimation;
        leftRightOld = 0f;

        humanoidAnimator.SetFloat("WalkRun", 0);
        humanoidAnimator.SetFloat("UpDown", 0);
        humanoidAnimator.SetFloat("RandomIddle", currentIddleAnimation);
        humanoidAnimator.SetFloat("LeftRight", 0);

        if (!autoChangeIddle)
        {
            lookPlayerOld = 0f;
            humanoidAnimator.SetFloat("LookPlayer", 0);
        }

        if (canCover)
        {
            // The values snap straight to 1 or 0, so the first Loop frames do not blend into
            // cover.
            coverOld = humanoid.IsDown() ? 1f : 0f;
            angleOld = humanoid.IsOnAngle() ? 1f : 0f;

            humanoidAnimator.SetFloat("Cover", coverOld);
            humanoidAnimator.SetFloat("Angle", angleOld);
        }

        if (canMoveBack)
        {
            moveBackOld = 0f;

            humanoidAnimator.SetFloat("MoveBack", 0);
        }

        RestartAnimatorType(humanoid);

        // The offset is set directly here. Loop only moves it gradually, and only while the
        // humanoid is moving.
        transform.localPosition = GetPositionOffset(humanoid);
    }

    /// <summary>
    /// Sets every present type float to a one-hot weight. The index in ANIMATION_TYPES must match
    /// (int)HumanoidAnimatorType. For example, a type that casts to 2 sets "TorchAnimation" to 1
    /// and every other present type float to 0.
    /// </summary>
    public void RestartAnimatorType(HumanoidMove humanoid)
    {
        HumanoidAnimatorType animatorType = humanoid.GetAnimatorType();

        for (int i = 0; i < ANIMATION_TYPES.Length; i++)
        {
            if (refAnimationTypes[i] != -1)
            {
                float newValue = i == (int)animatorType ? 1f : 0f;

                refAnimationTypes[i] = newValue;
                humanoidAnimator.SetFloat(ANIMATION_TYPES[i], newValue);
            }
        }
    }

    /// <summary>
    /// The cases are checked in order. Down takes priority over big box. GetType().Equals matches
    /// exactly LinkSpot, so a subclass of it still gets the cover offset. GetCurrentSpot() is
    /// dereferenced whenever IsDown() is true.
    /// </summary>
    private Vector3 GetPositionOffset(HumanoidMove humanoid)
    {
        if (humanoid.IsDown() && !humanoid.GetCurrentSpot().GetType().Equals(typeof(LinkSpot)))
        {
            return coverPositionOffset;
        }

        else if (!humanoid.IsOnAction() && humanoid.GetAnimatorType() == HumanoidAnimatorType.BIG_BOX)
        {
            return bixBoxPositionOffset;
        }

        else
        {
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Runs once per frame. It reads the humanoid's state, blends all floats, chooses a trigger
    /// when no action or talk holds, and then sets Animator.speed. Later assignments to speed win,
    /// in this order: the choice here, then the anchor, then pause.
    /// </summary>
    public void Loop(HumanoidMove humanoid)
    {
        GameController gameController = GameController.GetInstance();
        // Move info reading
        float moveAngle = humanoid.GetCurrentUpDownWay();
        float currentMoveSpeed = humanoid.GetCurrentSpeed();

        // A humanoid with IsMoving() true and speed 0, but still 0.5 from its destination, counts
        // as moving. With only NeedUpdatePosition() true, it needs a speed above 0.1.
        bool isMoving = (humanoid.IsMoving() && (currentMoveSpeed > 0f || humanoid.GetDestinationDistance() > 0.1f))
                        || (humanoid.NeedUpdatePosition() && currentMoveSpeed > 0.1f);

        bool isLooking = (humanoid.IsLookingSomething() || humanoid.NeedUpdateRotation());

        bool isDown = humanoid.IsDown();
        bool isOnAngle = humanoid.IsOnAngle();

        HumanoidAnimatorType animatorType = humanoid.GetAnimatorType();

        bool moveBack = canMoveBack && humanoid.IsWalkBack();

        // Walk/Run value computing
        float walkRunOut;
        // Walking/Running
        if (currentMoveSpeed >= humanoid.walkSpeed && humanoid.walkSpeed < humanoid.runSpeed)
        {
            // walkRunOut runs from 0 to 1 between walkSpeed and runSpeed. For example, walk 2 and
            // run 6 at speed 4 gives 0.5.
            walkRunOut = Mathf.Clamp((currentMoveSpeed - humanoid.walkSpeed) / (humanoid.runSpeed - humanoid.walkSpeed), 0f, 1f);
        }
        // iddle (multiplied by -1 to be negative)
        else {
            // Below walkSpeed, walkRunOut runs from -1 to 0. Speed 1 with walk 2 gives -0.5, and a
            // standstill gives -1. If walkSpeed is not below runSpeed, any speed at or above
            // walkSpeed lands here and gives 0.
            walkRunOut = (Mathf.Clamp(currentMoveSpeed / humanoid.walkSpeed, 0f, 1f) - 1f);
        }

        BlendParam("WalkRun", walkRunOut, runWalkBlendSpeed, ref walkRunOld);
        BlendParam("UpDown", moveAngle, upDownBlendSpeed, ref upDownOld);

        // Animations tress : Iddle and Precomputed blends
        // Not in auto change iddle mode : set the current iddle animation
        if (!autoChangeIddle)
        {
            // In manual mode RandomIddle jumps straight to the new value, with no blending.
            if (currentIddleAnimation != randomIddleOld)
            {
                randomIddleOld = currentIddleAnimation;
                humanoidAnimator.SetFloat("RandomIddle", currentIddleAnimation);
            }

            BlendParam("LookPlayer", isLooking ? 1f : 0f, leftRightBlendSpeed, ref lookPlayerOld);
        }

        // In auto change iddle mode :
        // -> If director is looking or patrolling, random is 'locked' to prevent animation change
        // -> Change iddle when a timer is reach
        else
        {
            // Randoom is locked
            if (isLooking && !humanoid.IsOnAction())
            {
                // Blending to -1 holds RandomIddle at a value apart from every valid index while
                // the humanoid looks without an action.
                BlendParam("RandomIddle", -1f, iddleBlendSpeed, ref randomIddleOld);
            }

            // Random iddle
            else
            {
                BlendParam("RandomIddle", currentIddleAnimation, iddleBlendSpeed, ref randomIddleOld);
            }
        }

        if (isDown || isOnAngle)
        {
            // The source of LeftRight depends on the state. In cover or on an angle it comes from
            // the input controller's cover direction. Otherwise it is the move angle while moving,
            // or the look rate when still.
            BlendParam("LeftRight", gameController.GetInputsController().GetCoverDirection(humanoid), leftRightBlendSpeed, ref leftRightOld);
        }

        else
        {
            if (isMoving)
            {
                BlendParam("LeftRight", humanoid.GetMoveAngle(), leftRightBlendSpeed, ref leftRightOld);
            }

            else
            {
                BlendParam("LeftRight", humanoid.GetLookRate(), leftRightBlendSpeed, ref leftRightOld);
            }
        }

        // Type of animation
        // Save computation and transition when animator type can't have changed
        bool actionStopped = !action && !talkAction && (previousAnimation.Contains("Action") || previousAnimation.Contains("Talk"));

        for (int i = 0; i < ANIMATION_TYPES.Length; i++)
        {
            if (refAnimationTypes[i] != -1)
            {
                // Last action was ending -> no need to blend, same animation continue in new state in this case
                if (actionStopped)
                {
                    // Only floats whose weight differs are written, which keeps Animator calls to
                    // changed values.
                    float newValue = (i == (int)animatorType) ? 1f : 0f;

                    if (newValue != refAnimationTypes[i])
                    {
                        refAnimationTypes[i] = newValue;
                        humanoidAnimator.SetFloat(ANIMATION_TYPES[i], newValue);
                    }
                }

                else
                {
                    BlendParam(ANIMATION_TYPES[i], i == (int)animatorType ? 1f : 0f, iddleBlendSpeed, ref refAnimationTypes[i]);
                }
            }
        }

        if (canCover)
        {
            BlendParam("Cover", isDown ? 1f : 0f, upDownBlendSpeed, ref coverOld);
            BlendParam("Angle", isOnAngle ? 1f : 0f, iddleBlendSpeed, ref angleOld);
        }

        if (canMoveBack)
        {
            BlendParam("MoveBack", moveBack ? 1f : 0f, upDownBlendSpeed, ref moveBackOld);
        }

        // This value is recomputed every frame. FootStep and FootStepZoom read it between Loop
        // calls.
        playFootStep = footStepId >= 0 && humanoid.GetMaxSpeed() > 0.02f;

        // Play and musician action, keep animation speed at 1 and no choice in animation
        if (action || talkAction || talkAnimation || actionAnimation)
        {
            // While any of the four flags is set, no trigger is chosen here. StopAction and
            // StopActionsAnimation must both clear them before Loop takes control again.
            humanoidAnimator.speed = 1f;
        }

        // No action : we are free to choose the animation
        else
        {
            string newAnimation;

            // There a pick item action -> we force it
            if (humanoid.IsPicking())
            {
                // PickType is written before the trigger. Since PICK is an action, ChangeAnimation
                // fires it even during a transition and sets action, so later frames take the held
                // branch until StopAction.
                humanoidAnimator.SetFloat("PickType", humanoid.GetPickType());
                newAnimation = PICK;
                ChangeAnimation(newAnimation, true, false);
            }
            // Moving or move back -> Move
            else if (isMoving || moveBack)
            {
                newAnimation = MOVE;
                // ChangeAnimation lets MOVE through during a transition, but IDDLE waits until
                // layer 0 is out of its transition.
                ChangeAnimation(newAnimation, false, false);
            }
            // Otherwise -> Iddle
            else {
                newAnimation = IDDLE;
                ChangeAnimation(newAnimation, false, false);
            }

            if (footStepId >= 0)
            {
                footStepSound.UpdateSwitches(humanoid);
            }

            // newAnimation is always one of the three constants. PICK falls to default with speed
            // 1.
            switch (newAnimation)
            {
                case IDDLE:

                    // The timer pauses while the humanoid is looking. It never runs when
                    // newIddleTimeLeft is 0.
                    if (!isLooking)
                    {
                        // Autochange iddle -> change the iddle to a random one
                        if (autoChangeIddle && newIddleTimeLeft > 0f)
                        {
                            newIddleTimeLeft -= Time.deltaTime;

                            if (newIddleTimeLeft <= 0f)
                            {
                                // Time reach : new iddle animation (including the same, so the random iddle animation is kinda useless)
                                newIddleTimeLeft = UnityEngine.Random.Range(iddleChangeTimeMin, iddleChangeTimeMax);
                                // The integer Random.Range excludes its maximum, so the result
                                // runs from 0 to nbIddleAnimation - 1, and it may repeat the
                                // current value.
                                currentIddleAnimation = UnityEngine.Random.Range(0, nbIddleAnimation);
                            }
                        }
                    }

                    humanoidAnimator.speed = 1f;
                    break;

                case MOVE:

                    // Same speed curbe between down and up, because down have continuous move
                    if (IsInTransition())
                    {
                        // Speedup faster to reach it
                        if (isDown && (animatorType == HumanoidAnimatorType.DEFAULT || animatorType == HumanoidAnimatorType.STEALTH))
                        {
                            humanoidAnimator.speed = Mathf.Max(coverDownMoveCurve.Evaluate(walkRunOut), 1f);
                        }

                        // Speedup faster to reach it
                        else
                        {
                            humanoidAnimator.speed = Mathf.Max(walkRunCurve.Evaluate(walkRunOut), 1f);
                        }
                    }
                    else
                    {
                        if (isDown && (animatorType == HumanoidAnimatorType.DEFAULT || animatorType == HumanoidAnimatorType.STEALTH))
                        {
                            humanoidAnimator.speed = coverDownMoveCurve.Evaluate(walkRunOut);
                        }

                        else
                        {
                            humanoidAnimator.speed = walkRunCurve.Evaluate(walkRunOut);
                        }
                    }

                    break;

                default:
                    humanoidAnimator.speed = 1f;
                    break;
            }
        }

        if (humanoid.HasAnchor())
        {
            // The anchor speed replaces every speed chosen above, including the fixed 1 while an
            // action holds.
            humanoidAnimator.speed = humanoid.GetAnchor().GetSpeed();
        }

        // Vertical offset
        if (humanoid.IsMoving())
        {
            // The offset is eased only while IsMoving() is true. When still, it stays where
            // Restart or earlier frames left it.
            LerpOffset(GetPositionOffset(humanoid));
        }

        if (onPause)
        {
            humanoidAnimator.speed = 0f;
        }
    }

    /// <summary>
    /// The flag only takes effect inside the next Loop call, which still blends the floats but ends
    /// with speed 0.
    /// </summary>
    public void SetPause(bool newPause)
    {
        onPause = newPause;
    }

    /// <summary>
    /// Slerp uses t = deltaTime × 10. At 60 fps, t is about 0.17, so each frame covers about a
    /// sixth of the remaining gap, and the position snaps once the gap is under 0.01.
    /// </summary>
    private void LerpOffset(Vector3 offset)
    {
        // Near enough -> just snap it
        if (Vector3.Distance(transform.localPosition, offset) < 0.01f)
        {
            transform.localPosition = offset;
        }

        // Far enough -> lerp to it
        else
        {
            transform.localPosition = Vector3.Slerp(transform.localPosition, offset, Time.deltaTime * 10f);
        }
    }

    /// <summary>
    /// Moves oldValue towards newValue by at most speed × deltaTime and never overshoots. For
    /// example, old 0, new 1, speed 4 and deltaTime 0.02 give 0.08. When the values are equal,
    /// nothing is written to the Animator.
    /// </summary>
    private void BlendParam(string paramName, float newValue, float speed, ref float oldValue)
    {

        if (newValue > oldValue)
        {
            oldValue = Mathf.Min(oldValue + speed * Time.deltaTime, newValue);
            humanoidAnimator.SetFloat(paramName, oldValue);
        }

        else if (newValue < oldValue)
        {
            oldValue = Mathf.Max(oldValue - speed * Time.deltaTime, newValue);
            humanoidAnimator.SetFloat(paramName, oldValue);
        }
    }

    /// <summary>
    /// ACTION_TYPES is indexed by (int)actionType. ChangeAnimation skips the trigger only when this
    /// name was the last one fired and actionAnimation is still set. With stayInPosition false,
    /// both animation flags are cleared right after, so only action holds until StopAction.
    /// </summary>
    public void StartAction(HumanoidActionType actionType, bool stayInPosition)
    {
        if (!action)
        {
            ChangeAnimation(ACTION_TYPES[(int)actionType], true, false);

            if (!stayInPosition)
            {
                StopActionsAnimation();
            }
        }
    }

    /// <summary>
    /// talkAction is false inside this branch, so ChangeAnimation always fires
    /// TALK_TYPES[(int)talkType]. RandomTalk is only rerolled when no talk animation is held.
    /// talkSpeech is stored for StartSpeech.
    /// </summary>
    public void StartTalk(HumanoidTalkType talkType, bool stayInPosition, SpeechUI newTalkSpeech)
    {
        if (!talkAction)
        {
            if (talkType == HumanoidTalkType.RANDOM && !talkAnimation)
            {
                humanoidAnimator.SetFloat("RandomTalk", UnityEngine.Random.Range(0, nbTalkAnimation));
            }

            ChangeAnimation(TALK_TYPES[(int)talkType], false, true);

            if (!stayInPosition)
            {
                StopActionsAnimation();
            }

            talkSpeech = newTalkSpeech;
        }
    }

    public void StartIddle(int iddleId, bool forceIddle)
    {
        StartIddle(iddleId, forceIddle, true);
    }

    /// <summary>
    /// Clamp includes both ends, so for nbIddleAnimation 3, the id 7 becomes 3 and -2 becomes 0.
    /// Without forceIddle, Loop applies the value instead: at once in manual mode, or blended in
    /// auto mode.
    /// </summary>
    public void StartIddle(int iddleId, bool forceIddle, bool clamp)
    {
        if (clamp)
        {
            currentIddleAnimation = Mathf.Clamp(iddleId, 0, nbIddleAnimation);
        }

        else
        {
            currentIddleAnimation = iddleId;
        }

        if (forceIddle)
            humanoidAnimator.SetFloat("RandomIddle", currentIddleAnimation);
    }

    /// <summary>
    /// This releases only the action and talk flags. Loop's free branch also needs actionAnimation
    /// and talkAnimation to be false.
    /// </summary>
    public void StopAction()
    {
        action = false;
        talkAction = false;
    }

    public void StopActionsAnimation()
    {
        talkAnimation = false;
        actionAnimation = false;
    }

    public bool IsOnAction()
    {
        return action;
    }

    public bool IsOnTalk()
    {
        return talkAction;
    }

    /// <summary>
    /// A trigger fires when the name differs from the last one, or when a talk or action is
    /// requested while its animation flag is off. While layer 0 is in transition, only actions,
    /// talks and MOVE get through. For example, "ActionOpen" followed by IDDLE fires StopLong and
    /// stores "Stop". All four flags are overwritten by the kind of this call.
    /// </summary>
    private void ChangeAnimation(string newAnimation, bool isAction, bool isTalk)
    {
        if (!newAnimation.Equals(previousAnimation) || (isTalk && !talkAction) || (isAction && !actionAnimation))
        {
            if (!IsInTransition() || isAction || isTalk || newAnimation.Equals(MOVE))
            {
                foreach (string name in triggers)
                {
                    humanoidAnimator.ResetTrigger(name);
                }

                if (newAnimation.Equals(IDDLE) && (previousAnimation.Contains("Action") || previousAnimation.Contains("Talk")))
                {
                    humanoidAnimator.SetTrigger(IDDLE_LONG);
                }

                else
                {
                    humanoidAnimator.SetTrigger(newAnimation);
                }

                // Save all usefull values
                previousAnimation = newAnimation;

                action = isAction;
                actionAnimation = isAction;

                talkAction = isTalk;
                talkAnimation = isTalk;

                if (isTalk)
                {
                    // currentTalkAnimation is left unchanged by non-talk triggers.
                    currentTalkAnimation = newAnimation;
                }
            }
        }
    }

    /// <summary>
    /// Only layer 0 is checked.
    /// </summary>
    public bool IsInTransition()
    {
        return humanoidAnimator.IsInTransition(0);
    }

    // Sound methods

    public void FootStep()
    {
        // FootStep and FootStepZoom both need playFootStep from the last Loop call and a
        // non-negative id. They differ only in the flag passed to PlaySound.
        if (playFootStep && footStepId >= 0)
        {
            footStepSound.PlaySound(footStepId, false);
        }
    }

    public void FootStepZoom()
    {
        if (playFootStep && footStepId >= 0)
        {
            footStepSound.PlaySound(footStepId, true);
        }
    }

    /// <summary>
    /// playFootStep only picks up the change on the next Loop, but FootStep also checks the id
    /// directly.
    /// </summary>
    public void SetFootStepId(int newFootStepId)
    {
        footStepId = newFootStepId;
    }

    public void PlaySound(int soundId)
    {
        // A negative footStepId silences these sounds too. An index outside soundEvents is
        // ignored.
        if (footStepId >= 0 && soundId >= 0 && soundId < soundEvents.Length)
        {
            PlaySound(soundEvents[soundId]);
        }
    }

    public void PlaySound(string soundEvent)
    {
        if (soundEvent != null)
        {
            string soundEventToPlay = soundEvent.Trim();

            if (!soundEventToPlay.Equals(""))
            {
                // The event is posted on this gameObject, which Init made sure has an AkGameObj.
                SoundUtils.PostEvent(soundEventToPlay, gameObject);
            }
        }
    }

    public string GetTalkAnimation()
    {
        return currentTalkAnimation;
    }

    /// <summary>
    /// Uses no humanoid state. It asks the inventory UI to refresh itself for the current place.
    /// </summary>
    public void RefreshItems()
    {
        GameController gameController = GameController.GetInstance();
        gameController.GetUIController().inventoryUI.RefreshItems(true, true, gameController.GetPlaceController().GetCurrentPlace());
    }

    /// <summary>
    /// This is a one-shot call: the speech is notified once and cleared, so repeat calls do nothing
    /// until the next StartTalk.
    /// </summary>
    public void StartSpeech()
    {
        if (talkSpeech != null)
        {
            talkSpeech.OnSpeechEvent();
            talkSpeech = null;
        }
    }

    public void PlaySubAnimator(int animatorId)
    {
        subAnimators[animatorId].SetTrigger("Play");
    }

    public void StopSubAnimator(int animatorId)
    {
        // Sub-animators are stopped with the same "Stop" trigger name as IDDLE, and started with
        // "Play".
        subAnimators[animatorId].SetTrigger(IDDLE);
    }
}
