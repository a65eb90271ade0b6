/*
 * Launch button of the foundry. While hovered and displayed, it registers with the input UI and
 * bloom mask, and a held click sinks its over mesh, which AutoExit raises again. CheckClick plays
 * the click sound on a game click and reports BUTTON to the puzzle on a UI click. FoundryPuzzle
 * decides whether the launch succeeds or shows the error.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class FoundryButtonPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh
{
	public MeshRenderer overMesh;

	public void Init(AbstractPuzzle newPuzzle)
	{
		InitPuzzleElement(newPuzzle);
		InitSound();
	}

	public override void OnEnter()
	{
		if (IsDisplayed())
		{
			InputsController inputsController = GameController.GetInstance().GetInputsController();

			inputsController.EnterUI(this);
			PostEffectMaskRenderer.AddBloom(this);
			if (inputsController.IsOnClic())
				overMesh.transform.localPosition = new Vector3(-0.25f, 0.84f, 0.85f);
		}
	}

	public override bool AutoExit(bool forceExit)
	{
		GameController.GetInstance().GetInputsController().ExitUI(this);
		PostEffectMaskRenderer.RemoveBloom(this);
		// Leaving the button always restores the rest pose, even if the click is still held.
		overMesh.transform.localPosition = new Vector3(-0.25f, 0.84f, 0.9f);
		return true;
	}

	//=================================================================================
	public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
	{
		GameController instance = GameController.GetInstance();
		UIController uIController = instance.GetUIController();

		if (instance.IsInGame())
		{
			commandBuffer.DrawRenderer(overMesh, uIController.outlineBloomMat);
		}
	}

	public override InteractiveCursorType GetCursorType()
	{
		return InteractiveCursorType.BUTTON;
	}

	public override void CheckClick()
	{
		if (!IsDisplayed())
		{
			return;
		}

		InputsController inputsController = GameController.GetInstance().GetInputsController();

		// The sound and the puzzle notice are tested separately, so one call may do both, either
		// one, or neither.
		if (inputsController.OnGameClic())
		{
			PlaySound(0);
		}

		if (inputsController.OnUiClic())
		{
			puzzle.ClicOnElement((int)FoundryPuzzleElements.BUTTON);
		}
	}

	public override bool TryOpenJournal()
	{
		return false;
	}

	public override bool IsDisplayed()
	{
		// Both the puzzle's busy state and an open journal hide the button, which also blocks
		// OnEnter and CanBeUsedByPlayer.
		return !puzzle.IsOnAction() && GameController.GetInstance().GetJournal().IsClosed();
	}

	public bool OnlyOneFrame()
	{
		return false;
	}

	//=================================================================================
	public override int GetState()
	{
		return 0;
	}

	public override bool IsOnAction()
	{
		return false;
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
		return transform.position;
	}

	public void ForceState(int state)
	{
	}

	public bool IsKeyRune()
	{
		return false;
	}
}
