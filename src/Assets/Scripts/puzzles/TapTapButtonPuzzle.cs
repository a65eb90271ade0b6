/*
 * Runs one button of the tap-tap game. Launch picks the button type, shows the matching
 * buttonTypes child and plays the Launch animation, or resets everything for a type whose int
 * value is 0. The button is clickable only while a type is set, no animation runs and it is not
 * locked. A click plays Hit, sends the hand to elementId, reports 1 for IDIOT or 0 otherwise to
 * the puzzle, and clears the type. onAction is cleared only by StopAnimation, Resume or a Launch
 * without a child.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class TapTapButtonPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh
{
    public MeshRenderer outlineMesh;
    public GameObject[] buttonTypes;
    public GameObject root;
    public TapTapHandPuzzle hand;
    /// <summary>
    /// Passed to hand.Launch, where it selects the hand's "Hit" plus id trigger.
    /// </summary>
    public int elementId;
    private Animator animator;
    private Vector3 initialLocalPosition;
    private TapTapPuzzle.TapTapButtonType currentButtonType;
    /// <summary>
    /// Set whenever an animation starts; StopAnimation clears it.
    /// </summary>
    private bool onAction;
    /// <summary>
    /// LockDisplayed sets it; Launch, Hide and Resume clear it.
    /// </summary>
    private bool lockDisplayed;

    public void Init(AbstractPuzzle newPuzzle)
    {
        InitPuzzleElement(newPuzzle);
        this.animator = GetComponent<Animator>();
        // The animator starts disabled and is enabled only when a trigger must play.
        this.animator.enabled = false;
        // Rest position, restored whenever the animator is turned off.
        this.initialLocalPosition = this.root.transform.localPosition;
        this.currentButtonType = TapTapPuzzle.TapTapButtonType.EMPTY;
        this.onAction = false;
        this.lockDisplayed = false;
        InitSound();
    }

    public void Resume()
    {
        this.currentButtonType = TapTapPuzzle.TapTapButtonType.EMPTY;
        this.animator.enabled = false;
        this.onAction = false;
        this.lockDisplayed = false;
        this.root.transform.localPosition = this.initialLocalPosition;
    }

    public void Hide()
    {
        // Stop plays only if a button is showing; otherwise Hide only unlocks.
        if (currentButtonType != TapTapPuzzle.TapTapButtonType.EMPTY)
        {
            if (!this.animator.enabled)
            {
                this.animator.enabled = true;
            }
            this.animator.SetTrigger("Stop");
            this.onAction = true;
            this.currentButtonType = TapTapPuzzle.TapTapButtonType.EMPTY;
        }
        this.lockDisplayed = false;
    }

    public bool IsIdiot()
    {
        return this.currentButtonType == TapTapPuzzle.TapTapButtonType.IDIOT;
    }

    public void Launch(TapTapPuzzle.TapTapButtonType buttonType)
    {
        // The enum's int value minus one is the child index, so value 1 shows buttonTypes[0] and
        // value 0 gives -1, hiding all children.
        int currentButtonId = (int)buttonType-1;
        this.currentButtonType = buttonType;
        for (int i = 0; i < this.buttonTypes.Length; i++)
        {
            this.buttonTypes[i].SetActive(i == currentButtonId);
        }
        if (currentButtonId >= 0)
        {
            if (!this.animator.enabled)
            {
                this.animator.enabled = true;
            }
            this.animator.SetTrigger("Launch");
            this.onAction = true;
        }
        else
        {
            // With no child shown, the animator is stopped and the root returned to rest, so no
            // animation pose is left over.
            this.animator.enabled = false;
            this.root.transform.localPosition = this.initialLocalPosition;
            this.onAction = false;
        }
        this.lockDisplayed = false;
    }

    public override void OnEnter()
    {
        if (this.IsDisplayed())
        {
            GameController.GetInstance().GetInputsController().EnterUI(this);
            PostEffectMaskRenderer.AddBloom(this);
        }
    }

    public override bool AutoExit(bool forceExit)
    {
        GameController.GetInstance().GetInputsController().ExitUI(this);
        // Removes the bloom that OnEnter added.
        PostEffectMaskRenderer.RemoveBloom(this);
        return true;
    }

    public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
    {
        GameController gameController = GameController.GetInstance();
        if (gameController.IsInGame())
        {
            commandBuffer.DrawRenderer(this.outlineMesh, gameController.GetUIController().outlineBloomMat, 0);
        }
    }

    public override InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.BUTTON;
    }

    public override void CheckClick()
    {
        if (GameController.GetInstance().GetInputsController().OnGameClic() && this.IsDisplayed())
        {
            this.animator.SetTrigger("Hit");
            this.hand.Launch(this.elementId);
            this.onAction = true;
            // The type is read before it is cleared: 1 reports an IDIOT button, 0 any other.
            this.puzzle.ClicOnElement((this.currentButtonType == TapTapPuzzle.TapTapButtonType.IDIOT) ? 1 : 0);
            // Clearing the type makes the button unclickable until the next Launch.
            this.currentButtonType = TapTapPuzzle.TapTapButtonType.EMPTY;
            PlaySound(0);
        }
    }

    public override bool TryOpenJournal()
    {
        return false;
    }

    public override bool IsDisplayed()
    {
        return currentButtonType!= TapTapPuzzle.TapTapButtonType.EMPTY && !this.onAction && !lockDisplayed;
    }

    public void LockDisplayed()
    {
        this.lockDisplayed = true;
    }

    public bool OnlyOneFrame()
    {
        return false;
    }

    public override int GetState()
    {
        return 0;
    }

    public override bool IsOnAction()
    {
        return this.onAction;
    }

    public override int GetNbState()
    {
        return 1;
    }

    protected override bool IsActiveRune()
    {
        return false;
    }

    public override ItemReceiver GetItemReceiver()
    {
        return null;
    }

    public override bool CanBeUsedByPlayer()
    {
        return IsDisplayed();
    }

    public override bool DisplayCursor()
    {
        return false;
    }

    public override Vector3 GetCursorWorldPosition()
    {
        // The cursor point sits 0.2 units in front of the button along its forward axis.
        return this.transform.position+this.transform.forward*0.2f;
    }

    public void StopAnimation()
    {
        this.onAction = false;
    }
}
