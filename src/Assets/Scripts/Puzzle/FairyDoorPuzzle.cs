/*
 * A door puzzle driven by a single item slot. The slot accepts the alloy item and calls
 * ClicOnElement, which solves the puzzle (state 1) only when goodAlliageFlag reads 1. On leaving
 * the zoom, the character plays a success or failure action toward the door. Then slot.Resume
 * hides the slot's mesh again unless the puzzle is solved, which empties the slot after a wrong
 * try. IsEnd follows the slot, so the puzzle reports an end as soon as the slot holds an item.
 */
using UnityEngine;

public class FairyDoorPuzzle : AbstractPuzzle 
{
	public FairyDoorSlotPuzzle		slot;
	public Operated 				doorAnimator;
	public ExternalState			goodAlliageFlag;

	public override void			Init(AbstractInteractive result)
	{
		SetState(0);
		slot.Init(this);
		InitSound();
		Resume();
	}

	public override void			Resume()
	{
		slot.Resume();
	}

	public override void			StartInteraction(HumanoidMove humanoid)
	{
		slot.Resume();
	}

	protected override void			ResumePuzzleElementRunes()
	{
	}

	public override void			StopInteraction(HumanoidMove humanoid)
	{
	}
	
	public override void			LoopInteraction(HumanoidMove humanoid)
	{
	}
	
	public override void			PhysicLoop()
	{
	}

	public override bool			OnAction()
	{
		return (false);
	}

	public override void			OnZoomCut(HumanoidMove humanoid)
	{
	}

	public override void			OnUnZoomCut(HumanoidMove humanoid)
	{
		if (slot.GetState() == 1)
		{
			// The failure reaction plays only while the puzzle is at state 0; any nonzero flag
			// takes the success branch.
			if (goodAlliageFlag.GetState() == 0)
			{
				if (GetState() == 0)
				{
					doorAnimator.SetTrigger("Error");
					humanoid.LookAt(doorAnimator.transform.position);
					humanoid.StartAction(HumanoidActionType.FAIRY_DOOR_KO, null, true);
				}
			}
			else
			{
				humanoid.LookAt(doorAnimator.transform.position);
				humanoid.StartAction(HumanoidActionType.FAIRY_DOOR_OK, null, true);
			}
		}
		// This must run after the reactions above read the slot state, because it resets that
		// state from the puzzle state.
		slot.Resume();
	}

	public override void			OnUnZoomEnd(HumanoidMove humanoid)
	{
	}

	public override bool			IsEnd()
	{
		return (slot.GetState() == 1);
	}

	public override void			ClicOnElement(int elementId)
	{
		if (slot.GetState() == 1 && GetState() == 0)
		{
			if (goodAlliageFlag.GetState() == 1)
			{
				SetState(1);
			}
			PlaySound(0);
		}
	}

	public override void			ForceElementState(int elementId, int newState)
	{
		// Ignores both arguments and replays placing the inventory's alloy item, so the slot's
		// display and ownership checks still apply.
		slot.OnItem(GameController.GetInstance().GetUIController().inventoryUI.GetItem(ItemType.ALLIAGE));
	}

	public override bool				ElementIsDisplayed(int elementId)
	{
		return (true);
	}

	public override AbstractPadInteractiveBrowser	GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
	{
		if (!GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom())
		{
			return (null);
		}
		if (previousBrowser != null)
		{
			if (previousBrowser.GetBrowserId().Equals(GetInstanceID().ToString()))
			{
				return (previousBrowser);
			}
		}
		return (new ZoomInteractiveBrowser(slot, new AbstractPadInteractive[][]{new AbstractPadInteractive[]{slot} }, GetInstanceID()));
	}

	public override int				GetNbState()
	{
		return (2);
	}

	public override AbstractPadInteractive[]	GetRadarInteractives()
	{
		return (ZoomInteractiveBrowser.GetDefaultRadarInteractives(new AbstractPadInteractive[]{slot}));
	}

	protected override AbstractRuneTip[]		GetRuneTips()
	{
		return (new AbstractRuneTip[0]);
	}

	public override AbstractPadUI				GetUIBrowser()
	{
		return (null);
	}
}
