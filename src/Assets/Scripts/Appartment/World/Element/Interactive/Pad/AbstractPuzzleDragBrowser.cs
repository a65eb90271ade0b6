/// <summary>
/// Connects puzzle pad browsers to a DragableUI, using the puzzle element id as browser id and
/// forwarding start, loop and quit calls to it. TryQuitDrag ends the drag at once on a shortcut,
/// otherwise only when the subclass reports no running animation and keepAction is false; ForceQuit
/// skips those checks.
/// </summary>
public abstract class AbstractPuzzleDragBrowser : AbstractPadInteractiveBrowser, AbstractDragBrowser {
	private DragableUI dragable;

	public abstract bool IsOnAnimation();

	public AbstractPuzzleDragBrowser(int puzzleElementId, DragableUI newDragable) : base(puzzleElementId.ToString()) {
		this.dragable = newDragable;
	}

	public void StartDrag() {
		this.dragable.StartDrag();
	}

	public void LoopDrag() {
		this.dragable.LoopDrag(null, null);
	}

	public bool TryQuitDrag(bool onAction, bool keepAction, bool onCancel, bool onShortCut) {
		if (onShortCut || (!this.IsOnAnimation() && !keepAction)) {
			this.dragable.QuitDrag(null, null);
			return true;
		}
		return false;
	}

	public void ForceQuit() {
		this.dragable.QuitDrag(null, null);
	}

	public bool AllowShortcut() {
		return false;
	}
}
