/*
 * An item slot for the door puzzle. With a mouse, clicking it opens the inventory with this slot
 * as the receiver. OnItem accepts only an owned alloy item, and only while the puzzle is at state
 * 0, the cursor is on and the close zoom is open. The slot stores whether it is filled in
 * overMesh.enabled; GetState reads that flag and Resume rewrites it from the owning puzzle's
 * state. A successful drop flips alliageFlag between 0 and 1, refreshes the inventory and notifies
 * the puzzle with element 0.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class FairyDoorSlotPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh, ItemReceiver
{
	public MeshRenderer		overMesh;
	public InvisibleSwitch	alliageFlag;

	public void				Init(AbstractPuzzle newPuzzle)
	{
		InitPuzzleElement(newPuzzle);	
	}

	/// <summary>
	/// The slot stays filled only when the puzzle is solved; after an unsolved try this clears it
	/// again.
	/// </summary>
	public void				Resume()
	{
		if (puzzle.GetState() == 0)
		{
			overMesh.enabled = false;
		}
		else
		{
			overMesh.enabled = true;
		}
	}

	public override void		OnEnter()
	{
		if (IsDisplayed())
		{
			GameController.GetInstance().GetInputsController().EnterUI(this);
			PostEffectMaskRenderer.AddBloom(this);
		}
	}

	public override bool		AutoExit(bool forceExit)
	{
		GameController.GetInstance().GetInputsController().ExitUI(this);
		return (true);
	}

	public void					DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
	{
		GameController			ctrl = GameController.GetInstance();

		// The outline is drawn only under mouse control, matching CheckClick, which also opens the
		// inventory only for the mouse.
		if (ctrl.IsInGame() && ctrl.GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE)
		{
			commandBuffer.DrawRenderer(overMesh, ctrl.GetUIController().outlineBloomMat, 0);
		}
	}

	public override InteractiveCursorType		GetCursorType()
	{
		return (InteractiveCursorType.ITEM);
	}

	public override void		CheckClick()
	{
		if (IsDisplayed() && GameController.GetInstance().GetInputsController().OnGameClic())
		{
			InputsController		inputs = GameController.GetInstance().GetInputsController();

			if (inputs.GetControllerType() == InputsController.ControllerType.MOUSE)
			{
				inputs.TryOpenInventory(this);
			}
		}
	}

	public override bool		IsDisplayed()
	{
		GameController			ctrl = GameController.GetInstance();

		return (puzzle.GetState() == 0 && !ctrl.GetInputsController().IsCursorOff() && ctrl.GetUIController().closeZoomUI.IsOnZoom());
	}

	public bool					OnlyOneFrame()
	{
		return (true);
	}

	/// <summary>
	/// The state is derived from mesh visibility, so enabling or disabling overMesh anywhere
	/// changes the reported state.
	/// </summary>
	public override int			GetState()
	{
		if (!overMesh.enabled)
		{
			return (0);
		}
		return (1);
	}

	public override bool		IsOnAction()
	{
		return (false);
	}

	public override int			GetNbState()
	{
		return (2);
	}

	public void					OnItem(ItemDefinition item)
	{
		if (IsDisplayed())
		{
			if (item != null && item.IsOwned() && item.itemType == ItemType.ALLIAGE)
			{
				GameController			controller = GameController.GetInstance();
				overMesh.enabled = true;
				// Each accepted drop toggles the flag rather than setting it, so two drops leave
				// it where it started.
				if (alliageFlag.GetState() == 1)
				{
					alliageFlag.ForceState(0, false);
				}
				else
				{
					alliageFlag.ForceState(1, false);
				}
				controller.GetUIController().inventoryUI.RefreshItems(true, false, controller.GetPlaceController().GetCurrentPlace());
				// The puzzle is notified after the inventory refresh; element 0 is the only id
				// this slot sends.
				puzzle.ClicOnElement(0);
			}
			else
			{
				// A wrong or unowned item, or a null one, only plays the missing-object sound.
				GameController.GetInstance().PlayGlobalSound("Play_player_missingObject", false);
			}
		}
	}

	public bool					CanReceiveItem()
	{
		return (true);
	}

	public override bool		TryOpenJournal()
	{
		return (false);
	}

	protected override bool		IsActiveRune()
	{
		return (false);
	}

	public override ItemReceiver	GetItemReceiver()
	{
		if (IsDisplayed())
		{
			return (this);
		}
		return (null);
	}

	public override bool		CanBeUsedByPlayer()
	{
		return (IsDisplayed() && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom());
	}

	public override bool		DisplayCursor()
	{
		return (true);
	}

	public override Vector3	GetCursorWorldPosition()
	{
		return (transform.position);
	}

	public bool					PlayItemErrorSound()
	{
		return (true);
	}
}
