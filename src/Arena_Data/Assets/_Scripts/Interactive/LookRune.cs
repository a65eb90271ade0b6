/*
 * A rune inscription in the world that the player can hover and click, optionally owned by a
 * LookInteractive found among its parents. Hovering (OnEnter) recomputes the tooltip anchor, shows
 * the tooltip, registers the rune with the input controller, adds bloom and records the
 * inscription's runes in the language data. AutoExit undoes the tooltip, input and bloom steps. A
 * journal click goes through TryOpenJournal, which asks the owning LookInteractive first, then the
 * interactive of the player's current spot, and otherwise shows this inscription alone.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class LookRune : MonoBehaviour, AbstractRuneTip, AbstractPostEffectMaskMesh, LookElement, OverableUI, OverableInteractive, AbstractPadInteractive, ScreenPositionUI {

	public	Inscription	inscription;
	public	Vector3		bulleOffset;
    public AbstractInteractiveState.OperatedOperation[] useConditions;
	/// <summary>
	/// Collected from the children at Init. Activate enables or disables all of them together.
	/// </summary>
	private	BoxCollider[]	boxColliders;
	/// <summary>
	/// World point for the tooltip and the pad cursor. It is recomputed at Init, at Resume and on
	/// each OnEnter, because the transform may have moved.
	/// </summary>
	private	Vector3		anchor;
	private MeshRenderer    renderMesh;
	/// <summary>
	/// Nearest LookInteractive in the parents, or null for a standalone rune. A null value changes
	/// how DrawOnFX and TryOpenJournal behave.
	/// </summary>
	private LookInteractive 	lookInteractive;
    /// <summary>
    /// Written only by Activate. IsActivate combines it with useConditions.
    /// </summary>
    private bool                isActivate;

	public void Init()
	{
        this.boxColliders = this.GetComponentsInChildren<BoxCollider>();
        this.renderMesh = this.GetComponentInChildren<MeshRenderer>();
        this.lookInteractive = this.GetComponentInParent<LookInteractive>();
        // Init must run before Activate, because Activate's loop reads boxColliders.
        this.anchor = LookRune.ComputeAnchor(this.transform, this.bulleOffset);
        this.isActivate = false;
	}

    public void Resume()
	{
        this.anchor = LookRune.ComputeAnchor(this.transform, this.bulleOffset);
	}

	public bool AutoExit(bool forceExit)
	{
		GameController gameController = GameController.GetInstance();

		gameController.GetUIController().toolTipUI.ExitRune(this);
		gameController.GetInputsController().ExitUI(this);
		PostEffectMaskRenderer.RemoveBloom(this);

		return true;
	}

	public InteractiveCursorType GetCursorType()
	{
		return InteractiveCursorType.RUNES;
	}

	public int GetInstanceId()
	{
		return this.gameObject.GetInstanceID();
	}

	public LookInteractive GetLookInteractive()
	{
        return this.lookInteractive;
    }

    public Vector3 GetPosition()
	{
		return GameController.GetInstance().GetCameraController().GetCamera().WorldToScreenPoint(this.anchor);
	}

	public int[] GetRunes()
	{
		return this.inscription.inscription.runes;
	}

	public string GetTranslation(I18nType type)
	{
		return this.inscription.inscription.i18n.GetTranslation(type);
	}

    public LanguageData GetLanguage()
    {
        return GameController.GetInstance().GetLanguageController().GetLanguageData(this.inscription.inscription.language);

    }
    public LanguageType GetLanguageType()
    {
        return this.inscription.inscription.language;

    }

    public void OnEnter()
	{
		GameController gameController = GameController.GetInstance();
		UIController uiController = gameController.GetUIController();

		// Hovering does nothing while the main menu is open.
		if (uiController.mainMenu.IsOpen() == false)
		{
			this.anchor = LookRune.ComputeAnchor(this.transform, this.bulleOffset);

			uiController.toolTipUI.EnterRune(this);
			gameController.GetInputsController().EnterUI(this);

			PostEffectMaskRenderer.AddBloom(this);

			// Hovering alone is enough to record the inscription's runes with their language.
			gameController.GetLanguageController().GetLanguageData(this.inscription.inscription.language).AddRunes( this.inscription.inscription );
		}
	}

	public void CheckClick()
	{
        if ( GameController.GetInstance().GetInputsController().OnOpenJournalClic() == true)
            this.TryOpenJournal();
    }

    public bool IsDisplayed()
	{
		GameController gameController = GameController.GetInstance();
		UIController uiController = gameController.GetUIController();

		return gameController.GetJournal().IsClosed() == true && gameController.GetUIController().cutoffUI.IsOnTransition() == false && uiController.mainMenu.IsOpen() == false;
	}

	public void Activate(bool newIsActivate)
	{
        this.isActivate = newIsActivate;
        
        foreach (BoxCollider collider in this.boxColliders)
            collider.enabled = this.isActivate;
 
        // Activation also records the runes, but only for a rune owned by a LookInteractive, and
        // only once the rune is active and its conditions hold.
        if ( this.lookInteractive != null && this.CanBeUsedByPlayer() == true)
            GameController.GetInstance().GetLanguageController().GetLanguageData(this.inscription.inscription.language).AddRunes(this.inscription.inscription);
    }

    public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
    {
        GameController gameController = GameController.GetInstance();

        if (this.renderMesh != null )
        {
            // A standalone rune glows whenever the game is running. A rune owned by a
            // LookInteractive glows only while the close zoom is on.
            if (this.lookInteractive == null || gameController.GetUIController().closeZoomUI.IsOnZoom() == true)
            {
                if (gameController.IsInGame() == true)
                {
                    // Draws once per material index, and at least once even when the materials
                    // array is empty. For example, three materials give draws for submeshes 0, 1
                    // and 2, all with runeBloomMat.
                    for (int index = 0, nbMaterials = Mathf.Max(1, this.renderMesh.materials == null ? 1 : this.renderMesh.materials.Length); index < nbMaterials; ++index)
                        commandBuffer.DrawRenderer(this.renderMesh, gameController.GetUIController().runeBloomMat, index);
                }
            }
        }
    }

    public bool ForceCusorOn()
    {
        return GameController.GetInstance().GetUIController().cutoffUI.IsOnTransition() == false;
    }

    public static Vector3 ComputeAnchor(Transform element, Vector3 bulleOffset)
    {
        return LookRune.ComputeAnchor(element.GetComponentInChildren<Collider>(), element, bulleOffset);
    }

    /// <summary>
    /// Returns the collider's centre plus bulleOffset, taken along the collider's own right, up and
    /// forward axes and scaled by Utils.ComputeScale of element. For example, a centre of (0,1,0),
    /// an offset of (0,0.5,0) and a y scale of 2 give position + up * 3. The type test is exact, so
    /// a missing collider or any other collider type gives Vector3.zero.
    /// </summary>
    public static Vector3 ComputeAnchor(Collider runeCollider, Transform element, Vector3 bulleOffset)
    {
        Vector3 parentScale = Utils.ComputeScale(element);

        if (runeCollider == null)
            return Vector3.zero;

        if (runeCollider.GetType().Equals(typeof(BoxCollider)) == true)
        {
            BoxCollider boxCollider = (BoxCollider)runeCollider;

            return runeCollider.transform.position
                    + runeCollider.transform.right * (boxCollider.center.x + bulleOffset.x) * parentScale.x
                    + runeCollider.transform.up * (boxCollider.center.y + bulleOffset.y) * parentScale.y
                    + runeCollider.transform.forward * (boxCollider.center.z + bulleOffset.z) * parentScale.z;
        }
        else if (runeCollider.GetType().Equals(typeof(CapsuleCollider)) == true)
        {
            CapsuleCollider capsuleCollider = (CapsuleCollider)runeCollider;

            return runeCollider.transform.position
                    + runeCollider.transform.right * (capsuleCollider.center.x + bulleOffset.x) * parentScale.x
                    + runeCollider.transform.up * (capsuleCollider.center.y + bulleOffset.y) * parentScale.y
                    + runeCollider.transform.forward * (capsuleCollider.center.z + bulleOffset.z) * parentScale.z;
        }

        return Vector3.zero;
    }

    public bool OnlyOneFrame()
    {
        return false;
    }

    public bool IsKeyRune()
    {
        return false;
    }

    public Vector3 GetCursorWorldPosition()
    {
        return this.anchor;
    }

    public Vector3 GetCursorScreenPosition(Camera camera)
    {
        return camera.WorldToScreenPoint(this.GetCursorWorldPosition());
    }

    public AbstractSpot GetNewSpot(HumanoidMove humanoid)
    {
        return null;
    }

    public bool CanBeUsedByPlayer()
    {
        return this.IsActivate();
    }

    public bool IsActivate()
    {
        // Any failing use condition disables the rune whatever Activate set. A null array means no
        // condition.
        if ( this.useConditions != null )
        {
            foreach (AbstractInteractiveState.OperatedOperation condition in this.useConditions)
            {
                if (condition.IsValid() == false)
                    return false;
            }
        }
        return this.isActivate;
    }

    public Transform GetLookTransform()
    {
        return this.transform;
    }

    public OverableUI TryEnterUI(bool onSelect)
    {
        this.OnEnter();
        return this;
    }

    public PNJ GetFollowable()
    {
        return null;
    }

    public void OnOver()
    {
        GameController.GetInstance().PlayGlobalSound("Play_world_rune_hover", true);
    }

    public float GetInteractionOffset(Vector3 playerPosition, Vector3 playerDirection, out int priority, bool isPrevious, bool onCover)
    {
        // Always reports a negative offset, the value PadLookRune.IsNear treats as out of range.
        priority = int.MaxValue;
        return -1.0f;
    }

    public bool DisplayCursor()
    {
        return false;
    }

    public bool TryOpenJournal()
    {
        GameController gameController = GameController.GetInstance();
        LookInteractive interactive = this.lookInteractive;
        ActionInteractive actionInteractive = null;

        gameController.PlayGlobalSound("Play_journal_open", false);
        // A standalone rune falls back to the interactive of the player's current spot. The type
        // tests are exact, so subclasses do not match.
        if (interactive == null)
        {
            AbstractSpot currentSpot = gameController.GetPlayerController().GetHumanoid().GetCurrentSpot();
            if (currentSpot.GetType().Equals(typeof(InteractionSpot)) == true)
            {
                AbstractInteractive currentInteractive = ((InteractionSpot)currentSpot).GetInteractive();
                if (currentInteractive.GetType().Equals(typeof(LookInteractive)) == true)
                    interactive = (LookInteractive)currentInteractive;
                else if (currentInteractive.GetType().Equals(typeof(ActionInteractive)) == true)
                    actionInteractive = (ActionInteractive)currentInteractive;
            }
        }
        if (interactive == null)
        {
            if (actionInteractive == null)
                gameController.GetJournal().OpenJournal(new SpeechLine[] { this.inscription.inscription }, 0, 0, null, true, null, JournalPnjRappelType.PNJ);
            else
                actionInteractive.OpenJournal(this);
        }
        else
            interactive.OpenJournal(this);
        // The tooltip is closed after the journal has been asked to open.
        gameController.GetUIController().toolTipUI.ExitRune(this);

        return true;
    }

    public ItemReceiver GetItemReceiver()
    {
        return null;
    }

    public bool InRadar()
    {
        return true;
    }

    public SpeechLine GetSpeechLine()
    {
        return this.inscription.inscription;
    }

    public bool SkipSeenTest()
    {
        return false;
    }

    public bool IsNear(Vector3 playerPosition, Vector3 playerDirection)
    {
        return false;
    }

    public bool IsRadarNew()
    {
        int[] runes = this.GetRunes();
        LanguageData language = this.GetLanguage();

        // The rune counts as new as soon as one of its runes is in the NEW state in its language's
        // data.
        foreach (int index in runes)
        {
            if (language.GetRuneData(index).GetState() == RuneStateData.NEW)
                return true;
        }

        return false;
    }

    public void OnPadEnter()
    {
        this.OnOver();
        this.OnEnter();
    }
}
