/*
 * Opens or closes a passage by granting or removing a door layer for the player and the place's
 * PNJs. Every Loop, and on Resume and ForceClosed, UpdateState works out whether the door is open
 * from openConditions and the forceClosed flag. It then pushes the result to the player's humanoid
 * and to each PNJ of the current place. GetState reports 1 while the door is open.
 */
using UnityEngine;

public class Door : AbstractOperated
{
    ////PUBLIC

    public AbstractInteractiveState.OperatedOperation[] openConditions;
    public int doorLayerId;
    public bool ignoredForPlayer;

    ////PRIVATE

    private bool open;
    /// <summary>
    /// Set by ForceClosed and kept until the next Resume; while set, it overrides every open
    /// condition.
    /// </summary>
    private bool forceClosed;

    ////////////
    /// UNITY
    ///////////

    override public void Init()
    {
        //Default update to initial state
        open = openConditions.Length == 0;
        forceClosed = false;
    }

    override public void Resume()
    {
        forceClosed = false;
        UpdateState();
    }

    override public void Loop()
    {
        UpdateState();
    }

    override public void PhysicLoop()
    {
    }

    override public void LateLoop()
    {
    }

    private void UpdateState()
    {
        // An empty openConditions array leaves the door open unless it has been force-closed.
        open = forceClosed == false;
        if (open)
        {
            foreach (AbstractInteractiveState.OperatedOperation operation in openConditions)
            {
                if (operation.IsValid() == false)
                {
                    open = false;
                    break;
                }
            }
        }

        GameController gameController = GameController.GetInstance();

        if (open == true)
        {
            // The player is handed the numeric layer id, while each PNJ is handed the door itself.
            gameController.GetPlayerController().GetHumanoid().AddDoorLayer(doorLayerId);
            foreach (PNJ pnj in gameController.GetPlaceController().GetCurrentPlace().GetPnjs())
            {
                pnj.AddDoorLayer(this);
            }
        }
        else
        {
            // With ignoredForPlayer set, a closed door still grants the player its layer, so only
            // the PNJs lose it.
            if (ignoredForPlayer)
            {
                gameController.GetPlayerController().GetHumanoid().AddDoorLayer(doorLayerId);
            }
            else
            {
                gameController.GetPlayerController().GetHumanoid().RemoveDoorLayer(doorLayerId);
            }
            foreach (PNJ pnj in gameController.GetPlaceController().GetCurrentPlace().GetPnjs())
            {
                pnj.RemoveDoorLayer(this);
            }
        }
    }

    override public bool IsOnAction()
    {
        return false;
    }

    override public int GetState()
    {
        if (open == true)
        {
            return 1;
        }

        return 0;
    }

    override public int GetNbState()
    {
        return 2;
    }

    public void ForceClosed()
    {
        forceClosed = true;

        UpdateState();
    }

    override public bool IsCinematic()
    {
        return false;
    }

    override public bool IsOnAnimation()
    {
        return IsOnAction();
    }
}
