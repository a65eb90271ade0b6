/*
 * A clickable keypad button that passes its element id to its owning puzzle. It also serves as a
 * rune tooltip source, exposing the inscription's runes, translation and language. Init must run
 * first: it links the button to the puzzle and caches a world anchor that GetPosition later
 * projects to screen space for the tooltip. While it is hovered and displayed, it registers with
 * the tooltip, input and bloom systems, and AutoExit undoes those registrations. Its behaviour
 * depends on the owning puzzle's state: at 0, clicks send the id and the outline is drawn; above
 * 0, clicks only open the journal.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class DigicodeButtonPuzzle : AbstractPuzzleElement, AbstractRuneTip, AbstractPostEffectMaskMesh
{
	public Inscription			inscription;
	public Vector3				bulleOffset;
	public MeshRenderer			runeMesh;
	public MeshRenderer			overMesh;
	private Vector3 			anchor;

	public void					Init(AbstractPuzzle newPuzzle)
	{
		InitPuzzleElement(newPuzzle);
		InitSound();

		// The anchor is computed only here, so moving the button after Init leaves the tooltip at
		// the old place.
		anchor = LookRune.ComputeAnchor(transform, bulleOffset);
	}

	public Vector3				GetPosition()
	{
		// The anchor is projected through the current camera on each call, so the tooltip follows
		// camera moves even though the anchor is fixed.
		return (GameController.GetInstance().GetCameraController().GetCamera().WorldToScreenPoint(anchor));
	}

	public int[]				GetRunes()
	{
		return (inscription.inscription.runes);
	}

	public string				GetTranslation(I18nType type)
	{
		return (inscription.inscription.i18n.GetTranslation(type));
	}

	public LanguageData			GetLanguage()
	{
		return (GameController.GetInstance().GetLanguageController().GetLanguageData(inscription.inscription.language));
	}

	public LanguageType			GetLanguageType()
	{
		return (inscription.inscription.language);
	}

	public override void		OnEnter()
	{
		if (IsDisplayed())
		{
			GameController		controller = GameController.GetInstance();
			InputsController		inputs = controller.GetInputsController();
			controller.GetUIController().toolTipUI.EnterRune(this);
			inputs.EnterUI(this);
			PostEffectMaskRenderer.AddBloom(this);
			// Gives a pressed look only while the puzzle is still at state 0 and the inputs
			// controller reports a click: the over mesh sinks 0.015 units along local z, and
			// AutoExit puts it back at zero.
			if (puzzle.GetState() == 0 && inputs.IsOnClic())
			{
				overMesh.transform.localPosition = new Vector3(0.0f, 0.0f, -0.015f);
			}
		}
	}

	public override bool		AutoExit(bool forceExit)
	{
		GameController		ctrl = GameController.GetInstance();

		ctrl.GetUIController().toolTipUI.ExitRune(this);
		ctrl.GetInputsController().ExitUI(this);
		PostEffectMaskRenderer.RemoveBloom(this);
		overMesh.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		return (true);
	}

	public void					DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
	{
		GameController			controller = GameController.GetInstance();
		UIController			uiController = controller.GetUIController();

		if (controller.IsInGame())
		{
			// The outline over mesh is drawn only while the puzzle is at state 0; the rune mesh
			// keeps its bloom in both states.
			if (puzzle.GetState() == 0)
			{
				commandBuffer.DrawRenderer(overMesh, uiController.outlineBloomMat, 0);
			}
			commandBuffer.DrawRenderer(runeMesh, uiController.runeBloomMat, 0);
		}
	}

	public override InteractiveCursorType		GetCursorType()
	{
		return (InteractiveCursorType.BUTTON);
	}

	public override void		CheckClick()
	{
		if (IsDisplayed() && GameController.GetInstance().GetInputsController().OnUiClic())
		{
			// Once the puzzle state is above 0, clicks no longer send the id; only the
			// open-journal click does anything, and it also closes the tooltip and leaves the UI
			// focus.
			if (puzzle.GetState() > 0)
			{
				GameController			controller = GameController.GetInstance();
				InputsController		inputs = controller.GetInputsController();

				if (inputs.OnOpenJournalClic())
				{
					puzzle.OpenJournal(this);
					controller.GetUIController().toolTipUI.ExitRune(this);
					inputs.ExitUI(this);
				}
			}
			else
			{
				// The owning puzzle decides what this id means; the click sound plays whatever the
				// outcome.
				puzzle.ClicOnElement(puzzleElementId);
				PlaySound(0);
			}
		}
	}

	public override bool		TryOpenJournal()
	{
		GameController			ctrl = GameController.GetInstance();
	
		ctrl.PlayGlobalSound("Play_journal_open", false);
		puzzle.OpenJournal(this);
		ctrl.GetUIController().toolTipUI.ExitRune(this);
		return (true);
	}

	public override bool		IsDisplayed()
	{
		return (!puzzle.IsOnAction() && GameController.GetInstance().GetJournal().IsClosed());
	}

	public bool					OnlyOneFrame()
	{
		return (false);
	}

	/// <summary>
	/// The button has a single fixed state; any progress lives in the owning puzzle, and ForceState
	/// below does nothing.
	/// </summary>
	public override int			GetState()
	{
		return (0);
	}

	public override bool		IsOnAction()
	{
		return (false);
	}

	public override int			GetNbState()
	{
		return (1);
	}

	protected override bool		IsActiveRune()
	{
		return (false);
	}

	public override ItemReceiver	GetItemReceiver()
	{
		return (null);
	}

	public override bool		CanBeUsedByPlayer()
	{
		return (IsDisplayed());
	}

	public override bool		DisplayCursor()
	{
		return (false);
	}

	public override Vector3	GetCursorWorldPosition()
	{
		return (transform.position);
	}

	public void					ForceState(int state)
	{
	}

    public SpeechLine			GetSpeechLine()
    {
    	return (inscription.inscription);
    }

	public bool					IsKeyRune()
	{
		return (false);
	}
}
