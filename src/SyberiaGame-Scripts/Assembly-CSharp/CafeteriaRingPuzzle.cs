using UnityEngine;

/// <summary>
/// State object used for the bell in the backyard of the cafeteria.
/// </summary>
public class CafeteriaRingPuzzle : AbstractOperated
{
    /// <summary>
    /// Cafeteria timer shell have started yet. No responding until so.
    /// </summary>
    public ExternalState firstTimeFlag;

    /// <summary>
    /// Duration of a phase.
    /// </summary>
    public float stepDuration;

    /// <summary>
    /// Serving time duration
    /// </summary>
    public float servingDuration;
    
    /// <summary>
    /// Distance from the player the sound of the bell have to be played
    /// </summary>
    [Range(0, 100)]
    public int bellDistance;

    private int previousState;

    public override void Init()
    {
        InitSound();
    }

    public override void Resume() {
        previousState = -1;
        // bellDistance (0 to 100) drives the sound's distance parameter.
        SoundUtils.SetRTPCValue("Bell_distance", bellDistance, this.gameObject);
        Loop();
    }

    public override void Loop()
    {
        int state = GetState();

        // Rings only on a 0-to-1 transition. Because Resume starts from -1, loading during serving
        // does not ring.
        if (previousState == 0 && state == 1) {
            PlaySound(0);
        }

        previousState = state;
    }

    public override void PhysicLoop()
    {
        
    }

    public override void LateLoop()
    {

    }

    public override int GetNbState()
    {
        return 2;
    }

    public override int GetState()
    {
        GameController gameController = GameController.GetInstance();

        // 1 only inside the serving window after the flag is set. Example: step 100, serving 20,
        // clock 310 leaves 10, giving 1.
        return firstTimeFlag.GetState() <= 0 || !(gameController.GetClockTime() % stepDuration < servingDuration) ? 0 : 1;
    }

    public override bool IsCinematic()
    {
        return false;
    }

    public override bool IsOnAction()
    {
        return false;
    }

    public override bool IsOnAnimation()
    {
        return false;
    }
}
