/*
 * Drag valve that mirrors its snap position onto fluidSwitch. Snap 1 turns the switch on, and a
 * release or snap 0 turns it off. Each change force-exits the drag and marks the valve busy for
 * two Loop calls. Without a mouse, hovering shows the on or off rune tooltip, and TryOpenJournal
 * opens that rune. FoundryPuzzle ticks Loop and reads OnAction, and the pump counts strokes only
 * while the switch is on.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class FoundryValvePuzzle : AbstractRotateElementPuzzle, AbstractPostEffectMaskMesh
{
	public MeshRenderer rollMesh;
	public InvisibleSwitch fluidSwitch;
	public LookRune onRune;
	public LookRune offRune;

	/// <summary>
	/// The up vector at Init is the zero reference for GetCurrentRotation.
	/// </summary>
	private Vector3 initialUp;
	private int frameAction;
	private LookRune currentRune;

	public void Init(AbstractPuzzle newPuzzle)
	{
		InitDragElement(newPuzzle);
		initialUp = transform.up;
	}

	public void Resume()
	{
		// Snapping to the switch's state makes the valve's pose agree with the fluid switch after
		// a reset.
		ForceTarget(fluidSwitch.GetState());
		frameAction = 0;
		if (currentRune != null)
		{
			GameController.GetInstance().GetUIController().toolTipUI.ExitRune(currentRune);
			currentRune = null;
		}
	}

	public void Loop()
	{
		InputsController inputsController = GameController.GetInstance().GetInputsController();

		// frameAction set to 2 keeps OnAction true until two more Loop calls have decremented it
		// to 0.
		if (frameAction > 0)
		{
			frameAction--;
		}
		if (snapedPosition == 1)
		{
			if (fluidSwitch.GetState() == 0)
			{
				fluidSwitch.ForceState(1, false);
				frameAction = 2;
				inputsController.ForceExitDrag();
			}
		}
		else
		if (!inputsController.IsDragging() || snapedPosition == 0)
		{
			if (fluidSwitch.GetState() == 1)
			{
				fluidSwitch.ForceState(0, false);
				frameAction = 2;
				inputsController.ForceExitDrag();
			}
		}
	}

	//=================================================================================
	public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
	{
		GameController instance = GameController.GetInstance();

		if (instance.IsInGame())
		{
			if (IsActiveRune())
			{
				// Only submesh 1 of the roll mesh is outlined.
				commandBuffer.DrawRenderer(rollMesh, instance.GetUIController().outlineBloomMat, 1);
				if (currentRune != null)
				{
					currentRune.DrawOnFX(commandBuffer, isBloom);
				}
			}
		}
	}

	protected override bool IsActiveRune()
	{
		return !puzzle.OnAction();
	}

	public override void OnEnter()
	{
		if (IsActiveRune())
		{
			GameController instance = GameController.GetInstance();

			// Mouse users get no rune tooltip, and any shown tooltip is cleared.
			if (instance.GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE)
			{
				if (currentRune != null)
				{
					instance.GetUIController().toolTipUI.ExitRune(currentRune);
					currentRune = null;
				}
			}
			else
			if (snapedPosition == 0)
			{
				instance.GetUIController().toolTipUI.EnterRune(offRune);
				currentRune = offRune;
			}
			else
			if (snapedPosition == 1)
			{
				instance.GetUIController().toolTipUI.EnterRune(onRune);
				currentRune = onRune;
			}
			else
			if (currentRune != null)
			{
				instance.GetUIController().toolTipUI.ExitRune(currentRune);
				currentRune = null;
			}

			instance.GetInputsController().EnterUI(this);
			PostEffectMaskRenderer.AddBloom(this);
		}
	}

	public override bool AutoExit(bool forceExit)
	{
		GameController instance = GameController.GetInstance();

		if (currentRune != null)
		{
			instance.GetUIController().toolTipUI.ExitRune(currentRune);
			currentRune = null;
		}
		instance.GetInputsController().ExitUI(this);
		PostEffectMaskRenderer.RemoveBloom(this);
		return true;
	}

	public override InteractiveCursorType GetCursorType()
	{
		return InteractiveCursorType.DRAG;
	}

	public override bool IsDisplayed()
	{
		GameController instance = GameController.GetInstance();

		return instance.GetJournal().IsClosed() && !instance.GetInputsController().IsDragging() && !puzzle.IsOnAction();
	}

	public override void CheckClick()
	{
		InputsController inputsController = GameController.GetInstance().GetInputsController();

		if (!IsDisplayed())
		{
			return;
		}

		if (inputsController.OnStartDrag())
		{
			inputsController.EnterDragUI(this);
		}
	}

	public bool OnlyOneFrame()
	{
		return false;
	}


	//================================================
	public override void RotateElement(float angle)
	{
		transform.localEulerAngles = new Vector3(0, 0, -angle);
	}

	public bool IsKeyRune()
	{
		return false;
	}

	public override ItemReceiver GetItemReceiver()
	{
		return null;
	}

	public override bool CanBeUsedByPlayer()
	{
		return IsActiveRune() && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom();
	}

	public override bool DisplayCursor()
	{
		return false;
	}

	public override Vector3 GetCursorWorldPosition()
	{
		return transform.position;
	}

	public override bool TryOpenJournal()
	{
		// Without a current rune, as with a mouse or between snaps, the journal isn't opened.
		if (currentRune == null)
			return false;

		GameController instance = GameController.GetInstance();
		instance.PlayGlobalSound("Play_journal_open");
		puzzle.OpenJournal(currentRune);
		// The tooltip is closed, but currentRune stays set until AutoExit or the next OnEnter.
		instance.GetUIController().toolTipUI.ExitRune(currentRune);

		return true;
	}

	public override float GetCurrentRotation()
	{
		// The angle is negated to match RotateElement, which applies -angle around local z.
		return -(Vector3.SignedAngle(initialUp, transform.up, transform.forward) + rotationOffset);
	}

	public bool OnAction()
	{
		return frameAction > 0 || fluidSwitch.IsOnAction();
	}
}
