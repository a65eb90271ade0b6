/*
 * One rune slot on a turnable circle, acting as a hover button, a rune tooltip, a drag source and
 * a gamepad browser slot. Slots with hideRune set stay inactive and refuse hover, clicks and
 * tooltips. Dragging a visible rune rotates its whole parent circle: StartDrag stores the grab
 * angle, LoopDrag turns the circle by how far the cursor has swept around the circle's center, and
 * QuitDrag ends it. On a gamepad the drag runs through a SurvivorCircleTurnBrowser, which moves a
 * virtual cursor around the circle instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class SurvivorCircleRuneUI : RollButtonUI, AbstractRuneTip, DragableUI, ScreenPositionUI
{
	public Animator mainAnimator;
    public Image runeImg;
    /// <summary>
    /// Marks an empty slot. The object is deactivated in Init, and the interactions below check
    /// this flag first.
    /// </summary>
    public bool hideRune;

    public Image dragImg;

    public LanguageType languageType;
    public int runeId;
    
    private LanguageData language;
    private RuneData runeData;

    private SurvivorCircleUI parentCircle;

    private Vector3 runePosition;
    private Vector3 parentPosition;
    private float previousAngle;
	private bool onAnimation;

	public void Init(SurvivorCircleUI newParentCircle)
    {
        this.gameObject.SetActive(!this.hideRune);

        this.parentCircle = newParentCircle;
        if (!this.hideRune)
        {
            this.InitRoll();

            this.language = GameController.GetInstance().GetLanguageController().GetLanguageData(this.languageType);
            this.runeData = this.language.GetRuneData(this.runeId);
            // Rune data may be missing for runeId. In that case the image is left as it was set up
            // in the scene.
            if (this.runeData != null)
            {
                this.runeImg.gameObject.SetActive(true);
                this.runeImg.sprite = this.runeData.GetLargeRune();
            }
        }
    }

    public void Resume(bool solved)
    {
        if (!this.hideRune)
        {
            this.InitRoll();
            // RECLUS runes get the Noire trigger until the pad is solved. Every other visible
            // rune, and RECLUS runes after solving, get Blanche.
            if (this.languageType == LanguageType.RECLUS && !solved)
            {
                this.mainAnimator.SetTrigger("Noire");
            }
            else
            {
                this.mainAnimator.SetTrigger("Blanche");
            }
        }

		this.onAnimation = false;
		this.dragImg.gameObject.SetActive(false);
    }

    public void Loop()
    {
        if (!this.hideRune)
        {
            this.LoopRoll();
        }
    }

    public void Quit()
    {
        if (!this.hideRune)
        {
            this.ForceExit();
        }
    }

	public override void CheckClick()
	{
		// Dragging needs a draggable parent circle while the puzzle is still below state 2, and
		// the input controller must accept a drag start.
		if(!this.hideRune && this.parentCircle.CanDrag())
		{
			InputsController inputsController = GameController.GetInstance().GetInputsController();
			if (inputsController.OnStartDrag())
			{
				inputsController.EnterDragUI(this);
			}
		}
	}

    public override bool IsDisplayed()
    {
        return !this.hideRune && !GameController.GetInstance().GetInputsController().IsDragging();
    }

	public override InteractiveCursorType GetCursorType()
	{
		if (this.parentCircle.CanDrag())
		{
			return InteractiveCursorType.DRAG;
		}
		return InteractiveCursorType.MOVE;
	}
	
    public int[] GetRunes()
    {
        return new[] { this.runeId };
    }

    public string GetTranslation(I18nType type)
    {
        return this.runeData.GetTranslation(type);
    }

    public LanguageData GetLanguage()
    {
        return this.language;
    }

    public LanguageType GetLanguageType()
    {
        return this.languageType;
    }
    
    public Vector3 GetPosition()
    {
        // The screen point is lifted by 7 pixels on a 1080 pixel high screen and proportionally
        // otherwise, so by 14 pixels at 2160.
        return GameController.GetInstance().GetCameraController().GetCamera().WorldToScreenPoint(this.transform.position) + Vector3.up * 7 * Screen.height / 1080;
    }
    
    public override AbstractRuneTip GetRuneTip()
    {
        return this;
    }

    public override bool CanOver()
    {
        return !this.hideRune && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom();
    }
	
	public void StartDrag()
    {
        GameController gameController = GameController.GetInstance();
        Camera camera = gameController.GetCameraController().GetCamera();
        gameController.PlayGlobalSound("Play_runes_snap");
        //save the circle position
        this.runePosition = camera.WorldToScreenPoint(this.transform.position);
        this.parentPosition = camera.WorldToScreenPoint(this.transform.parent.position);
        //save the angle difference between the cursor and the circle position
        this.previousAngle = this.transform.parent.localEulerAngles.z - Vector2.SignedAngle(this.runePosition - this.parentPosition, gameController.GetInputsController().GetCursorPosition() - this.parentPosition);
        this.dragImg.gameObject.SetActive(true);
    }

    /// <summary>
    /// runePosition and parentPosition keep their drag-start values, so only the cursor term
    /// changes. The circle turns by exactly the swept angle and snaps through SetAngle.
    /// </summary>
    public void LoopDrag(OverableUI targetUI, ItemReceiver targetItemReceiver)
    {
        //the cicle position + the angle difference = the angle we want
        this.parentCircle.SetAngle(this.previousAngle + Vector2.SignedAngle(this.runePosition - this.parentPosition, GameController.GetInstance().GetInputsController().GetCursorPosition() - this.parentPosition));
    }

    public void QuitDrag(OverableUI targetUI, ItemReceiver targetItemReceiver)
    {
        // Drags from anything but a mouse ask the parent circle to refresh the pad browser after
        // release.
        if(GameController.GetInstance().GetInputsController().GetControllerType() != InputsController.ControllerType.MOUSE)
        {
            this.parentCircle.RefreshBrowser();
        }
        this.dragImg.gameObject.SetActive(false);
    }
    
    public override bool ForceCusorOn()
    {
        return false;
    }
    
    public override string GetOverSoundEvent()
    {
        return "Play_runes_hover";
    }

    public bool IsKeyRune()
    {
        return true;
    }
    
    public AbstractDragBrowser GetOnDragBrowser()
	{
        // A new turn browser is created per drag. It spins this rune's parent circle at the
        // circle's turnSpeedRate.
        return new SurvivorCircleTurnBrowser(this.parentCircle, this, this.parentCircle.turnSpeedRate);
    }
    
    public Transform GetTransform()
    {
        return this.transform;
    }
    
    public RuneData GetRuneData()
    {
        return this.runeData;
    }
    
    public SpeechLine GetSpeechLine()
    {
        return null;
    }
    
    public override bool DisplayToolTip()
    {
        return !this.hideRune && !GameController.GetInstance().GetInputsController().IsDragging();
    }

	public void TryLaunchSolvedAnimation()
	{
		if (!hideRune)
		{
			ForceExit();
			// Only RECLUS runes flash and report an animation. The flag stays set until
			// StopAnimation is called, and until then it holds the puzzle in IsOnAnimation.
			if (languageType == LanguageType.RECLUS)
			{
				this.mainAnimator.SetTrigger("Flash");
				this.onAnimation = true;
			}
		}
	}

	public void StopAnimation()
	{
		this.onAnimation = false;
	}

	public bool IsOnAnimation()
	{
		return this.onAnimation;
	}

	public void OnPadEnter()
	{
		this.OnOver();
	}
}
