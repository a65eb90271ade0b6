/*
 * Drives a humanoid straight from the analog stick each frame, and adds cover-hugging movement
 * when the humanoid stands against a hide flag. Init takes a snapshot of the stick, the humanoid's
 * current speed and its down, angle and cover state. Loop then refreshes direction and force and
 * bends them along the cover surface. It hands the result to UpdateVelocity, with a facing
 * direction chosen by ApplyCoverDirection. The down, onAngle and isCover flags are kept in step
 * with the humanoid through SetDown and SetOnAngle, and cover logic needs a flag passed in through
 * SetHideFlag. IsFinish always returns false and the state stays IN_PROGRESS, so the spot is left
 * only by a spot change, such as the one Loop itself can make on its first pass.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class PadSpot : AbstractSpot
{
    private Vector3 targetPosition;
    InGameInteractiveBrowser inGameBrowser;
    /// <summary>
    /// Stick direction on the ground plane, where x maps to world x and y maps to world z. The
    /// cover rules in Loop may shrink it or zero it.
    /// </summary>
    private Vector2 direction;
    /// <summary>
    /// Stick force, used as a fraction of runSpeed or walkSpeed to get the target speed. Loop also
    /// compares it with the next frame's force.
    /// </summary>
    private float velocity;
    /// <summary>
    /// Speed at entry, never below walkSpeed. While timeBlendLeft is positive, Loop lerps toward
    /// it.
    /// </summary>
    private float initSpeed;
    /// <summary>
    /// Seconds of blending from the entry speed that are left. It starts at 0.3 if the humanoid was
    /// moving at Init, otherwise at 0.
    /// </summary>
    private float timeBlendLeft;
    /// <summary>
    /// Seconds during which the speed is held to at least half of walkSpeed, so that a short stick
    /// input still moves the humanoid.
    /// </summary>
    private float minMoveTimeLef;
    AsbtractHideFlag currentFlag;
    private bool down;
    private bool onAngle;
    /// <summary>
    /// True while the humanoid hugs a cover. Loop clears it once the flag is out of range.
    /// </summary>
    private bool isCover;
    /// <summary>
    /// The humanoid's forward vector at Init. It is used as the idle facing while on an angle, and
    /// to reject input that runs back along that angle.
    /// </summary>
    private Vector3 angleDirection;
    /// <summary>
    /// True only for the first Loop after Init. Only that pass may switch to a walk spot built from
    /// the flag.
    /// </summary>
    private bool firstLoop;

    public PadSpot()
    {
        // One browser is built here and refreshed in GetRefreshedBrowser instead of being rebuilt.
        this.inGameBrowser = new InGameInteractiveBrowser();
    }

    public Vector3 GetTargetPosition()
    {
        return this.targetPosition;
    }

    public void ForceLook(HumanoidMove humanoid)
    {
    }

    public void Init(HumanoidMove humanoid)
    {
        InputsController inputsController = GameController.GetInstance().GetInputsController();
        this.targetPosition = humanoid.transform.position;
        this.direction = inputsController.GetStickDirection();
        this.velocity = inputsController.GetStickForce();
        // A humanoid that is already moving gets 0.3 s of blending, so its speed eases from the
        // entry value instead of jumping to the stick's target.
        if (humanoid.IsMoving())
        {
            this.timeBlendLeft = 0.3f;
        }
        else
        {
            this.timeBlendLeft = 0f;
        }
        // For example, walkSpeed 2 with a current speed of 5 gives initSpeed 5, and a current
        // speed of 1 gives 2.
        this.initSpeed = Mathf.Max(humanoid.walkSpeed, humanoid.GetVelocity().magnitude);
        this.minMoveTimeLef = 0f;
        this.down = humanoid.IsDown();
        this.onAngle = humanoid.IsOnAngle();
        // Cover state is read from the humanoid's current spot at the time Init runs.
        this.isCover = humanoid.GetCurrentSpot().IsCover();
        this.angleDirection = humanoid.transform.forward;
        // Clears the humanoid's path, so it does not carry on toward an earlier destination.
        humanoid.ResetPath();
        this.firstLoop = true;
    }

    public void PhysicLoop(HumanoidMove humanoid)
    {
    }

    public void SetHideFlag(AsbtractHideFlag newFlag)
    {
        this.currentFlag = newFlag;
    }

    public void Loop(HumanoidMove humanoid, bool onCinematic)
    {
        GameController gameController = GameController.GetInstance();
        InputsController inputsController = gameController.GetInputsController();
        Vector3 velocity = humanoid.GetVelocity();
        float magnitude = velocity.magnitude;
        HumanoidAnimatorType animatorType = humanoid.GetAnimatorType();
        // During a cinematic the stick is ignored. Direction follows the humanoid's facing, and
        // force is its current speed over runSpeed, so 3 of a runSpeed of 6 gives 0.5.
        if (gameController.GetUIController().cinematicUI.IsCinematic())
        {
            this.direction = Utils.To2D(humanoid.transform.forward);
            this.velocity = humanoid.GetCurrentSpeed() / humanoid.runSpeed;
        }
        else
        {
            float stickForce = inputsController.GetStickForce();
            // Direction only updates while the force holds or rises, within a 0.01 tolerance.
            // Going from 0.8 to 0.5 gives -0.3, so the old heading is kept while the humanoid
            // slows down.
            if (stickForce - this.velocity > -0.01f)
            {
                this.direction = inputsController.GetStickDirection();
            }
            // Decor within 1 unit along the stick direction, or along forward when the stick is
            // released, cancels the minimum move time, so no minimum speed is forced toward the
            // obstacle.
            if (stickForce > 0f && Physics.Raycast(humanoid.transform.position, Utils.To3D(this.direction), 1f, inputsController.GetDecorsLayer()) || stickForce == 0f && Physics.Raycast(humanoid.transform.position, humanoid.transform.forward, 1f, inputsController.GetDecorsLayer()))
            {
                this.minMoveTimeLef = 0f;
            }
            else if (!humanoid.IsMoving())
            {
                // Starting from a standstill gives a 0.5 s minimum move.
                this.minMoveTimeLef = 0.5f;
            }
            else if (this.velocity > 0f && stickForce == 0f)
            {
                // Releasing the stick while moving gives a 0.3 s minimum move.
                this.minMoveTimeLef = 0.3f;
            }
            // Stored so that the next frame's check can compare against it.
            this.velocity = stickForce;
        }
        this.targetPosition = humanoid.transform.position;
        // Cover handling needs both the isCover state and a flag passed in through SetHideFlag.
        if (this.isCover && this.currentFlag != null)
        {
            // The humanoid stays in cover at under 0.2 from the flag, or at under 0.6 when it is
            // on the normal's side, meaning the angle between the normal and its offset from the
            // hide position is at most 90°.
            if (this.currentFlag.GetDist() < 0.2f || (this.currentFlag.GetDist() < 0.6f && Utils.Angle2D(this.currentFlag.GetHideNormal(), humanoid.transform.position - this.currentFlag.GetHidePosition()) <= 90f))
            {
                if (this.currentFlag.IsStatic())
                {
                    // A static flag allows no movement along the cover.
                    this.direction = Vector2.zero;
                }
                else
                {
                    Vector2 directionOrtho;
                    // Picks the perpendicular to the hide normal on the side the stick leans
                    // toward and keeps the stick's magnitude. A normal of (0,0,1) gives (1,0) or
                    // (-1,0).
                    if (Utils.SignedAngle2D(this.direction, this.currentFlag.GetHideNormal()) > 0f)
                    {
                        directionOrtho = this.direction.magnitude * new Vector2(this.currentFlag.GetHideNormal().z, -this.currentFlag.GetHideNormal().x);
                    }
                    else
                    {
                        directionOrtho = this.direction.magnitude * new Vector2(-this.currentFlag.GetHideNormal().z, this.currentFlag.GetHideNormal().x);
                    }
                    float ortho = Utils.Angle2D(this.direction, directionOrtho);
                    // Input must lie within 45° of that tangent. When on an angle, input that also
                    // lies within 45° of angleDirection is refused.
                    if (ortho < 45f && (!this.onAngle || Utils.Angle2D(this.angleDirection, directionOrtho) > 45f))
                    {
                        // The tangent is scaled by 1 - angle/90, so a stick 30° off the wall keeps
                        // about 0.67 of its force along it.
                        this.direction = directionOrtho * (1f - ortho / 90f);
                        // A share of 0.2 of the magnitude is pushed against the hide normal, which
                        // keeps the humanoid pressed toward the cover.
                        this.direction -= Utils.To2D(this.currentFlag.GetHideNormal()) * 0.2f * this.direction.magnitude;
                        // Moving off an angle with the stick pushed drops the angle state and puts
                        // the humanoid down.
                        if (this.velocity > 0f && this.onAngle)
                        {
                            this.onAngle = false;
                            humanoid.SetOnAngle(false);
                            if (this.velocity > 0f)
                            {
                                this.down = true;
                                humanoid.SetDown(true);
                            }
                        }
                    }
                    else
                    {
                        this.direction = Vector2.zero;
                    }
                }
            }
            else if (this.firstLoop && Physics.Raycast(this.currentFlag.GetHideAnglePosition() + this.currentFlag.GetHideNormal(), -this.currentFlag.GetHideNormal(), out RaycastHit result, float.MaxValue, gameController.GetInputsController().GetDecorsLayer()))
            {
                // This runs only on the first pass and only when the humanoid is out of flag
                // range. A ray from one unit out along the normal at the hide angle position, cast
                // back toward it, must hit decor, and the hit becomes the flag's walk spot.
                humanoid.ChangeSpot(this.currentFlag.CreateWalkSpot(result, humanoid), false);
                gameController.targetCursor.Hide();
            }
            else
            {
                // Any other out-of-range case drops the cover, along with any angle state.
                if (this.onAngle)
                {
                    this.onAngle = false;
                    humanoid.SetOnAngle(false);
                }
                this.isCover = false;
            }
        }
        else if (this.isCover && (this.currentFlag == null || this.currentFlag.GetDist() > 2f))
        {
            // When there is no flag, or the flag is more than 2 away, the cover is dropped.
            if (this.onAngle)
            {
                this.onAngle = false;
                humanoid.SetOnAngle(false);
            }
            this.isCover = false;
        }
        // From here on, the one-time walk-spot switch is no longer tried.
        this.firstLoop = false;
        float pSpeed;
        // Box animator types are held to walkSpeed even when running is allowed.
        if (humanoid.canRun && animatorType != HumanoidAnimatorType.BIG_BOX && animatorType != HumanoidAnimatorType.LITTLE_BOX)
        {
            pSpeed = this.velocity * humanoid.runSpeed;
        }
        else
        {
            pSpeed = this.velocity * humanoid.walkSpeed;
        }
        float pAccel;
        // The gentler rate of 20 per second applies when the turn is under 150° and the humanoid
        // is either above the target speed or has the stick nearly released. Sharp reversals and
        // speeding up use 70 per second. At 60 fps that is about 0.33 or 1.17 per frame.
        if (Utils.Angle2D(velocity, this.direction) < 150f && (magnitude > pSpeed || this.velocity < 0.1f))
        {
            pAccel = Time.deltaTime * 20f;
        }
        else
        {
            pAccel = Time.deltaTime * 70f;
        }
        Vector3 pDirection = Utils.To3D(this.direction);
        Vector3 moveDirection = pDirection.normalized;
        // The difference between the desired and the current velocity, clamped to this frame's
        // acceleration budget.
        Vector3 speedChangements = moveDirection * pSpeed - velocity;
        if (speedChangements.magnitude > pAccel)
        {
            speedChangements = speedChangements.normalized * pAccel;
        }
        if (this.timeBlendLeft > 0f)
        {
            Vector3 blendVelocity = velocity + speedChangements;
            Vector3 flatVelocity = new Vector3(blendVelocity.x, 0f, blendVelocity.z);
            // The flat direction is kept, and the speed is lerped toward initSpeed by the time
            // left. A current speed of 2, an initSpeed of 5 and t=0.3 give 2.9, which fades to
            // plain physics as t reaches 0.
            blendVelocity = flatVelocity.normalized * Mathf.Lerp(blendVelocity.magnitude, this.initSpeed, this.timeBlendLeft);
            humanoid.UpdateVelocity(blendVelocity, this.ApplyCoverDirection(blendVelocity), 520f);
            this.timeBlendLeft -= Time.deltaTime;
        }
        else
        {
            Vector3 finalVelocity = velocity + speedChangements;
            if (this.minMoveTimeLef > 0f)
            {
                // With walkSpeed 2, the speed is held to at least 1 along the current velocity
                // until the timer runs out.
                float halfWalkSpeed = humanoid.walkSpeed * 0.5f;
                if (finalVelocity.magnitude < halfWalkSpeed)
                {
                    finalVelocity = finalVelocity.normalized * halfWalkSpeed;
                }
                this.minMoveTimeLef -= Time.deltaTime;
            }
            // The facing input adds moveDirection scaled by the stick force, so the facing follows
            // the stick even before the speed has built up.
            humanoid.UpdateVelocity(finalVelocity, this.ApplyCoverDirection(new Vector3(finalVelocity.x, 0f, finalVelocity.z) + moveDirection * this.velocity), 520f);
        }
    }

    private Vector3 ApplyCoverDirection(Vector3 initialDirection)
    {
        // Within 0.4 of the flag while in cover, the facing snaps to the wall tangent on the side
        // the input leans toward. With no input it faces angleDirection when on an angle, and zero
        // otherwise. Outside that range the input passes through unchanged.
        if (this.isCover && this.currentFlag != null && this.currentFlag.GetDist() < 0.4f)
        {
            if (initialDirection.magnitude > 0f)
            {
                if (Utils.SignedAngle2D(initialDirection, this.currentFlag.GetHideNormal()) > 0f)
                {
                    return new Vector3(this.currentFlag.GetHideNormal().z, 0f, -this.currentFlag.GetHideNormal().x);
                }
                return new Vector3(-this.currentFlag.GetHideNormal().z, 0f, this.currentFlag.GetHideNormal().x);
            }
            else
            {
                if (this.onAngle)
                {
                    return this.angleDirection;
                }
                return Vector3.zero;
            }
        }
        return initialDirection;
    }

    public void Quit(HumanoidMove humanoid)
    {
        // Leaving while in cover only clears the local flag. The humanoid's down state is reset
        // only when it is not in cover.
        if (this.isCover)
        {
            this.isCover = false;
        }
        else if (this.down)
        {
            this.down = false;
            humanoid.SetDown(false);
        }
    }

    public SpotType GetSpotType(HumanoidMove humanoid)
    {
        return SpotType.WALK;
    }

    public float GetDestinationDistanceMax(float defaultDistanceMax)
    {
        return -1f;
    }

    public bool ForceWalk()
    {
        return false;
    }

    public bool ForceRun()
    {
        return true;
    }

    public bool ForceTargetPosition()
    {
        return false;
    }

    public SpotState GetSpotState()
    {
        return SpotState.IN_PROGRESS;
    }

    public bool OpenKeys()
    {
        return false;
    }

    public bool AutoRotateHumanoid(HumanoidMove humanoid)
    {
        // Auto-rotation happens only when the humanoid stands still, looks at something, and has a
        // look rate magnitude of at least 0.99.
        return !humanoid.IsMoving() && humanoid.IsLookingSomething() && Mathf.Abs(humanoid.GetLookRate()) >= 0.99f;
    }

    public bool IsFinish()
    {
        return false;
    }

    public bool CanSwitchToStickMove(HumanoidMove humanoid)
    {
        return false;
    }

    public void ForceFinish(HumanoidMove humanoid)
    {
    }

    public bool IsPlayerOnAction()
    {
        return false;
    }

    public bool TryResetSpot(AbstractSpot newSpot)
    {
        return false;
    }

    public bool IsSameSpot(AbstractSpot newSpot)
    {
        return false;
    }

    public void OnZoomCut(HumanoidMove humanoid)
    {
    }

    public void OnUnZoomCut(HumanoidMove humanoid)
    {
    }

    public void OnUnZoomEnd(HumanoidMove humanoid)
    {
    }

    public Vector3 GetNormalHide()
    {
        return Vector3.up;
    }

    public bool GoToDown()
    {
        return this.down;
    }

    public bool IsCover()
    {
        return this.isCover;
    }

    public bool CanBeEscaped()
    {
        return this.isCover || this.down;
    }
    public void TryForceDown(HumanoidMove humanoid)
    {
        // Going down is forced only from the STEALTH animator, and only when the humanoid is
        // neither in cover nor already down.
        if (!isCover && !down && humanoid.GetAnimatorType() == HumanoidAnimatorType.STEALTH)
        {
            down = true;
            humanoid.SetDown(true);
        }
    }

    public InteractiveCursorType GetAimCursor()
    {
        return InteractiveCursorType.MOVE;
    }

    public HumanoidAnimatorType GetAnimatorType()
    {
        return HumanoidAnimatorType.DEFAULT;
    }

    public AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        this.inGameBrowser.RefreshBrowser();
        return this.inGameBrowser;
    }

    public Vector3 GetHumanoidDirection(HumanoidMove humanoid)
    {
        // Maps the 2D direction onto world x and z.
        return new Vector3(this.direction.x, 0f, this.direction.y);
    }

    public void ForceFinishMove()
    {
    }

    public bool IsFinishForTest()
    {
        return this.IsFinish();
    }

    public AbstractPadInteractive[] GetRadarInteractives()
    {
        return InGameInteractiveBrowser.GetDefaultRadarInteractives(null);
    }

    public bool CanChangeZoneCamera()
    {
        return true;
    }
    public AbstractPadInteractive GetTargetInteractive()
    {
        return null;
    }
    public AbstractPadUI GetUIBrowser()
    {
        return null;
    }
    public bool CanBeEchapOnPC()
    {
        return false;
    }
}
