/*
 * Manages the lens socket of the chapel puzzle: an owned lens item is placed through the
 * inventory, and a click on a placed lens takes it back. loopSet records whether the lens counts
 * as placed. ForceState switches the lens object's active flag and lensState together, refreshes
 * the inventory and starts a two-frame wait. Loop must run each frame to count that wait down, and
 * IsOnAction, IsDisplayed and DisplayCursor block input until it reaches zero. Once the owning
 * puzzle's state is above 0, ForceState keeps loopSet true and only hides a lens that is still
 * shown.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ChapelLensPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh, ItemReceiver {

    public MeshRenderer overMesh;
    public GameObject lens;
    public ExternalState lensState;
    /// <summary>
    /// True while the lens counts as placed; GetState reports it as 1, and it switches the cursor
    /// from ITEM to BUTTON.
    /// </summary>
    bool loopSet;
    Collider lensCollider;
    /// <summary>
    /// Frames left before input is accepted again after a lens change; ForceState sets it to 2 and
    /// Loop decrements it.
    /// </summary>
    int waitFrame;

    /// <summary>
    /// Starts with no lens shown and the collider disabled; the collider is only turned on later
    /// through EnableCollider.
    /// </summary>
    public void Init(AbstractPuzzle newPuzzle) {
        InitPuzzleElement(newPuzzle);
        loopSet = false;
        lens.gameObject.SetActive(false);
        lensCollider = GetComponent<Collider>();
        lensCollider.enabled = false;
    }

    /// <summary>
    /// Clears any pending wait so the element accepts input at once.
    /// </summary>
    public void Resume() {
        waitFrame = 0;
    }

    public void Loop() {
        if(waitFrame > 0) {
            waitFrame--;
        }
    }

    public override void OnEnter() {
        if(IsDisplayed()) {
            GameController.GetInstance().GetInputsController().EnterUI(this);
            PostEffectMaskRenderer.AddBloom(this);
        }
    }
    
    public override bool AutoExit(bool forceExit) {
        GameController.GetInstance().GetInputsController().ExitUI(this);
        return true;
    }

    /// <summary>
    /// Outline bloom is drawn in game only while the lens shows or the controller type is MOUSE, so
    /// with any other controller an empty socket gets no outline.
    /// </summary>
    public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom) {
        GameController gameController = GameController.GetInstance();
        if(gameController.IsInGame() && (lens.gameObject.activeSelf || gameController.GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE)) {
            commandBuffer.DrawRenderer(overMesh, gameController.GetUIController().outlineBloomMat, 0);
        }
    }

    public override InteractiveCursorType GetCursorType () {
        if(loopSet) {
            return InteractiveCursorType.BUTTON;
        }
        return InteractiveCursorType.ITEM;
    }

    /// <summary>
    /// A click on a placed lens removes it through ForceState(false). On an empty socket, only a
    /// mouse click opens the inventory with this element as receiver, so an item can then be given
    /// through OnItem.
    /// </summary>
    public override void CheckClick() {
        if(IsDisplayed() && GameController.GetInstance().GetInputsController().OnGameClic()) {
            if(loopSet) {
                ForceState(false);
                EnableCollider(true);
            } else {
                InputsController inputController = GameController.GetInstance().GetInputsController();
                if(inputController.GetControllerType() == InputsController.ControllerType.MOUSE) {
                    inputController.TryOpenInventory(this);
                }
            }
        }
    }

    /// <summary>
    /// Once the puzzle state is above 0 and the lens is hidden, the collider stays off whatever is
    /// asked, so an emptied, solved socket can no longer be clicked.
    /// </summary>
    public void EnableCollider(bool enableCollider) {
        if(puzzle.GetState() > 0 && !lens.gameObject.activeSelf) {
            lensCollider.enabled = false;
        } else {
            lensCollider.enabled = enableCollider;
        }
    }

    /// <summary>
    /// Places (true) or removes (false) the lens; each branch that acts hides or shows the lens
    /// object, plays sound 0 or 1, sets lensState to 1 or 0, refreshes the inventory and sets
    /// waitFrame to 2.
    /// </summary>
    public void ForceState(bool newLoopSet) {
        GameController gameController = GameController.GetInstance();
        // With the puzzle state above 0, loopSet becomes true whatever newLoopSet is, and a lens
        // still shown is hidden with lensState set back to 1.
        if(puzzle.GetState() > 0) {
            loopSet = true;
            if(lens.gameObject.activeSelf) {
                lens.gameObject.SetActive(false);
                PlaySound(0);
                lensState.ForceState(1);
                gameController.GetUIController().inventoryUI.RefreshItems(true, false, gameController.GetPlaceController().GetCurrentPlace());
                waitFrame = 2;
            }
        } else if(newLoopSet != lens.gameObject.activeSelf) {
            if(!newLoopSet) {
                loopSet = false;
                lens.gameObject.SetActive(false);
                PlaySound(0);
                lensState.ForceState(1);
                gameController.GetUIController().inventoryUI.RefreshItems(true, false, gameController.GetPlaceController().GetCurrentPlace());
                waitFrame = 2;
            } else if(lensState.GetState() > 0) {
                loopSet = true;
                lens.gameObject.SetActive(true);
                PlaySound(1);
                lensState.ForceState(0);
                gameController.GetUIController().inventoryUI.RefreshItems(true, false, gameController.GetPlaceController().GetCurrentPlace());
                waitFrame = 2;
            }
        }
    }

    /// <summary>
    /// Usable while the puzzle state is 0 or the lens still shows, the cursor is on, and no
    /// two-frame wait is running.
    /// </summary>
    public override bool IsDisplayed() {
        return (puzzle.GetState() == 0 || lens.gameObject.activeSelf) && !GameController.GetInstance().GetInputsController().IsCursorOff() && !IsOnAction();
    }

    public bool OnlyOneFrame() {
        return true;
    }

    public override int GetState() {
        if(loopSet) {
            return 1;
        }
        return 0;
    }

    public override bool IsOnAction() {
        return waitFrame > 0;
    }

    public override int GetNbState() {
        return 2;
    }

    /// <summary>
    /// Only an owned LENS item places the lens; a null or any other item given to an empty,
    /// displayed socket plays the missing-object sound.
    /// </summary>
    public void OnItem(ItemDefinition item) {
        if(IsDisplayed() && !loopSet) {
            if(item != null && item.itemType == ItemType.LENS && item.IsOwned()) {
                ForceState(true);
                EnableCollider(true);
            } else {
                GameController.GetInstance().PlayGlobalSound("Play_player_missingObject", false);
            }
        }
    }

    public bool CanReceiveItem() {
        return true;
    }

    public override bool TryOpenJournal() {
        return false;
    }

    protected override bool IsActiveRune() {
        return false;
    }

    /// <summary>
    /// Offered as item receiver only while the socket is displayed and empty.
    /// </summary>
    public override ItemReceiver GetItemReceiver() {
        if(IsDisplayed() && !loopSet) {
            return this;
        }
        return null;
    }

    public override bool CanBeUsedByPlayer() {
        return IsDisplayed() && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom();
    }

    public override bool DisplayCursor() {
        return !lens.gameObject.activeSelf && puzzle.GetState() == 0 && !IsOnAction();
    }

    /// <summary>
    /// The cursor sits 0.11 units from the element's position along its forward axis.
    /// </summary>
    public override Vector3 GetCursorWorldPosition() {
        return transform.position + transform.forward * 0.11f;
    }

    public bool PlayItemErrorSound() {
        return true;
    }
}
