/*
 * A serializable wrapper that lets a gamepad select and toggle a LookRune. Data, bloom and tooltip
 * anchoring are passed to the wrapped rune, but the wrapper keeps its own isActivate flag, set by
 * CheckClick: a game click opens the tooltip through OnEnter, and a second click or escape closes
 * it through AutoExit. Cursor placement and nearness come from padInfos, using cursorRoot when set
 * and the rune's transform otherwise. GetLookInteractive returns null, and TryOpenJournal shows
 * only the wrapped inscription.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

[Serializable]
public class PadLookRune : AbstractRuneTip, AbstractPostEffectMaskMesh, LookElement, OverableUI, OverableInteractive, AbstractPadInteractive {

	public	LookRune	        lookRune;
    public AbstractInteractive.InteractionPadInfo            padInfos;
    /// <summary>
    /// Whether the pad has toggled the tooltip open. This is separate from the wrapped rune's
    /// activation, and Init, Resume and a selecting TryEnterUI reset it.
    /// </summary>
    private bool                isActivate;

    public void Init()
    {
        this.isActivate = false;
        this.lookRune.Init();
    }

    public void Resume()
    {
        // Closes any toggled tooltip state and switches on the wrapped rune's colliders, whether
        // or not an interaction is running.
        this.isActivate = false;
        this.lookRune.Resume();
        this.lookRune.Activate(true);
    }

    public bool AutoExit(bool forceExit)
	{
		return this.lookRune.AutoExit(forceExit);
	}

	public InteractiveCursorType GetCursorType()
	{
        return InteractiveCursorType.LOOK;
	}

	public int GetInstanceId()
	{
		return this.lookRune.GetInstanceId();
	}

	public LookInteractive GetLookInteractive()
	{
        return null;
    }

    public Vector3 GetPosition()
	{
        return this.lookRune.GetPosition();
	}

	public int[] GetRunes()
	{
		return this.lookRune.GetRunes();
	}

	public string GetTranslation(I18nType type)
	{
		return this.lookRune.GetTranslation(type);
	}

    public LanguageData GetLanguage()
    {
        return this.lookRune.GetLanguage();
    }

    public LanguageType GetLanguageType()
    {
        return this.lookRune.GetLanguageType();
    }

    public void OnEnter()
	{
        // Entry does nothing until a click has toggled the rune on.
        if (this.isActivate == true)
            this.lookRune.OnEnter();
	}

	public void CheckClick()
	{
        InputsController inputsController = GameController.GetInstance().GetInputsController();

        // A game click toggles the tooltip, while escape only closes it. Each branch plays the
        // matching hover sound.
        if (inputsController.OnGameClic() == true)
        {
            if (this.isActivate == true)
            {
                this.isActivate = false;
                this.AutoExit(true);
                GameController.GetInstance().PlayGlobalSound("Play_world_hover", true);
            }
            else
            {
                this.isActivate = true;
                this.OnEnter();
                GameController.GetInstance().PlayGlobalSound("Play_world_rune_hover", true);
            }
        }   
        else if ( inputsController.IsShortcutEscape() == true && this.isActivate == true)
        {
            this.isActivate = false;
            this.AutoExit(true);
            GameController.GetInstance().PlayGlobalSound("Play_world_hover", true);
        }
    }

    public bool IsDisplayed()
	{
		GameController gameController = GameController.GetInstance();
		UIController uiController = gameController.GetUIController();

		return gameController.GetJournal().IsClosed() == true && gameController.GetUIController().cutoffUI.IsOnTransition() == false && uiController.mainMenu.IsOpen() == false;
	}

    public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
    {
        this.lookRune.DrawOnFX(commandBuffer, isBloom);
    }

    public bool ForceCusorOn()
    {
        return this.lookRune.ForceCusorOn();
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
        return this.padInfos.GetCursorWorldPosition(this.lookRune.transform);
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
        return this.lookRune.CanBeUsedByPlayer();
    }

    public bool IsActivate()
    {
        return this.lookRune.IsActivate();
    }

    public Transform GetLookTransform()
    {
        return this.lookRune.transform;
    }

    public OverableUI TryEnterUI(bool onSelect)
    {
        // Selecting resets the toggle, so OnEnter does nothing until the next click.
        if (onSelect == true)
            this.isActivate = false;
        this.OnEnter();
        return this;
    }

    public PNJ GetFollowable()
    {
        return null;
    }

    public void OnOver()
    {
        GameController.GetInstance().PlayGlobalSound("Play_world_hover", true);
    }

    public float GetInteractionOffset(Vector3 playerPosition, Vector3 playerDirection, out int priority, bool isPrevious, bool onCover)
    {
        // Without pad info the pad cannot reach the rune, which gives the same result as LookRune.
        if ( this.padInfos == null)
        {
            priority = int.MaxValue;
            return -1.0f;
        }

        Transform position;
        if (this.padInfos.cursorRoot == null)
            position = this.lookRune.transform;
        else
            position = this.padInfos.cursorRoot;

        return this.padInfos.GetInteractionOffset(playerPosition, playerDirection, out priority, isPrevious, onCover, false, position, position.position);
    }

    public bool IsNear(Vector3 playerPosition, Vector3 playerDirection)
    {
        if (this.padInfos == null)
            return false;

        Transform position;
        if (this.padInfos.cursorRoot == null)
            position = this.lookRune.transform;
        else
            position = this.padInfos.cursorRoot;
        int priority;

        // Runs the same pad test with true in the sixth position and no previous or cover flags. A
        // non-negative result means near.
        return this.padInfos.GetInteractionOffset(playerPosition, playerDirection, out priority, false, false, true, position, position.position) >= 0.0f;
    }

    public bool DisplayCursor()
    {
        // The cursor is hidden while the tooltip is toggled open.
        return !this.isActivate;
    }

    public bool TryOpenJournal()
    {
        GameController gameController = GameController.GetInstance();

        gameController.PlayGlobalSound("Play_journal_open", false);
        // The runes are recorded before the journal opens, and no LookInteractive is consulted.
        gameController.GetLanguageController().GetLanguageData(this.lookRune.inscription.inscription.language).AddRunes(this.lookRune.inscription.inscription);
        gameController.GetJournal().OpenJournal(new SpeechLine[] { this.lookRune.inscription.inscription }, 0, 0, null, true, null, JournalPnjRappelType.PNJ);
        gameController.GetUIController().toolTipUI.ExitRune(this);

        return true;
    }

    public ItemReceiver GetItemReceiver()
    {
        return null;
    }

    public bool InRadar()
    {
        return this.lookRune.InRadar();
    }

    public SpeechLine GetSpeechLine()
    {
        return this.lookRune.inscription.inscription;
    }

    public bool SkipSeenTest()
    {
        return false;
    }


    public bool IsRadarNew()
    {
        return this.lookRune.IsRadarNew();
    }
}
