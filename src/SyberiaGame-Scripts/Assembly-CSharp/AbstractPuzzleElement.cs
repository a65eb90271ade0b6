using UnityEngine;

/**
 * Main abstract class for puzzle element, that contain the method called by the LookInteractive
 * and the InputsController.
 */
public abstract class AbstractPuzzleElement : AbstractInteractiveState, LookElement, OverableUI, OverableInteractive, AbstractPadInteractive
{
    public enum PuzzleElementState { BASE }

    /// <summary>
    /// The id of the element in the puzzle. 
    /// </summary>
    public int puzzleElementId;

    /// <summary>
    /// The AbstractPuzzle linked to the AbstractPuzzleElement.
    /// </summary>
    protected AbstractPuzzle puzzle;

    /// <summary>
    /// The LookInteractive. There is one by puzzle.
    /// </summary>
    private LookInteractive lookInteractive;

    /// <summary>
    /// Called by AbstractPuzzle.Init.
    /// Initialise the AbstractPuzzleElement.
    /// </summary>
    public void InitPuzzleElement(AbstractPuzzle newPuzzle)
    {
        // Must run before anything uses puzzle or GetLookInteractive. The LookInteractive is read
        // from the puzzle's own GameObject, and GetComponent gives null if it is absent.
        this.puzzle = newPuzzle;
        lookInteractive = puzzle.GetComponent<LookInteractive>();

        InitSound();
    }

    #region LookElement

    public bool ForceCusorOn()
    {
        return false;
    }

    /// <summary>
    /// Test if the AbstractPuzzleElement can be displayed by the LookInteractive.
    /// </summary>
    public abstract bool IsDisplayed();

    /// <summary>
    /// Test if the player can click on the AbstractPuzzleElement.
    /// </summary>
    public abstract void CheckClick();

    public LookInteractive GetLookInteractive()
    {
        return lookInteractive;
    }

    public int GetInstanceId()
    {
        // This is the GameObject instance id, which differs from the component's GetInstanceID
        // used for drag browsers.
        return gameObject.GetInstanceID();
    }

    public Vector3 GetCursorScreenPosition(Camera camera)
    {
        return camera.WorldToScreenPoint(GetCursorWorldPosition());
    }

    public float GetInteractionOffset(Vector3 playerPosition, Vector3 playerDirection, out int priority, bool isPrevious, bool onCover)
    {
        // Every element reports a negative offset with the lowest priority, so elements are never
        // picked by player proximity.
        priority = int.MaxValue;
        return -1;
    }

    public AbstractSpot GetNewSpot(HumanoidMove humanoid)
    {
        return null;
    }

    public bool IsActivate()
    {
        // Uses activeSelf, so an element under a disabled parent still reports itself active.
        return gameObject.activeSelf;
    }

    public Transform GetLookTransform()
    {
        return this.transform;
    }

    public OverableUI TryEnterUI(bool onSelect)
    {
        // Returns itself even when OnEnter chose not to register anything.
        OnEnter();
        return this;
    }

    public abstract bool TryOpenJournal();

    public PNJ GetFollowable()
    {
        return null;
    }

    #endregion LookElement

    #region OverableUI

    public void OnOver()
    {
        // Plays no hover sound while the element is hidden. The rune sound is used when the
        // element is an active rune.
        if (IsDisplayed()) {
            if (IsActiveRune()) {
                GameController.GetInstance().PlayGlobalSound("Play_world_rune_hover", true);
            } else {
                GameController.GetInstance().PlayGlobalSound("Play_world_hover", true);
            }
        }
    }

    public abstract void OnEnter();

    public abstract InteractiveCursorType GetCursorType();

    public abstract bool AutoExit(bool forceExit);

    #endregion OverableUI

    #region OverableInteractive

    public override bool IsOnAnimation()
    {
        return IsOnAction();
    }

    /// <summary>
    /// Puzzle elements take no part in radar, seen-tests or proximity, and all of these checks
    /// answer false.
    /// </summary>
    public bool InRadar()
    {
        return false;
    }

    public bool SkipSeenTest()
    {
        return false;
    }

    public bool IsNear(Vector3 playerPosition, Vector3 playerDirection)
    {
        return false;
    }

    public bool IsRadarNew()
    {
        return false;
    }

    #endregion OverableInteractive

    #region AbstractPadInteractive

    protected abstract bool IsActiveRune();

    public abstract Vector3 GetCursorWorldPosition();

    public abstract bool CanBeUsedByPlayer();

    public abstract bool DisplayCursor();

    public abstract ItemReceiver GetItemReceiver();

    #endregion AbstractPadInteractive
}
