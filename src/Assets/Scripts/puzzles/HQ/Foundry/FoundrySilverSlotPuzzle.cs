/*
 * Item slot of the foundry, open only below state 2 while zoomed, not busy and with the cursor on.
 * With a mouse, a game click opens the inventory aimed at this slot. OnItem turns an owned
 * COUVERTS into a MAIN click, and any other owned item into the missing-object sound and a -1
 * error. Resume, called by FoundryPuzzle after state changes, lights the lamp only at state 2.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class FoundrySilverSlotPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh, ItemReceiver
{
	public MeshRenderer overMesh;
	public Transform combineCursor;
	public GameObject ampouleOn;
	public GameObject ampouleOff;

	//=================================================================================
	public void Init(AbstractPuzzle newPuzzle)
	{
		InitPuzzleElement(newPuzzle);
	}

	public void Resume()
	{
		// The lamp is on only at state exactly 2, so the launch (state 3) switches it back off.
		bool isReady = puzzle.GetState() == 2;
		ampouleOn.SetActive(isReady);
		ampouleOff.SetActive(!isReady);
	}

	//=================================================================================
	public override void OnEnter()
	{
		if (IsDisplayed())
		{
			GameController.GetInstance().GetInputsController().EnterUI(this);
			PostEffectMaskRenderer.AddBloom(this);
		}
	}

	public override bool AutoExit(bool forceExit)
	{
		GameController.GetInstance().GetInputsController().ExitUI(this);
		return true;
	}

	//=================================================================================
	public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
	{
		GameController instance = GameController.GetInstance();

		// The outline is drawn only for mouse users.
		if (instance.IsInGame() && instance.GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE)
		{
			commandBuffer.DrawRenderer(overMesh, instance.GetUIController().outlineBloomMat);
		}
	}

	public override InteractiveCursorType GetCursorType()
	{
		return InteractiveCursorType.ITEM;
	}

	public override void CheckClick()
	{
		if (!IsDisplayed())
		{
			return;
		}
		if (GameController.GetInstance().GetInputsController().OnGameClic())
		{
			InputsController inputsController = GameController.GetInstance().GetInputsController();

			// Only the mouse opens the inventory from a click here.
			if (inputsController.GetControllerType() == InputsController.ControllerType.MOUSE)
			{
				inputsController.TryOpenInventory(this);
			}
		}
	}

	public override bool IsDisplayed()
	{
		GameController instance = GameController.GetInstance();
		// The state < 2 test closes the slot once the silver has been accepted.
		return !puzzle.OnAction() && puzzle.GetState() < 2 && !instance.GetInputsController().IsCursorOff() && instance.GetUIController().closeZoomUI.IsOnZoom();
	}

	public bool OnlyOneFrame()
	{
		return true;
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

	public void OnItem(ItemDefinition item)
	{
		// Null items, unowned items, and items arriving while the slot is hidden are ignored
		// without any sound.
		if (IsDisplayed() && item != null && item.IsOwned())
		{
			if (item.itemType == ItemType.COUVERTS)
			{
				PlaySound(0);
				puzzle.ClicOnElement((int)FoundryPuzzleElements.MAIN);
			}
			else
			{
				GameController.GetInstance().PlayGlobalSound("Play_player_missingObject");
				puzzle.ClicOnElement(-1);
			}
		}
	}

	public bool CanReceiveItem()
	{
		return true;
	}

	public override bool TryOpenJournal()
	{
		return false;
	}

	protected override bool IsActiveRune()
	{
		return false;
	}

	public override ItemReceiver GetItemReceiver()
	{
		// The slot accepts items only while it is displayed.
		return IsDisplayed() ? this : null;
	}

	public override bool CanBeUsedByPlayer()
	{
		return IsDisplayed() && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom();
	}

	public override bool DisplayCursor()
	{
		return true;
	}

	public override Vector3 GetCursorWorldPosition()
	{
		return combineCursor.position;
	}

	public bool PlayItemErrorSound()
	{
		return true;
	}
}
