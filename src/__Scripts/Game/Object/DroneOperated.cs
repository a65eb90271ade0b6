/*
 * Drives a watching drone that catches the player with a lightning effect. The catch fires once
 * the player has been seen without a break for timeToFire seconds and the place allows it. The
 * drone then stops its Animator, shows and aims the LightningOperated, plays a zap sound, puts the
 * player in a CaughtSpot and keeps turning toward the player. Resume restores the starting pose
 * and uses displayCondition to decide whether the drone is active.
 */
using UnityEngine;

public class DroneOperated : AbstractOperated
{
    ////PUBLIC

    public AbstractOperated displayCondition;

    public Animator droneAnimator;
    public LightningOperated lightning;

    public float lookSize;
    public float lookAngleMax;
    public float droneColliderSize;
    public float timeToFire;

    /// <summary>
    /// The mask is built in Init from the Decors, DecorsNonCliquable and Player layers, so sight
    /// rays stop at decor as well as at the player.
    /// </summary>
    private int lookLayer;

    private Vector3 initialPosition;
    private Quaternion initialRotation;

    private bool hasDetect;
    private float timeToFireLeft;

    ////////////
    /// UNITY
    ///////////

    override public void Init()
    {
        lookLayer = LayerMask.GetMask(new string[] { "Decors", "DecorsNonCliquable", "Player" });
        initialPosition = transform.position;
        initialRotation = transform.rotation;
        hasDetect = false;
        timeToFireLeft = timeToFire;
    }

    override public void Resume()
    {
        transform.position = initialPosition;
        transform.rotation = initialRotation;
        lightning.gameObject.SetActive(false);
        hasDetect = false;
        droneAnimator.enabled = true;
        timeToFireLeft = timeToFire;

        // The drone is active only while displayCondition reports state 0.
        gameObject.SetActive(displayCondition.GetState() == 0);
    }

    override public void Loop()
    {
        if (gameObject.activeSelf == true)
        {
            GameController gameController = GameController.GetInstance();
            // After the catch, the drone only turns toward the player, closing a Time.deltaTime *
            // 10 fraction of the gap each frame.
            if (hasDetect == true)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(gameController.GetPlayerController().GetHumanoid().transform.position - transform.position, Vector3.up), Time.deltaTime * 10);
            }
            else
            {
                if (SeePlayer() == true)
                {
                    timeToFireLeft -= Time.deltaTime;
                    // When the place forbids a catch, the timer keeps running below zero, so the
                    // catch fires on the first allowed frame in which the player is still seen.
                    if (timeToFireLeft <= 0 && gameController.GetPlaceController().GetCurrentPlace().CanCatchPlayer() == true)
                    {
                        HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
                        droneAnimator.enabled = false;
                        hasDetect = true;
                        lightning.gameObject.SetActive(true);
                        // Refreshed right away so the bolt is stretched toward the player on the
                        // frame it appears.
                        lightning.Refresh();
                        gameController.PlayGlobalSound("Play_drones_electricZap", false);
                        humanoid.ChangeSpot(new CaughtSpot(humanoid.transform.position, BlinkType.ELECTROCUTE_SERVER), false);
                    }
                }
                else
                {
                    // Losing sight resets the countdown, so the player must stay visible for the
                    // full timeToFire seconds.
                    timeToFireLeft = timeToFire;
                }
            }
        }
    }

    private bool SeePlayer()
    {
        GameController gameController = GameController.GetInstance();

        HumanoidMove playerHumanoid = gameController.GetPlayerController().GetHumanoid();
        Vector3 startPos = transform.position + Vector3.up * lookSize;
        Vector3 direction = playerHumanoid.transform.position - transform.position;

        // The checks run in this order. Being within droneColliderSize always counts as seen, even
        // in cover. Hiding in a cover spot then blocks sight. Otherwise the player must be within
        // lookAngleMax of the drone's forward direction in 2D and be the first thing the ray hits.
        if (Vector3.Distance(playerHumanoid.transform.position, transform.position) < droneColliderSize)
        {
            return true;
        }

        if (playerHumanoid.GetCurrentSpot().IsCover() == true && gameController.GetInputsController().IsHide(playerHumanoid, transform.position, direction) == true)
        {
            return false;
        }

        if (Utils.Angle2D(transform.forward, direction) <= lookAngleMax)
        {
            RaycastHit hit;
            // The ray starts lookSize above the drone but keeps the direction measured from the
            // drone's own position; only a hit inside a PlayerController hierarchy counts.
            if (Physics.Raycast(startPos, direction, out hit, float.MaxValue, lookLayer) == true && hit.collider.GetComponentInParent<PlayerController>() != null)
            {
                return true;
            }
        }

        return false;
    }

    public void GetLookPosition()
    {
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
        if(hasDetect == false)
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
}
