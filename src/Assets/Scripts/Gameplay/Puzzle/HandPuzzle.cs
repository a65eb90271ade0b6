using UnityEngine;

/// <summary>
/// Moves a hand model from its start position to an object, drags it to a destination and returns.
/// Loop only advances the GO_TO_PICK, DRAG and BACK legs. PICK and DROP hold until Drag() or End()
/// is called from outside, and WAIT does nothing.
/// </summary>
public class HandPuzzle : MonoBehaviour
{
    // Movements for different types of hand.
    public HandMovement[]  handMovements;
    /// <summary>
    /// Maps the remaining fraction of a leg, from 1 at its start to 0 on arrival, to the blend from
    /// destination back to source.
    /// </summary>
    public AnimationCurve translationCurve;
    /// <summary>
    /// Distance units per second. Each leg lasts its length divided by this value.
    /// </summary>
    public float           translationSpeed;
    public SortCardPuzzle  sortCards;
    public GameObject      soundObject;

    private Animator           handAnimator;
    private Renderer           handRenderer;
    private HandMovement       handMovement;
    private HandState          state;
    private Vector3            initialPosition;
    private Transform          obj;      // Picked object
    private Animator           objAnimator;
    private Transform          src;      // Position of picked object
    private Transform          dst;      // Position of dropped object
    private float              timeLeft;


    /* -------------
     * HandMovement class
     * -------------
     */
    // Movement of a type of hand.
    [System.Serializable]
    public class HandMovement
    {
        public Transform pickBone;
        public string    pickTrigger;
        public string    pickSoundEvent;

        public string    dropTrigger;
        public string    dropSoundEvent;

        public string    objTrigger;
        public Vector3   positionOffset;

        public bool      hideOnBack;
    }

    private enum HandState
    {
        WAIT,
        GO_TO_PICK,
        PICK,
        DRAG,
        DROP,
        BACK
    }


    /* -------------
     * Init all fields and place hand in space.
     * -------------
     */
    public void Init()
    {
        handAnimator    = GetComponent<Animator>();
        handRenderer    = GetComponentInChildren<Renderer>();
        initialPosition = transform.position;

        // The sound object must carry an AkGameObj before events are posted to it. One added here
        // is not environment aware.
        AkGameObj soundGameobj = soundObject.GetComponent<AkGameObj>();
        if (soundGameobj == null)
        {
            soundGameobj = soundObject.AddComponent<AkGameObj>();
            soundGameobj.isEnvironmentAware = false;
        }
    }


    /* -------------
     * Restart the state of this puzzle.
     * -------------
     */
    public void Restart()
    {
        // Init all fields
        transform.position = initialPosition;
        obj                = null;
        src                = null;
        dst                = null;
        state              = HandState.WAIT;
        timeLeft           = 0;

        // Init movement
        handMovement = handMovements[0];
    }


    /* -------------
     * Launch hand from the start position to picked object position.
     *
     * @param newObj The picked object.
     * @param movementId The movement's id.
     * -------------
     */
    public void Launch(Transform newObj, int movementId)
    {
        // The object is its own source and destination, and no object animator trigger fires on
        // arrival.
        Launch(newObj, null, newObj, newObj, movementId);
    }


    /* -------------
     * Launch hand from the start position to picked object position.
     *
     * @param newObjAnimator The animator of the picked object.
     * @param movementId The movement's id.
     * -------------
     */
    public void Launch(Animator newObjAnimator, int movementId)
    {
        // Passing the animator also fires the movement's objTrigger on the object when the hand
        // arrives.
        Launch(newObjAnimator.transform, newObjAnimator, newObjAnimator.transform, newObjAnimator.transform, movementId);
    }


    /* -------------
     * Launch hand from the start position to picked object position.
     *
     * @param newObj The picked object.
     * @param newSrc Position of picked object.
     * @param newDst Position of dropped object.
     * @param movementId The movement's id.
     * -------------
     */
    public void Launch(Transform newObj, Transform newSrc, Transform newDst, int movementId)
    {
        Launch(newObj, null, newSrc, newDst, movementId);
    }


    /* -------------
     * Launch hand from the start position to picked object position.
     *
     * @param newSrc Position of picked object.
     * @param newDst Position of dropped object.
     * -------------
     */
    private void Launch(Transform newObj, Animator newObjAnimator, Transform newSrc, Transform newDst, int movementId)
    {
        obj          = newObj;
        objAnimator  = newObjAnimator;
        src          = newSrc;
        dst          = newDst;
        // movementId must be a valid index into handMovements. Restart falls back to entry 0, so
        // the array must not be empty.
        handMovement = handMovements[movementId];

        transform.position = initialPosition;
        // Every launch restarts from the initial position and resets the hand animation, even if a
        // previous movement was still running.
        handAnimator.SetTrigger("Stop");

        state    = HandState.GO_TO_PICK;
        // timeLeft starts as the leg's length and is consumed by TryToMoveHand. Example: a 3 unit
        // leg at translationSpeed 1.5 takes 2 seconds.
        timeLeft = Vector3.Distance(initialPosition, src.position + handMovement.positionOffset);
        handRenderer.enabled = true;
    }


