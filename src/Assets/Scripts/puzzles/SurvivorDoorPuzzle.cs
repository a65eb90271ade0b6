/*
 * Runs a two-state door: state 0 is locked and state 1 is opened with the key. Init sets state 0
 * and wires up the slot, the runes, the BoxCollider and the sounds. When the slot accepts the key
 * it calls ClicOnElement. That method checks ownership again, sets needQuit, plays the insert
 * sound, forces look to state 1, enables the collider and refreshes the inventory. IsEnd returns
 * needQuit, and on the unzoom cut needQuit moves the state to 1 and turns the player toward
 * playerLook. Resume sets the collider from the saved state.
 */
using System;
using UnityEngine;

public class SurvivorDoorPuzzle : AbstractPuzzle
{
    public SurvivorDoorLockPuzzle slot;
    public LookInteractive look;
    public InvisibleSwitch lookCondition;
    public Transform playerLook;
    /// <summary>
    /// Set when the key is inserted; IsEnd and OnUnZoomCut read it, and Resume, StartInteraction
    /// and every unzoom cut clear it.
    /// </summary>
    private bool needQuit;
    /// <summary>
    /// Taken from this GameObject in Init; it is enabled when the state is above 0 or right after
    /// the key is inserted.
    /// </summary>
    private BoxCollider boxCollider;

    public override void Init(AbstractInteractive result)
    {
        SetState(0);
        this.slot.Init(this);
        this.InitRunes();
        this.boxCollider = GetComponent<BoxCollider>();
        InitSound();
    }

    public override void Resume()
    {
        this.needQuit = false;
        this.slot.Resume();
        this.ResumeRunes();
        // Resume tolerates a missing collider by skipping this step.
        if (this.boxCollider != null)
        {
            // With state 0 the collider is disabled; with state 1 it is enabled.
            this.boxCollider.enabled = GetState() > 0;
        }
    }

    public override void StartInteraction(HumanoidMove humanoid)
    {
        this.needQuit = false;
    }

    protected override void ResumePuzzleElementRunes()
    {
    }

    public override void StopInteraction(HumanoidMove humanoid)
    {
    }

    public override void LoopInteraction(HumanoidMove humanoid)
    {
    }

    public override void PhysicLoop()
    {
    }

    public override bool OnAction()
    {
        return false;
    }

    public override void OnZoomCut(HumanoidMove humanoid)
    {
        // Entering the zoom adds each rune's runes to its language, then forces lookCondition to
        // state 1 when one is set.
        foreach (LookRune lookRune in runes)
        {
            lookRune.GetLanguage().AddRunes(lookRune.GetRunes());
        }
        if (this.lookCondition != null)
        {
            this.lookCondition.ForceState(1, false);
        }
    }

    public override void OnUnZoomCut(HumanoidMove humanoid)
    {
        // Hides the inserted key on every unzoom.
        this.slot.Resume();
        if (this.needQuit)
        {
            // The state moves to 1 here, after the zoom is left, not at the moment the key is
            // inserted.
            SetState(1);
            if (this.playerLook != null)
            {
                humanoid.LookAt(this.playerLook.position);
            }
        }
        // Cleared after use, so a later unzoom without a new key does not change the state.
        this.needQuit = false;
        this.HideRunes();
    }

    public override void OnUnZoomEnd(HumanoidMove humanoid)
    {
    }

    public override bool IsEnd()
    {
        return this.needQuit;
    }

    public override void ClicOnElement(int elementId)
    {
        GameController gameController = GameController.GetInstance();
        InventoryUI inventoryUI = gameController.GetUIController().inventoryUI;
        // Only an owned key has any effect; otherwise nothing happens and needQuit stays false.
        if (inventoryUI.GetItem(this.slot.keyType).IsOwned())
        {
            this.needQuit = true;
            SoundUtils.PostEvent("Play_summitKey_insert", base.gameObject);
            this.look.ForceState(1, false);
            this.boxCollider.enabled = true;
            // Refreshes the inventory for the current place after the key is used.
            inventoryUI.RefreshItems(true, false, gameController.GetPlaceController().GetCurrentPlace());
        }
    }

    public override void ForceElementState(int elementId, int newState)
    {
        // newState is ignored; forcing any element replays the key click, which acts only if the
        // key is owned.
        this.ClicOnElement(elementId);
    }

    public override bool ElementIsDisplayed(int elementId)
    {
        return true;
    }

    public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        // No pad browser is offered outside the close zoom.
        if (!GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom())
        {
            return null;
        }
        // The previous browser is reused when its id equals this instance ID as a string.
        if (previousBrowser != null && previousBrowser.GetBrowserId().Equals(this.GetInstanceID().ToString()))
        {
            return previousBrowser;
        }
        // The runes come first and the slot last; with 3 runes the array has length 4 and the slot
        // sits at index 3.
        AbstractPadInteractive[] startInteractives = new AbstractPadInteractive[this.runes.Length + 1];
        for (int i = 0; i < this.runes.Length; i++)
        {
            startInteractives[i] = this.runes[i];
        }
        startInteractives[this.runes.Length] = this.slot;
        return new ZoomFreeInteractiveBrowser(slot, startInteractives, this.GetInstanceID());
    }

    public override int GetNbState()
    {
        // Two states: 0 locked, 1 opened.
        return 2;
    }

    public override AbstractPadInteractive[] GetRadarInteractives()
    {
        // The radar lists only the slot.
        return ZoomInteractiveBrowser.GetDefaultRadarInteractives(new AbstractPadInteractive[] { slot });
    }

    protected override AbstractRuneTip[] GetRuneTips()
    {
        return this.runes;
    }

    public override AbstractPadUI GetUIBrowser()
    {
        return null;
    }
}
