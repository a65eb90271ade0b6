/*
 * Runs the monkey in the theatre close-up, which takes a fruit from the inventory and afterwards
 * lets a click restart the theatre show. Every check reads the TheatrePuzzle state. At 0 the
 * monkey accepts items and shows an item cursor; above 0 it shows the fruit, an outline and a
 * button cursor. A fruit fires Eat and holds onAction until EndEat passes it to the theatre, while
 * any other item fires Attack until EndAttack. The monkey reacts only while the cursor is on, the
 * close-up zoom is active and the theatre is not playing.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class TheatreMonkeyPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh, ItemReceiver
{
    public Animator monkeyAnimator;
    public MeshRenderer overMesh;
    public TheatrePuzzle theatre;
    public GameObject fruit;
    Collider monkeyCollider;
    /// <summary>
    /// Set by an Eat or Attack trigger and cleared by EndEat, EndAttack or Resume;
    /// TheatrePuzzle.OnAction forwards it through IsOnAction.
    /// </summary>
    bool onAction;

    public void Init()
    {
        InitPuzzleElement(theatre);
        monkeyCollider = GetComponent<Collider>();
        // The collider starts off; TheatrePuzzle enables it in OnZoomCut and disables it in
        // StopInteraction, so the monkey is clickable only inside the close-up.
        monkeyCollider.enabled = false;
    }

    public void Resume()
    {
        gameObject.SetActive(true);
        // The fruit reappears whenever the theatre has already left state 0, and IddleEat is
        // triggered only in that case.
        fruit.SetActive(theatre.GetState() > 0);
        if (fruit.activeSelf)
        {
            monkeyAnimator.SetTrigger("IddleEat");
        }
        // Clearing onAction here drops any Eat or Attack still waiting for its end callback.
        onAction = false;
    }

    public void Hide()
    {
        // Resume plus sound 3; TheatrePuzzle calls this from its own Resume and when the zoom is
        // left.
        Resume();
        PlaySound(3);
    }

    public override void OnEnter()
    {
        if (IsDisplayed())
        {
            GameController.GetInstance().GetInputsController().EnterUI(this);
            PostEffectMaskRenderer.AddBloom(this);
        }
    }

    public override bool AutoExit(bool forceExit)
    {
        GameController controller = GameController.GetInstance();
        controller.GetInputsController().ExitUI(this);
        return true;
    }

    public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
    {
        if (theatre.GetState() > 0)
        {
            // The outline is drawn only after the fruit was given (state above 0); before that
            // this adds nothing to the bloom pass.
            commandBuffer.DrawRenderer(overMesh, GameController.GetInstance().GetUIController().outlineBloomMat, 0);
        }
    }

    public override InteractiveCursorType GetCursorType()
    {
        if (theatre.GetState() == 0)
        {
            return InteractiveCursorType.ITEM;
        }
        else
        {
            return InteractiveCursorType.BUTTON;
        }
    }

    public override void CheckClick()
    {
        if (IsDisplayed() && GameController.GetInstance().GetInputsController().OnGameClic())
        {
            // In state 1 a click replays OnGiveFruit, which restarts the theatre animation unless
            // it is already running, and turns the monkey.
            if (theatre.GetState() == 1)
            {
                theatre.OnGiveFruit();
                monkeyAnimator.SetTrigger("Turn");
                PlaySound(2);
            }
            else
            {
                // Otherwise the click asks for an item. With a mouse the inventory is opened, and
                // the monkey attacks only if it cannot open; with a pad the monkey attacks when
                // the inventory cannot be opened, and nothing else happens here.
                InputsController inputs = GameController.GetInstance().GetInputsController();
                if (inputs.GetControllerType() == InputsController.ControllerType.MOUSE)
                {
                    if (!inputs.TryOpenInventory(this))
                    {
                        monkeyAnimator.SetTrigger("Attack");
                        PlaySound(1);
                    }
                }
                else if (!GameController.GetInstance().GetUIController().inventoryUI.itemManager.CanOpenInventory())
                {
                    monkeyAnimator.SetTrigger("Attack");
                    PlaySound(1);
                }
            }
        }
    }

    public void EnableCollider(bool enableCollider)
    {
        monkeyCollider.enabled = enableCollider;
    }

    public override bool IsDisplayed()
    {
        // All three must hold: cursor shown, theatre show not running, close-up zoom active. While
        // the show plays the monkey takes no clicks or items.
        return !GameController.GetInstance().GetInputsController().IsCursorOff() && !theatre.IsPlaying() && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom();
    }

    public bool OnlyOneFrame()
    {
        return true;
    }

    public override int GetState()
    {
        return puzzle.GetState();
    }

    public override bool IsOnAction()
    {
        return onAction;
    }

    public override int GetNbState()
    {
        return 2;
    }

    public void OnItem(ItemDefinition item)
    {
        if (IsDisplayed() && theatre.GetState() == 0)
        {
            // Only an owned item of the three fruit types counts; null, unowned or other items
            // make the monkey attack. Both paths set onAction, so input waits for EndEat or
            // EndAttack.
            if (item != null && item.IsOwned() && (item.itemType == ItemType.FRUITS_1 || item.itemType == ItemType.FRUITS_2 || item.itemType == ItemType.FRUITS_3))
            {
                monkeyAnimator.SetTrigger("Eat");
                PlaySound(0);
                onAction = true;
            }
            else
            {
                monkeyAnimator.SetTrigger("Attack");
                PlaySound(1);
                onAction = true;
            }
        }
    }

    public void OnDragOver()
    {
        if (IsDisplayed())
        {
            PostEffectMaskRenderer.AddBloom(this);
        }
    }

    public bool CanReceiveItem()
    {
        return true;
    }

    public override bool TryOpenJournal()
    {
        return false;
    }

    protected override bool IsActiveRune()
    {
        return false;
    }

    public override ItemReceiver GetItemReceiver()
    {
        // Items can be dropped only while the monkey is interactive and the theatre is still in
        // state 0.
        if (IsDisplayed() && theatre.GetState() == 0)
        {
            return this;
        }
        else
        {
            return null;
        }
    }

    public override bool CanBeUsedByPlayer()
    {
        return IsDisplayed();
    }

    public override bool DisplayCursor()
    {
        return theatre.GetState() == 0;
    }

    public override Vector3 GetCursorWorldPosition()
    {
        // The cursor sits 0.11 units in front of and 0.25 units above the pivot; at the origin,
        // facing +Z with +Y up, that is (0, 0.25, 0.11).
        return transform.position + transform.forward * 0.11f + transform.up * 0.25f;
    }

    public void DisplayFruit()
    {
        GameController controller = GameController.GetInstance();
        // SolvePuzzle moves the theatre from 0 to 1 only once, so a repeated call changes no
        // puzzle state.
        theatre.SolvePuzzle();
        controller.GetUIController().inventoryUI.RefreshItems(true,false,controller.GetPlaceController().GetCurrentPlace());
        fruit.SetActive(true);
    }
    public void EndEat()
    {
        GameController controller = GameController.GetInstance();
        // OnGiveFruit also solves the puzzle, so the theatre reaches state 1 whether or not
        // DisplayFruit ran first; its animation starts only if it is not already running.
        theatre.OnGiveFruit();
        monkeyAnimator.SetTrigger("Turn");
        PlaySound(2);
        controller.GetUIController().inventoryUI.RefreshItems(true, false, controller.GetPlaceController().GetCurrentPlace());
        onAction = false;
    }

    public void EndAttack()
    {
        onAction = false;
    }

    public bool PlayItemErrorSound()
    {
        return false;
    }
}