    /* -------------
     * Loop the puzzle behaviour.
     * -------------
     */
    public void Loop()
    {
        switch (state)
        {
            // Move to picked object
            case HandState.GO_TO_PICK:
                // Arrival changes the state, so the pick trigger, sound and object trigger fire
                // once per launch.
                if (TryToMoveHand(initialPosition, src.position + handMovement.positionOffset))
                {
                    handAnimator.SetTrigger(handMovement.pickTrigger);

                    // An empty event name means the movement has no pick sound.
                    if (!handMovement.pickSoundEvent.Equals(""))
                        SoundUtils.PostEvent(handMovement.pickSoundEvent, soundObject);

                    if (objAnimator != null)
                        objAnimator.SetTrigger(handMovement.objTrigger);

                    state = HandState.PICK;
                }
                break;

            // Move to dropped object position
            case HandState.DRAG:
                // Source and destination are read every frame, so the hand follows them if they
                // move during the leg.
                if (TryToMoveHand(src.position + handMovement.positionOffset, dst.position + handMovement.positionOffset))
                {
                    handAnimator.SetTrigger(handMovement.dropTrigger);

                    if (!handMovement.dropSoundEvent.Equals(""))
                        SoundUtils.PostEvent(handMovement.dropSoundEvent, soundObject);

                    state = HandState.DROP;
                }
                break;

            // Back from position 2 to start position.
            case HandState.BACK:
                // Reaching the start position sets WAIT, which makes IsOnAction return false.
                if (TryToMoveHand(dst.position + handMovement.positionOffset, initialPosition))
                {
                    state = HandState.WAIT;
                }
                break;
        }
    }


    /* -------------
     * Try to move the hand between two positions.
     *
     * @param src The first position.
     * @param dst The second position.
     *
     * @return Is the hand has arrived to dst position.
     * -------------
     */
    private bool TryToMoveHand(Vector3 src, Vector3 dst)
    {
        // Any overshoot below zero is dropped. The next leg resets timeLeft to its own length.
        timeLeft -= Time.deltaTime * translationSpeed;

        // Move the hand
        if (timeLeft > 0)
        {
            // The ratio falls from 1 to 0, so the hand goes from src to dst. Example: with 1 unit
            // left on a 4 unit leg the curve is sampled at 0.25. A zero length leg starts with
            // timeLeft 0 and finishes on the first call without reaching this division.
            transform.position = Vector3.Lerp(dst, src, translationCurve.Evaluate(timeLeft / Vector3.Distance(src, dst)));
            return false;
        }

        // Finish the movement
        transform.position = dst;
        return true;
    }


    /* -------------
     * Tell if the puzzle is in action.
     *
     * @return true if the puzzle is in action or false.
     * -------------
     */
    public bool IsOnAction()
    {
        // True from Launch until the BACK leg ends, including while waiting in PICK or DROP.
        return state != HandState.WAIT;
    }


    /* -------------
     * Attach picked object to hand.
     * -------------
     */
    public void Pick()
    {
        // Snaps the object onto the movement's pick bone with no local offset or rotation, so it
        // follows the hand.
        obj.transform.parent = handMovement.pickBone;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
    }


    /* -------------
     * Drag the picked object from position 1 to position 2.
     * -------------
     */
    public void Drag()
    {
        // PICK is left only through this call. The leg length is measured between the two offset
        // positions.
        state    = HandState.DRAG;
        timeLeft = Vector3.Distance(src.position + handMovement.positionOffset, dst.position + handMovement.positionOffset);
    }


    /* -------------
     * Drop the object on the second position.
     * -------------
     */
    public void Drop()
    {
        // Reparents under dst with no local offset, so the object takes the destination's
        // placement.
        obj.transform.parent        = dst;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
    }


    /* -------------
     * Tell the hand to go to back position.
     * -------------
     */
    public void End()
    {
        handAnimator.SetTrigger("Stop");
        state    = HandState.BACK;
        timeLeft = Vector3.Distance(dst.position + handMovement.positionOffset, initialPosition);

        // A hidden hand stays invisible until the next Launch enables the renderer again.
        if (handMovement.hideOnBack)
            handRenderer.enabled = false;
    }
}
