/*
 * Rosette puzzle that is solved once every RosetteElementPuzzle piece reports state 1.
 * LoopInteraction polls the pieces, and the first time all of them are placed it sets state 1,
 * resets the pieces into their solved look and shows the runes. Zooming in makes the pieces
 * clickable only while the puzzle is unsolved, and zooming out locks them again. The onInteraction
 * flag limits per-piece physics and pad browsing to the zoomed view. Pad navigation moves over the
 * pieces while unsolved and over a 2×2 grid of four runes once solved.
 */
using UnityEngine;
using Rewired;

public class RosettePuzzle : AbstractPuzzle {

	public RosetteElementPuzzle[] elements;
	public LookRune[] rosetteRunes;

	private bool onInteraction;

	public override void Init (AbstractInteractive result) {
		
		SetState (0);

		foreach (var element in elements) {
			element.Init (this);
		}

		InitRunes ();

		onInteraction = false;

	}

	public override void Resume () {
		foreach (var element in elements) {
			element.Resume (false);
		}
		onInteraction = false;
	}

	public override void StartInteraction (HumanoidMove humanoid) {
		
	}

	protected override void ResumePuzzleElementRunes () {

	}

	public override void StopInteraction (HumanoidMove humanoid) {
		
	}

	public override void LoopInteraction (HumanoidMove humanoid) {
		if (GetState () == 0) {

			// A single piece still in state 0 is enough to keep the puzzle unsolved.
			bool isSolved = true;
			foreach (var element in elements) {
				if (element.GetState () == 0) {
					isSolved = false;
					break;
				}
			}

			if (isSolved) {
				
				SetState (1);

				foreach (var element in elements) {
					// Resume(false) on a solved puzzle hides each piece and leaves only its
					// horizontal mesh visible.
					element.Resume (false);
				}

				ResumeRunes ();
			
			}
		}
	}

	public override void PhysicLoop () {
		// Pieces run their drag physics only while zoomed in and unsolved.
		if (onInteraction && GetState () == 0) {
			foreach (var element in elements) {
				element.PhysicLoop ();
			}
		}
	}

	public override bool OnAction () {
		return false;
	}

	public override void OnZoomCut (HumanoidMove humanoid) {

		bool isSolved = GetState () != 0;
		foreach (var element in elements) {
			// Pieces are clickable only while the puzzle is still unsolved.
			element.Resume (!isSolved);
		}

		if (isSolved) {
			ResumeRunes ();
		} else {
			HideRunes ();
		}

		onInteraction = true;
	}

	public override void OnUnZoomCut (HumanoidMove humanoid) {
		foreach (var element in elements) {
			element.Resume (false);
		}
		onInteraction = false;
	}

	public override void OnUnZoomEnd (HumanoidMove humanoid) {
		
	}

	public override bool IsEnd () {
		return false;
	}

	public override void ClicOnElement (int elementId) {
		
	}

	/// <summary>
	/// Both arguments are ignored: any forced state solves the whole puzzle.
	/// </summary>
	public override void ForceElementState (int elementId, int newState) {

		SetState (1);

		foreach (var element in elements) {
			element.Resume (false);
		}

	}
		
	public override bool ElementIsDisplayed (int elementId) {
		return true;
	}

	public override AbstractPadInteractiveBrowser GetRefreshedBrowser (AbstractPadInteractiveBrowser previousBrowser) {
		
		// The browser id switches from the puzzle's own id to the first rune's id when the puzzle
		// is solved, which forces a new browser to be built after solving.
		int currentBrowserId = GetState () == 0 ? GetInstanceID () : rosetteRunes [0].GetInstanceID ();
		if (previousBrowser != null && previousBrowser.GetBrowserId().Equals(currentBrowserId.ToString())) {
			return previousBrowser;
		}

		if (!onInteraction) {
			return null;
		}

		if (GetState () == 0) {
			// Pad navigation starts from the piece at index 6, so at least seven pieces must be
			// assigned.
			RosetteElementPuzzle originElement = elements [6];
			AbstractPadInteractive[] allInteractives = elements;
			return new ZoomFreeInteractiveBrowser (originElement, allInteractives, currentBrowserId);
		} else {
			// Solved layout: runes 0 and 1 on the first row and runes 2 and 3 on the second, so
			// rosetteRunes needs at least four entries.
			return new ZoomInteractiveBrowser (rosetteRunes [0], new AbstractPadInteractive[2][] {
				new AbstractPadInteractive [] { rosetteRunes [0], rosetteRunes [1] },
				new AbstractPadInteractive [] { rosetteRunes [2], rosetteRunes [3] },
			}, currentBrowserId);
		}

	}

	public override int GetNbState () {
		return 2;
	}

	public override AbstractPadInteractive[] GetRadarInteractives () {
		if (GetState () == 0) {
			return ZoomInteractiveBrowser.GetDefaultRadarInteractives (elements);
		} else {
			return ZoomInteractiveBrowser.GetDefaultRadarInteractives (new AbstractPadInteractive[4] {
				rosetteRunes [0],
				rosetteRunes [1],
				rosetteRunes [2],
				rosetteRunes [3],
			});
		}
	}

	protected override AbstractRuneTip[] GetRuneTips () {
		return rosetteRunes;
	}

	public override AbstractPadUI GetUIBrowser () {
		return null;
	}

}
