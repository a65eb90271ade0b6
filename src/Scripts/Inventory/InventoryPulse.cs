/*
 * Produces one shared pulse value that item slots and zoomed items read each frame. A countdown
 * alternates between a pause, when the value is zero, and a pulse, when the value follows
 * pulseCurve. A pause length is chosen from the current place's pulseLevel only when hasKey isn't
 * CLOSED and that level's door is CLOSED. Otherwise the pulse level is 0 and the value stays at
 * the curve's start.
 */
using UnityEngine;

[System.Serializable]
public class InventoryPulse
{
    public AnimationCurve pulseCurve;
    public float pulseTime;
    /// <summary>
    /// Indexed by pulse level minus one, clamped; Init also uses the first entry as the first
    /// countdown, so the array must not be empty.
    /// </summary>
    public float[] pauseTimes;
    public AbstractInteractiveLoader hasKey;
    public AbstractInteractiveLoader abbayeDoor;
    public AbstractInteractiveLoader fortDoor;
    public AbstractInteractiveLoader jardinDoor;
    public AbstractInteractiveLoader fabriqueDoor;

    private float pulseValue;
    private float timeLeft;
    private bool onPause;

    public void Init()
    {
        timeLeft = pauseTimes[0];
        pulseValue = 0f;
        onPause = false;
    }

    public void Loop()
    {
        timeLeft -= Time.deltaTime;
        // Pause and pulse only switch when the countdown runs out.
        if (timeLeft < 0f)
        {
            GameController gameController = GameController.GetInstance();
            Place place = gameController.GetPlaceController().GetCurrentPlace();
            int pauseId;
            // While hasKey reports CLOSED there is no pulse level in any place.
            if (hasKey.GetState() == AbstractInteractiveState.CONSTELLATION_DOOR_STATE.CLOSED)
            {
                pauseId = 0;
            }
            else
            {
                switch (place.levelColorType)
                {
                    case LevelColorType.ABBAYE: pauseId = abbayeDoor.GetState() == AbstractInteractiveState.CONSTELLATION_DOOR_STATE.CLOSED ? place.pulseLevel : 0; break;
                    case LevelColorType.FORT: pauseId = fortDoor.GetState() == AbstractInteractiveState.CONSTELLATION_DOOR_STATE.CLOSED ? place.pulseLevel : 0; break;
                    // FRONTIERE reads the fort door, and LABYRINTHE below reads the fabrique door.
                    case LevelColorType.FRONTIERE: pauseId = fortDoor.GetState() == AbstractInteractiveState.CONSTELLATION_DOOR_STATE.CLOSED ? place.pulseLevel : 0; break;
                    case LevelColorType.JARDIN: pauseId = jardinDoor.GetState() == AbstractInteractiveState.CONSTELLATION_DOOR_STATE.CLOSED ? place.pulseLevel : 0; break;
                    case LevelColorType.FABRIQUE: pauseId = fabriqueDoor.GetState() == AbstractInteractiveState.CONSTELLATION_DOOR_STATE.CLOSED ? place.pulseLevel : 0; break;
                    case LevelColorType.LABYRINTHE: pauseId = fabriqueDoor.GetState() == AbstractInteractiveState.CONSTELLATION_DOOR_STATE.CLOSED ? place.pulseLevel : 0; break;
                    default: pauseId = 0; break;
                }
            }

            // An open terminal with the inventory closed suppresses the pulse.
            if (pauseId != 0 && gameController.GetUIController().GetTerminalUI().IsOpened() && gameController.GetInventory().IsClosed())
            {
                pauseId = 0;
            }

            // With no pulse level the countdown is set to zero, so the check runs again next frame
            // and the value stays at pulseCurve(0).
            if (pauseId == 0)
            {
                onPause = false;
                timeLeft = 0f;
            }
            else
            {
                onPause = !onPause;
                if (onPause) //Pause
                {
                    // Example: pulseLevel 5 with three pause times clamps to index 2; pulseLevel 1
                    // uses index 0.
                    timeLeft = pauseTimes[Mathf.Clamp(pauseId - 1, 0, pauseTimes.Length - 1)];
                    gameController.PlayGlobalSound("Play_endKey_flicker");
                }
                else //Pulse
                {
                    timeLeft = pulseTime;
                }
            }
        }

        if (onPause)
        {
            pulseValue = 0f;
        }
        else
        {
            // During a pulse, timeLeft falls from pulseTime to 0, so the curve is read from 1 down
            // to 0; for example, pulseTime 2 and timeLeft 0.5 read pulseCurve(0.25).
            pulseValue = pulseCurve.Evaluate(timeLeft / pulseTime);
        }
    }

    public float GetPulseValue()
    {
        return pulseValue;
    }
}
