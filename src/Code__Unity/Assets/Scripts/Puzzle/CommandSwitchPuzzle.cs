/*
 * A drag lever for the control panel. RotateElement sets its angle about local X, and
 * GetCurrentRotation reads the angle back against the forward direction captured at Init, so Init
 * must run before any rotation is read. While the owning puzzle's OnAction is true, the lever
 * neither highlights nor enters the UI. Dragging starts only when the journal is closed, no drag
 * is running and the puzzle's IsOnAction is false.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class CommandSwitchPuzzle : AbstractRotateElementPuzzle, AbstractPostEffectMaskMesh
{
	public MeshRenderer								rollMesh;
	private Vector3									initialForward;

	public void										Init(AbstractPuzzle newPuzzle)
	{
		InitDragElement(newPuzzle);
		// Captured in world space after InitDragElement; this direction is the reference for the
		// zero angle.
		initialForward = transform.forward;
	}

	public void										DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
	{
		GameController			controller = GameController.GetInstance();
		if (controller.IsInGame())
		{
			if (IsActiveRune())
			{
				// Submesh 1 of the roll mesh gets the outline, where the dial uses submesh 0.
				commandBuffer.DrawRenderer(rollMesh, controller.GetUIController().outlineBloomMat, 1);
			}
		}
	}

	protected override bool							IsActiveRune()
	{
		return (!puzzle.OnAction());
	}

	public override void							OnEnter()
	{
		if (IsActiveRune())
		{
			GameController.GetInstance().GetInputsController().EnterUI(this);
			PostEffectMaskRenderer.AddBloom(this);
		}

	}

	public override bool							AutoExit(bool forceExit)
	{
		GameController.GetInstance().GetInputsController().ExitUI(this);
		PostEffectMaskRenderer.RemoveBloom(this);
		return (true);
	}

	public override InteractiveCursorType			GetCursorType()
	{
		return (InteractiveCursorType.DRAG);
	}

	public override bool						IsDisplayed()
	{
		GameController			ctrl = GameController.GetInstance();
		return (ctrl.GetJournal().IsClosed() && !ctrl.GetInputsController().IsDragging() && !puzzle.IsOnAction());
	}

	public override void						CheckClick()
	{
		InputsController		inputs = GameController.GetInstance().GetInputsController();
		if (IsDisplayed() && inputs.OnStartDrag())
		{
			inputs.EnterDragUI(this);
		}
	}

	public bool									OnlyOneFrame()
	{
		return (false);
	}

	public override void						RotateElement(float angle)
	{
		transform.localEulerAngles = new Vector3(angle, 0.0f, 0.0f);
	}

	public bool									IsKeyRune()
	{
		return (false);
	}

	public override ItemReceiver				GetItemReceiver()
	{
		return (null);
	}

	public override bool						CanBeUsedByPlayer()
	{
		return (IsActiveRune() && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom());
	}

	public override bool						DisplayCursor()
	{
		return (false);
	}

	public override Vector3						GetCursorWorldPosition()
	{
		return (transform.position);
	}

	public override bool						TryOpenJournal()
	{
		return (false);
	}

	public override float						GetCurrentRotation()
	{
		// Returns the signed angle about the lever's own right axis, in -180..180, shifted by the
		// inherited rotationOffset. For example, a 30 degree tilt gives plus or minus 30,
		// depending on direction, plus rotationOffset.
		return (Vector3.SignedAngle(initialForward, transform.forward, transform.right) + rotationOffset);
	}
}
