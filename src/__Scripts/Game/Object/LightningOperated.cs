/*
 * Shapes a bone-driven lightning bolt between this object and the player. Init records each bone's
 * starting x and the inverse of the bolt's rest length. Refresh runs every timeBtwRefresh seconds
 * from Loop, or when called directly; it stretches the bolt to the player's distance, jitters the
 * bones and turns the bolt toward the player.
 */
using UnityEngine;

public class LightningOperated : AbstractOperated
{
    ////PUBLIC

    public Transform[] bones;
    public Transform initialBone;
    public Transform endBone;
    public Vector3 offsetMax;
    public float timeBtwRefresh;

    ////PRIVATE

    private float[] initialX;
    private float revertSize; // 1/(size bone)

    private float timeLeft;

    ////////////
    /// UNITY
    ///////////

    override public void Init()
    {
        initialX = new float[bones.Length];
        for(int i=0; i< bones.Length; i++)
        {
            initialX[i] = bones[i].localPosition.x;
        }
        revertSize = 1/Vector3.Distance(initialBone.position, endBone.position);
        // Zero makes the first Loop refresh immediately.
        timeLeft = 0;
    }

    override public void Resume()
    {
    }

    override public void Loop()
    {
        timeLeft -= Time.deltaTime;

        if(timeLeft <= 0)
        {
            Refresh();
        }
    }

    override public void LateLoop()
    {
    }

    public void Refresh()
    {
        Vector3 playerPosition = GameController.GetInstance().GetPlayerController().GetHumanoid().transform.position;

        // size is the stretch ratio. Bones 2 units apart at rest and a player 6 units away give 3,
        // which scales x by 3 and widens every random offset by 3.
        float size = Vector3.Distance(transform.position, playerPosition) * revertSize;

        for (int i = 0; i < bones.Length; i++)
        {
            // x jitters around the bone's recorded start, while y and z jitter around 0.
            bones[i].localPosition = new Vector3(initialX[i] + Random.Range(-offsetMax.x * size, offsetMax.x * size), Random.Range(-offsetMax.y * size, offsetMax.y * size), Random.Range(-offsetMax.z * size, offsetMax.z * size));
        }
        transform.rotation = Quaternion.Euler(0, -Utils.SignedAngle2D(- Vector3.right, playerPosition - transform.position), 0);
        transform.localScale = new Vector3(size, 1, 1);

        timeLeft = timeBtwRefresh;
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
        return 0;
    }

    override public int GetNbState()
    {
        return 1;
    }

    override public bool IsOnAnimation()
    {
        return IsOnAction();
    }
}
