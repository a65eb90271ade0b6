/*
 * A puzzle with no logic of its own: each lifecycle and interaction hook does nothing, it never
 * reports an end or an action, and every element counts as displayed. Its only real work is
 * navigation. It builds the zoom browser and the radar list from the inspector-assigned
 * initialPadInteractive and padInteractives, and it hands back the inherited runes as rune tips.
 */
using UnityEngine;

public class EmptyPuzzle : AbstractPuzzle 
{
	public MonoBehaviour				initialPadInteractive;
	public AbstractPadInteractiveBrowser.PadInteractiveBrowserLine[]	padInteractives;

	public override void				Init(AbstractInteractive result)
	{
	}

	public override void				Resume()
	{
	}

	public override void				StartInteraction(HumanoidMove humanoid)
	{
	}

	protected override void				ResumePuzzleElementRunes()
	{
	}

	public override void				StopInteraction(HumanoidMove humanoid)
	{
	}

	public override void				LoopInteraction(HumanoidMove humanoid)
	{
	}
	
	public override void				PhysicLoop()
	{
	}

	public override bool				OnAction()
	{
		return (false);
	}

	public override void				OnZoomCut(HumanoidMove humanoid)
	{
	}

	public override void				OnUnZoomCut(HumanoidMove humanoid)
	{
	}

	public override void				OnUnZoomEnd(HumanoidMove humanoid)
	{
	}

	public override bool				IsEnd()
	{
		return (false);
	}

	public override void				ClicOnElement(int elementId)
	{
	}

	public override void				ForceElementState(int elementId, int newState)
	{
	}

	public override bool				ElementIsDisplayed(int elementId)
	{
		return (true);
	}

	public override AbstractPadInteractiveBrowser	GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
	{
		// Reuses the previous browser when its id equals this instance's id as a string, so
		// navigation state survives refreshes. There is no zoom check here, so a browser is
		// returned even outside the close zoom.
		if (previousBrowser != null)
		{
			if (previousBrowser.GetBrowserId().Equals(GetInstanceID().ToString()))
			{
				return (previousBrowser);
			}
		}
		return (new ZoomInteractiveBrowser(initialPadInteractive, padInteractives, GetInstanceID()));
	}

	public override int				GetNbState()
	{
		return (2);
	}

	public override AbstractPadInteractive[]	GetRadarInteractives()
	{
		return (ZoomInteractiveBrowser.GetDefaultRadarInteractives(padInteractives));
	}

	protected override AbstractRuneTip[]		GetRuneTips()
	{
		return (runes);
	}

	public override AbstractPadUI				GetUIBrowser()
	{
		return (null);
	}
}
