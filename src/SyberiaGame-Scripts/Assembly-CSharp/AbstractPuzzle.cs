/*
 * Defines the shared base of zoomable puzzles. It keeps the puzzle's own state as FREE or
 * COMPLETED and collects and drives the LookRune children under the zoom root. The rest is a set
 * of abstract hooks for interaction, zoom cuts, element clicks and forced element states, and
 * gamepad browsing, which each concrete puzzle fills in. InitRunes must run before ResumeRunes or
 * HideRunes, because only InitRunes fills the rune array.
 */
using UnityEngine;

/// <summary>
/// Main abstract class for puzzles
/// </summary>

public abstract class AbstractPuzzle : AbstractInteractiveState
{
    /// <summary>
    /// Values stored as int in puzzleState; concrete puzzles and elements compare GetState against
    /// them, FREE being 0.
    /// </summary>
    public enum PuzzleState { FREE, COMPLETED }

    /// <summary>
    /// Anchor root where the psuzzle can be puted in front on the camera when we zoom on it.
    /// </summary>
    public Transform puzzleZoomRoot;

    /// <summary>
    /// Rune of the puzzle, children of the puzzleZoomRoot, with a LookRune script.
    /// </summary>
    protected LookRune[] runes;

    /// <summary>
    /// Returned by GetState and changed only through SetState.
    /// </summary>
    private int puzzleState = (int)PuzzleState.FREE;

    private bool isInit;

    public abstract void Init(AbstractInteractive result);

    public abstract void Resume();

    /// <summary>
    /// Gathers every LookRune below puzzleZoomRoot, initialises each, and marks the puzzle as
    /// initialised for IsInit.
    /// </summary>
    public void InitRunes()
    {
        runes = puzzleZoomRoot.GetComponentsInChildren<LookRune>();

        foreach (LookRune rune in runes)
        {
            rune.Init();
        }

        isInit = true;
    }

    public bool IsInit(){
        return isInit;
    }

    /// <summary>
    /// Resumes and shows each rune found by InitRunes, then lets the subclass resume runes owned by
    /// its own elements.
    /// </summary>
    public void ResumeRunes()
    {
        foreach (LookRune rune in runes)
        {
            rune.Resume();
            rune.Activate(true);
        }

        ResumePuzzleElementRunes();
    }

    protected abstract void ResumePuzzleElementRunes();

    /// <summary>
    /// Hides the runes without clearing them, so ResumeRunes can show them again.
    /// </summary>
    public void HideRunes()
    {
        foreach (LookRune rune in runes)
        {
            rune.Activate(false);
        }
    }

    public override int GetState()
    {
        return puzzleState;
    }

    public void SetState(int newPuzzleState)
    {
        puzzleState = newPuzzleState;
    }

    public abstract void StartInteraction(HumanoidMove humanoid);

    public abstract void StopInteraction(HumanoidMove humanoid);

    public abstract void LoopInteraction(HumanoidMove humanoid);

    public abstract void PhysicLoop();

    /// <summary>
    /// Both the action and animation checks end up in the subclass's OnAction, so a puzzle counts
    /// as animating exactly while it is acting.
    /// </summary>
    public override bool IsOnAction()
    {
        return OnAction();
    }

    public override bool IsOnAnimation() {
        return IsOnAction();
    }

    public abstract bool OnAction();
    public abstract void OnZoomCut(HumanoidMove humanoid);

    public abstract void OnUnZoomCut(HumanoidMove humanoid);

    public abstract void OnUnZoomEnd(HumanoidMove humanoid);

    /// <summary>
    /// Opens the journal on the given tip together with the puzzle's full tip list from
    /// GetRuneTips.
    /// </summary>
    public void OpenJournal(AbstractRuneTip tips)
    {
        LookInteractive.OpenJournal(tips, GetRuneTips());
    }

    public abstract bool IsEnd();

    protected abstract AbstractRuneTip[] GetRuneTips();

    public abstract void ClicOnElement(int elementId);

    public abstract void ForceElementState(int elementId, int newState);

    public abstract bool ElementIsDisplayed(int elementId);

    public abstract AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser);

    public abstract AbstractPadInteractive[] GetRadarInteractives();

    public abstract AbstractPadUI GetUIBrowser();
}
