/*
 * Runs the button of the Flappi minigame. While the pointer is over the button and the click is
 * held, it moves the button to its pressed pose, reports the click to the puzzle and makes the
 * bird go up. When the click is released, the button returns to its rest pose. The bird is set up,
 * reset and ticked only through Init, Resume and Loop here, so the puzzle drives the bird through
 * this button. While hovered, the button is added to the bloom mask, and DrawOnFX then outlines
 * its mesh.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class FlappiButtonPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh
{
	public FlappiBirdPuzzle bird;
	public MeshRenderer outlineMesh;
	public Vector3 pressedLocalPosition;

	private Vector3 initialLocalPosition;
	private bool pressed;

	public void Init(AbstractPuzzle newPuzzle)
	{
		InitPuzzleElement(newPuzzle);
		// The rest pose is captured before any press so that Resume, release and AutoExit can put
		// the button back.
		initialLocalPosition = transform.localPosition;
		bird.Init(newPuzzle);
		InitSound();
		pressed = false;
	}

	public void Resume()
	{
		transform.localPosition = initialLocalPosition;
		bird.Resume();
		pressed = false;
	}

	public void Loop()
	{
		bird.Loop();
	}

	public override void OnEnter()
	{
		if (IsDisplayed())
		{
			InputsController inputsController = GameController.GetInstance().GetInputsController();

			inputsController.EnterUI(this);
			PostEffectMaskRenderer.AddBloom(this);
			if (inputsController.IsOnClic())
			{
				puzzle.ClicOnElement(puzzleElementId);
				transform.localPosition = pressedLocalPosition;
				// Up runs on every OnEnter call while the click is held, but the pressed flag
				// limits the press sound to once per hold.
				bird.Up();
				if (!pressed)
				{
					PlaySound(0);
					pressed = true;
				}
			}
			else
			{
				// Releasing the click resets pressed, so the next hold plays the sound again.
				transform.localPosition = initialLocalPosition;
				pressed = false;
			}
		}
	}

	public override bool AutoExit(bool forceExit)
    {
		GameController.GetInstance().GetInputsController().ExitUI(this);
		PostEffectMaskRenderer.RemoveBloom(this);
		transform.localPosition = initialLocalPosition;
		return true;
	}

	//=================================================================================
	public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
	{
		GameController instance = GameController.GetInstance();

		if (instance.IsInGame())
		{
			commandBuffer.DrawRenderer(outlineMesh, instance.GetUIController().outlineBloomMat);
		}
	}

	public override InteractiveCursorType GetCursorType()
	{
		return InteractiveCursorType.BUTTON;
	}

	public override void CheckClick()
	{
	}

	public override bool TryOpenJournal()
	{
		return false;
	}

	public override bool IsDisplayed()
	{
		// Before Init assigns a puzzle, the button counts as hidden, which also blocks
		// CanBeUsedByPlayer.
		if (puzzle == null)
			return false;
		return puzzle.ElementIsDisplayed(puzzleElementId);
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
}
