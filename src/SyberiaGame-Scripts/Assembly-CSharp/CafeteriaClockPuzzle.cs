/*
 * Derives the cafeteria's time phase from the global clock and turns the clock needles to match.
 * ComputeSate starts the global clock at its initial time the first time it is needed. It returns
 * 3 during serving time, or whenever the auto-close flag is off, and otherwise a cycling phase
 * from 0 to 2. Loop detects entry into the serving state to play a sound and make the player leave
 * their current spot, then rotates both needles.
 */
using UnityEngine;

/**
 * State object used to compute the cafeteria time phase.
 * Also handles the clock needles in the room.
 */
public class CafeteriaClockPuzzle : AbstractOperated
{
    /// <summary>
    /// Zero until the global clock has been set to its initial time; ComputeSate then sets it to 1.
    /// </summary>
    public InvisibleSwitch firstTimeFlag;

    public InvisibleSwitch autoCloseDoor;

    /// <summary>
    /// Duration of a phase.
    /// </summary>
    public float stepDuration;

    /// <summary>
    /// Serving time duration
    /// </summary>
    public float servingDuration;

    /// <summary>
    /// The number of different state.
    /// </summary>
    public int nbServing;


    public Transform needle;

    public Transform littleNeedle;

    public PNJ alchimistTalk;

    /// <summary>
    /// State seen in the previous Loop, used to act only when the serving state 3 is entered.
    /// </summary>
    private int previousState;

    public override void Init()
    {
        InitSound();
    }

    /// <summary>
    /// Setting previousState to -1 means a resume that lands in state 3 also triggers the entry
    /// actions in Loop.
    /// </summary>
    public override void Resume() {
        previousState = -1;
        SoundUtils.SetRTPCValue("Bell_distance", 0, this.gameObject);
        Loop();
    }

    public override void Loop()
    {
        GameController gameController = GameController.GetInstance();

        int state = ComputeSate(false);

        // Fraction of a full cycle of nbServing steps; its fractional part drives the large
        // needle.
        float value = gameController.GetClockTime() / (stepDuration * nbServing);

        // On entry into state 3 the player leaves their current spot, and the sound plays only
        // when the auto-close flag is set.
        if (previousState != 3 && state == 3) {
            HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
            if (autoCloseDoor.GetState() > 0) {
                PlaySound(0);
            }
            humanoid.GetCurrentSpot().Quit(humanoid);
        }
        needle.localEulerAngles = new Vector3(0, 0, (value % 1) * 360);
        // The small needle turns twelve times per cycle; at value 0.5 the large needle is at 180
        // degrees and the small one back at 0.
        littleNeedle.localEulerAngles = new Vector3(0, 0, ((value * 12) % 1) * 360);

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
        return 4;
    }

    /// <summary>
    /// Evaluated as autoClose off OR (serving window AND alchimist check passes). With stepDuration
    /// 100 and servingDuration 20, a clock of 310 gives 10 &lt; 20 and state 3, while 250 gives 50
    /// and phase (int)2.5 % 3 = 2. With checkAlchimist set, the serving state is held off while the
    /// alchimist is speaking.
    /// </summary>
    public int ComputeSate(bool checkAlchimist)
    {
        GameController gameController = GameController.GetInstance();

        if (firstTimeFlag.GetState() == 0)
        {
            gameController.SetClockTime(gameController.initialClockTime);

            firstTimeFlag.ForceState(1);
        }

        return autoCloseDoor.GetState() == 0 || 
            gameController.GetClockTime() % stepDuration < servingDuration 
            && (!checkAlchimist || !alchimistTalk.IsOnSpeech(true)) ? 3 : (int)(gameController.GetClockTime() / stepDuration) % 3;
    }

    public override int GetState()
    {
        // The state seen by others takes the alchimist's speech into account, unlike the one Loop
        // uses.
        return ComputeSate(true);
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
