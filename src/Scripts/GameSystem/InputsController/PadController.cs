using UnityEngine;

/// <summary>
/// Manage inputs from a gamepad: the left stick moves the player and the selection, the browsers select the interactives and the UI, the buttons act on the selection
/// </summary>
public class PadController : InputsController
{
    /// <summary>
    /// Under this stick force, the stick is at rest
    /// </summary>
    private const float STICK_DEAD_ZONE = 0.2f;

    /// <summary>
    /// Cursors used
    /// </summary>
    private Cursors cursors;

    /// <summary>
    /// Stick (and DPad) with its repeat logic, for the browsers
    /// </summary>
    private PadStick padStick;

    /// <summary>
    /// Current cursor type
    /// </summary>
    private InteractiveCursorType cursorType;

    /// <summary>
    /// Browser of the interactives given by the player's spot
    /// </summary>
    private AbstractPadInteractiveBrowser browser;

    /// <summary>
    /// Selected interactive
    /// </summary>
    private AbstractPadInteractive selected;

    /// <summary>
    /// Browser of the current pad UI
    /// </summary>
    private AbstractUIBrowser uiBrowser;

    /// <summary>
    /// Id of the current pad UI browser
    /// </summary>
    private int uiBrowserId;

    /// <summary>
    /// Current overable ui
    /// </summary>
    private OverableUI onUI;

    /// <summary>
    /// Browser of the current drag
    /// </summary>
    private AbstractDragBrowser onDragBrowser;

    /// <summary>
    /// A shortcut has used the buttons of this frame
    /// </summary>
    private bool shortcutUsed;

    /// <summary>
    /// Radar flag
    /// </summary>
    private bool lockRadar;

    /// <summary>
    /// Mouse position of the previous frame, to switch back to the mouse
    /// </summary>
    private Vector3 previousMousePosition;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="newCursors">Cursors used</param>
    /// <param name="newMainCamera">Camera for the stick direction and the screen positions</param>
    public PadController(Cursors newCursors, Camera newMainCamera) : base(newMainCamera)
    {
        cursors = newCursors;
        padStick = new PadStick();
        cursorType = InteractiveCursorType.MOVE;
        browser = null;
        selected = null;
        uiBrowser = null;
        uiBrowserId = 0;
        onUI = null;
        onDragBrowser = null;
        shortcutUsed = false;
        lockRadar = false;
        // Starting from the current mouse position keeps the first TrySwitchControllerType from
        // taking it as a move.
        previousMousePosition = Input.mousePosition;
    }

    /// <summary>
    /// Called every frame: stick, shortcuts (cancel goes to the drag first), then the drag or the UI browser
    /// </summary>
    public override void Loop()
    {
        // Cleared first. A shortcut that uses this frame's buttons sets it, and from then on
        // IsButtonDown returns false for the rest of the frame.
        shortcutUsed = false;
        // The stick is read once per frame, before any browser uses padStick.
        padStick.Loop(new Vector2(player.GetAxis("AxisX"), player.GetAxis("AxisY")), player);

        // Read before CheckShortcuts can set shortcutUsed, so the drag still sees a cancel press.
        bool onDragCancel = onDragBrowser != null && IsButtonDown("Cancel");
        // During a drag, shortcuts run only if the drag allows them and cancel is not pressed.
        // This way cancel ends the drag instead of acting as escape.
        if (onDragBrowser == null || (onDragBrowser.AllowShortcut() && !onDragCancel))
        {
            CheckShortcuts(IsCursorOff());
        }

        if (onDragBrowser != null)
        {
            onDragBrowser.UpdateSelectedInteractive(ref selected, padStick, mainCamera, IsCursorOff());
            // Gets this frame's press, the held state, the cancel press, and whether a shortcut
            // already used the buttons.
            if (onDragBrowser.TryQuitDrag(IsButtonDown("Action"), player.GetButton("Action"), onDragCancel, shortcutUsed))
            {
                onDragBrowser = null;
                // Marks the buttons used, so the press that ended the drag does not also click a
                // UI or the game this frame.
                OnShortcuts();
            }
            else
            {
                onDragBrowser.LoopDrag();
            }
        }
        else
        {
            AbstractPadUI padUI = GetPadUI();
            AbstractUIBrowser newBrowser = padUI == null ? null : padUI.GetBrowser();
            int newBrowserId = padUI == null ? 0 : padUI.GetBrowserId();
            // A new browser, or the same object under another id, quits the old one so its element
            // gets AutoExit.
            if (uiBrowser != null && (uiBrowser != newBrowser || uiBrowserId != newBrowserId))
            {
                uiBrowser.QuitBrowser();
            }
            uiBrowser = newBrowser;
            uiBrowserId = newBrowserId;
            if (uiBrowser != null)
            {
                // padUI is not null here, since uiBrowser is only set from it.
                uiBrowser.RefreshSelectedUI(onUI, padStick, padUI.GetBulles(), IsCursorOff());
            }
        }
    }

    /// <summary>
    /// Get the pad UI in front: main menu, unplugged pad, journal, inventory, visiocode, terminal, then the player's spot
    /// </summary>
    /// <returns>The pad UI, null if none</returns>
    private AbstractPadUI GetPadUI()
    {
        GameController gameController = GameController.GetInstance();
        UIController uiController = gameController.GetUIController();
        // Checked in priority order: the first open UI takes the pad, and the player's spot comes
        // last.
        if (uiController.mainMenu.IsOpen())
        {
            return uiController.mainMenu.GetCurrentMenu();
        }
        if (uiController.unpluggedUI.IsOpen())
        {
            return uiController.unpluggedUI;
        }
        if (gameController.GetJournal().IsOpened())
        {
            return gameController.GetJournal();
        }
        if (gameController.GetInventory().IsOpened())
        {
            return gameController.GetInventory();
        }
        if (uiController.GetVisiocodeUI().IsDisplayed())
        {
            return uiController.GetVisiocodeUI();
        }
        if (uiController.GetTerminalUI().IsDisplayed())
        {
            return uiController.GetTerminalUI();
        }
        if (gameController.GetPlayerController() != null)
        {
            // The spot's browser may be null, leaving no UI browser.
            return gameController.GetPlayerController().GetHumanoid().GetCurrentSpot().GetUIBrowser();
        }
        return null;
    }

    /// <summary>
    /// Is the button pressed in this frame and not used by a shortcut
    /// </summary>
    /// <param name="actionName">Rewired action</param>
    /// <returns>true for yes</returns>
    private bool IsButtonDown(string actionName)
    {
        return !shortcutUsed && player.GetButtonDown(actionName);
    }

    /// <summary>
    /// Called every physic frame
    /// </summary>
    public override void PhysicLoop()
    {
    }

    /// <summary>
    /// Enter the specified UI
    /// </summary>
    /// <param name="newUI">UI to enter</param>
    public override void EnterUI(OverableUI newUI)
    {
        // Re-entering the same UI keeps its over state; only a different UI exits the previous
        // one.
        if (onUI != null && onUI.GetInstanceId() != newUI.GetInstanceId())
        {
            onUI.AutoExit(false);
        }
        onUI = newUI;
    }

    /// <summary>
    /// Exit the specified UI
    /// </summary>
    /// <param name="newUI">UI to exit</param>
    public override void ExitUI(OverableUI newUI)
    {
        if (onUI != null && onUI.GetInstanceId() == newUI.GetInstanceId())
        {
            onUI = null;
        }
    }

    /// <summary>
    /// Exit all UI
    /// </summary>
    public override void ExitAllUI()
    {
        if (onUI != null)
        {
            onUI.AutoExit(false);
        }
        onUI = null;
        onDragBrowser = null;

        GameController.GetInstance().GetUIController().toolTipUI.ForceExitRune();
    }

    /// <summary>
    /// Update the selection with the browser of the player's spot, and give the spot of the selected interactive
    /// </summary>
    /// <param name="defaultPosition">Default position</param>
    /// <param name="outCursorType">Type of cursor to use</param>
    /// <param name="newInteractive">Interactive newly selected</param>
    /// <param name="itemReceiver">ItemReceiver of the selection</param>
    /// <returns>The spot to go to on action, null if nothing is selected</returns>
    public override AbstractSpot SearchNewSpot(Vector3 defaultPosition, out InteractiveCursorType outCursorType, out OverableInteractive newInteractive, out ItemReceiver itemReceiver)
    {
        GameController gameController = GameController.GetInstance();
        PlayerController playerController = gameController.GetPlayerController();
        // True only when the halo shows an attack and the place does not allow use during an
        // attack.
        bool onAttack = gameController.GetUIController().detectionHaloUI.IsOnAttack() && !gameController.GetPlaceController().GetCurrentPlace().allowUseOnAttack;
        newInteractive = null;
        itemReceiver = null;

        // During a drag, the selection is updated by the drag browser in Loop, not here.
        if (onDragBrowser == null)
        {
            AbstractPadInteractive previousSelected = selected;
            // Interactives are browsed only in game, with no UI browser in front, no attack and no
            // transition. Otherwise the selection is cleared.
            if (gameController.IsInGame() && uiBrowser == null && !onAttack && !gameController.GetUIController().cutoffUI.IsOnTransition())
            {
                browser = playerController.GetHumanoid().GetCurrentSpot().GetRefreshedBrowser(browser);
            }
            else
            {
                browser = null;
            }

            if (browser == null)
            {
                selected = null;
            }
            else
            {
                browser.UpdateSelectedInteractive(ref selected, padStick, mainCamera, IsCursorOff());
            }

            // True when exactly one of the two is null, or both are set with different instance
            // ids. For example, A to null or A to B counts; null to null does not.
            if (selected == null ? previousSelected != null : previousSelected == null || selected.GetInstanceId() != previousSelected.GetInstanceId())
            {
                gameController.padPointer.SetInteractiveHasChanged();
                // Only outside UI browsing does a new scene selection exit the overed UI.
                if (uiBrowser == null && onUI != null)
                {
                    onUI.AutoExit(true);
                    onUI = null;
                }
                newInteractive = selected;
            }
            if (selected != null)
            {
                // The argument is true only on the frame the selection changed.
                selected.TryEnterUI(newInteractive != null);
            }
        }

        // Cursor priority: the drag, then the overed UI, then no selection, then the selected
        // interactive.
        if (onDragBrowser != null)
        {
            outCursorType = InteractiveCursorType.DROP;
            gameController.GetUIController().radarUI.Hide();
            return null;
        }
        else if (onUI != null)
        {
            // A UI no longer displayed falls back to the move cursor.
            outCursorType = onUI.IsDisplayed() ? onUI.GetCursorType() : InteractiveCursorType.MOVE;
            gameController.GetUIController().radarUI.Hide();
            return null;
        }
        else if (selected == null)
        {
            outCursorType = InteractiveCursorType.MOVE;
            TryDisplayRadar(gameController, playerController, onAttack);
            return null;
        }

        HumanoidMove humanoid = playerController.GetHumanoid();
        PNJ pnj = selected.GetFollowable();
        AbstractSpot abstractSpot;
        // If the player cannot use the interactive but its PNJ is followable, the player follows
        // the end of that PNJ's queue instead.
        if (!selected.CanBeUsedByPlayer() && pnj != null && pnj.FollowableByPlayer())
        {
            abstractSpot = new FollowSpot(pnj.GetEndQueue(), true, 0f, -1f);
            outCursorType = InteractiveCursorType.MOVE;
            gameController.targetCursor.Show(pnj);
        }
        else
        {
            abstractSpot = selected.GetNewSpot(humanoid);
            outCursorType = selected.GetCursorType();
            itemReceiver = selected.GetItemReceiver();
            gameController.targetCursor.Hide();
        }
        TryDisplayRadar(gameController, playerController, onAttack);
        return abstractSpot;
    }

    /// <summary>
    /// Display the radar while its button is held (or toggled, as the options say)
    /// </summary>
    /// <param name="gameController">Game controller</param>
    /// <param name="playerController">Player controller</param>
    /// <param name="onAttack">Is player attacking</param>
    private void TryDisplayRadar(GameController gameController, PlayerController playerController, bool onAttack)
    {
        bool lockDisplay = false;
        // During an attack the radar stays hidden but lockRadar is kept, so a toggled radar comes
        // back afterwards.
        if (!onAttack)
        {
            // The option is an int compared with the RadarMode values; any other value leaves the
            // radar hidden.
            switch (gameController.GetPlateformController().GetOptions().GetRadar())
            {
                case (int)PlaceController.RadarMode.PRESS:
                    lockDisplay = player.GetButton("Radar");
                    // Reset so that switching the option to toggle starts with the radar off.
                    lockRadar = false;
                    break;
                case (int)PlaceController.RadarMode.TOGGLE:
                    if (player.GetButtonDown("Radar"))
                    {
                        lockRadar = !lockRadar;
                    }
                    lockDisplay = lockRadar;
                    break;
            }
        }
        // The radar also needs the game running and the cursor on.
        if (lockDisplay && gameController.IsInGame() && !IsCursorOff() && playerController != null)
        {
            gameController.GetUIController().radarUI.DisplayInteractives(selected,
                playerController.GetHumanoid().GetCurrentSpot().GetRadarInteractives(), false, false);
        }
        else
        {
            gameController.GetUIController().radarUI.Hide();
        }
    }

    /// <summary>
    /// Get the current cursor type
    /// </summary>
    /// <returns>the current cursor type</returns>
    public override InteractiveCursorType GetCursorType()
    {
        return cursorType;
    }

    /// <summary>
    /// Set the cursor type, and put the pad pointer on the selection
    /// </summary>
    /// <param name="newCursorType">Cursor type to set</param>
    /// <param name="newCursorOff">true if the cursor is Off</param>
    public override void SetCursor(InteractiveCursorType newCursorType, bool newCursorOff)
    {
        // Compared with the old cursorType before it is replaced, to tell SetCursorOff whether the
        // type changed.
        SetCursorOff(newCursorOff, cursorType != newCursorType);
        cursorType = newCursorType;

        if (cursors != null)
        {
            PadPointer padPointer = GameController.GetInstance().padPointer;
            // The pointer is shown only when the cursor is displayed and there is either a drag or
            // a selection that wants it.
            bool pointerOn = DisplayCursor() && (onDragBrowser != null || (selected != null && selected.DisplayCursor()));
            if (onDragBrowser != null)
            {
                // The drag position takes over from the selection's.
                padPointer.transform.position = onDragBrowser.GetCursorPosition();
            }
            else if (pointerOn)
            {
                padPointer.transform.position = selected.GetCursorScreenPosition(mainCamera);
            }
            cursors.SetCursor(cursorType, !pointerOn, true);
        }
    }

    /// <summary>
    /// Hide the pad pointer when an interaction begins
    /// </summary>
    public override void Interact()
    {
        if (cursors != null)
        {
            cursors.SetCursor(InteractiveCursorType.MOVE, true, true);
        }
    }

    /// <summary>
    /// Is button pressed for game interaction
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool OnGameClic()
    {
        return IsButtonDown("Action");
    }

    /// <summary>
    /// Is button pressed for ui interaction
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool OnUiClic()
    {
        return IsButtonDown("Action");
    }

    /// <summary>
    /// Is button pressed to open the journal on the selection
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool OnOpenJournalClic()
    {
        return IsButtonDown("Journal");
    }

    /// <summary>
    /// No double clic on a pad
    /// </summary>
    /// <returns>false</returns>
    public override bool OnDoubleClic()
    {
        return false;
    }

    /// <summary>
    /// No triple clic on a pad
    /// </summary>
    /// <returns>false</returns>
    public override bool OnTripleClic()
    {
        return false;
    }

    /// <summary>
    /// Is button pressed for start drag
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool OnStartDrag()
    {
        return IsButtonDown("Action");
    }

    /// <summary>
    /// Is button released for end drag
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool OnEndDrag()
    {
        // Uses the held state, not IsButtonDown, so releasing the button ends a drag even in a
        // frame where a shortcut used the buttons.
        return !player.GetButton("Action");
    }

    /// <summary>
    /// Force the exit drag
    /// </summary>
    public override void ForceExitDrag()
    {
        if (onDragBrowser != null)
        {
            onDragBrowser.ForceQuit();
            onDragBrowser = null;
        }
    }

    /// <summary>
    /// Ask whether we can click
    /// </summary>
    /// <returns>true if we can click</returns>
    public override bool CanClick()
    {
        return !IsCursorOff() && !GameController.GetInstance().GetUIController().cutoffUI.IsOnTransition();
    }

    /// <summary>
    /// Get the over UI
    /// </summary>
    /// <returns>Over UI, null if no UI is selected</returns>
    public override OverableUI GetOverUI()
    {
        return onUI;
    }

    /// <summary>
    /// Get previous OverableUi
    /// </summary>
    /// <returns>The previous OverableUi</returns>
    public override OverableUI GetPreviousOverUI()
    {
        return null;
    }

    /// <summary>
    /// Get the stick direction on the ground, as the camera sees it
    /// </summary>
    /// <returns>The direction of the stick (x, z), zero at rest</returns>
    public override Vector2 GetStickDirection()
    {
        if (GetStickForce() == 0f)
        {
            return Vector2.zero;
        }
        // Adding up keeps a ground direction when the camera looks straight down. Forward alone
        // then has no ground part, while up does.
        Vector2 forward = Utils.To2D(mainCamera.transform.forward + mainCamera.transform.up).normalized;
        // Forward turned a quarter clockwise: (x, y) becomes (y, -x), so (0, 1) gives (1, 0).
        Vector2 right = new Vector2(forward.y, -forward.x);
        // Normalized, because GetStickForce gives the strength separately.
        return (forward * player.GetAxis("AxisY") + right * player.GetAxis("AxisX")).normalized;
    }

    /// <summary>
    /// Get stick force
    /// </summary>
    /// <returns>The force of the stick, from 0 to 1</returns>
    public override float GetStickForce()
    {
        float force = new Vector2(player.GetAxis("AxisX"), player.GetAxis("AxisY")).magnitude;
        // Below the dead zone the stick is at rest; above it, the force is capped at 1 since a
        // diagonal can exceed it. So 0.15 gives 0, 0.5 gives 0.5, and (1, 1) gives 1 instead of
        // about 1.41.
        return force < STICK_DEAD_ZONE ? 0f : Mathf.Min(force, 1f);
    }

    /// <summary>
    /// Enter the specified DragableUI, through its pad browser (none: no drag on a pad)
    /// </summary>
    /// <param name="newDrag">UI to drag</param>
    public override void EnterDragUI(DragableUI newDrag)
    {
        AbstractDragBrowser newDragBrowser = newDrag.GetOnDragBrowser();
        // A DragableUI without a pad drag browser is not dragged, and any current drag is kept.
        if (newDragBrowser != null)
        {
            onDragBrowser = newDragBrowser;
            onDragBrowser.StartDrag();
        }
    }

    /// <summary>
    /// Ask if the player is dragging an UI
    /// </summary>
    /// <returns>True if dragging</returns>
    public override bool IsDragging()
    {
        return onDragBrowser != null;
    }

    /// <summary>
    /// Remove the selection
    /// </summary>
    public override void RemovePreviousInteractive()
    {
        // Afterwards, the next SearchNewSpot treats the same interactive as newly selected.
        selected = null;
    }

    /// <summary>
    /// Get the current position of the cursor: the drag's, or the pad pointer's
    /// </summary>
    /// <returns>The position of the cursor on screen</returns>
    public override Vector3 GetCursorPosition()
    {
        if (onDragBrowser != null)
        {
            return onDragBrowser.GetCursorPosition();
        }
        return GameController.GetInstance().padPointer.transform.position;
    }

    /// <summary>
    /// The pad has no system cursor: its pointer follows the selection
    /// </summary>
    /// <param name="displayCursor">true to display the cursor, false to hide it</param>
    public override void DisplayCursor(bool displayCursor)
    {
    }

    /// <summary>
    /// Ask a move direction to the drag or to the browser
    /// </summary>
    /// <returns>the direction to move</returns>
    public override Vector3 MoveDirection(Vector3 center)
    {
        if (onDragBrowser != null)
        {
            return onDragBrowser.MoveDirection(center);
        }
        if (browser != null)
        {
            return browser.MoveDirection(center);
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Ask a raycast under the pad pointer
    /// </summary>
    /// <param name="layer">the layer to search</param>
    /// <returns>the closest collider, null if nothing</returns>
    public override Collider PointerRayCast(int layer)
    {
        RaycastHit hit;
        // layer is used as a layer mask. The ray starts at the drag position or the pad pointer
        // position.
        if (Physics.Raycast(mainCamera.ScreenPointToRay(GetCursorPosition()), out hit, float.MaxValue, layer))
        {
            return hit.collider;
        }
        return null;
    }

    /// <summary>
    /// Called when the player can act: the stick takes the player as soon as the spot allows it, and the closest cover is given to the stick walk
    /// </summary>
    public override void PostLoop()
    {
        GameController gameController = GameController.GetInstance();
        HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
        AbstractSpot currentSpot = humanoid.GetCurrentSpot();
        // The stick takes the player as soon as the spot allows it; otherwise a PadSpot gets its
        // cover.
        if (currentSpot.CanSwitchToStickMove(humanoid))
        {
            humanoid.ChangeSpot(new PadSpot(), false);
        }
        else if (currentSpot.GetType().Equals(typeof(PadSpot)))
        {
            Place place = gameController.GetPlaceController().GetCurrentPlace();
            // Stays null when the place cannot cover or has no flags, which clears the spot's
            // cover.
            AsbtractHideFlag hideFlag = null;
            if (place.CanCover())
            {
                // Uses the stick direction when it is pushed, otherwise the way the player faces.
                Vector3 direction = GetStickForce() > 0f ? Utils.To3D(GetStickDirection()) : humanoid.transform.forward;
                float minDist = float.MaxValue;
                foreach (AsbtractHideFlag coverFlag in place.GetHideFlags())
                {
                    // ComputeHideInfo must run before GetDist, which reads its result for this
                    // position and direction.
                    coverFlag.ComputeHideInfo(humanoid.transform.position, direction);
                    if (coverFlag.GetDist() < minDist)
                    {
                        minDist = coverFlag.GetDist();
                        hideFlag = coverFlag;
                    }
                }
            }
            ((PadSpot)currentSpot).SetHideFlag(hideFlag);
        }
    }

    #region SHORTCUT
    /// <summary>
    /// The buttons of this frame are used by a shortcut
    /// </summary>
    public override void OnShortcuts()
    {
        shortcutUsed = true;
    }

    /// <summary>
    /// Open(or close) journal
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsShortcutJournal()
    {
        return IsButtonDown("Journal");
    }

    /// <summary>
    /// Open(or close) inventory
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsShortcutInventory()
    {
        return IsButtonDown("Inventory");
    }

    /// <summary>
    /// Escape shortcut
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsShortcutEscape()
    {
        return IsButtonDown("Cancel");
    }

    /// <summary>
    /// Validation
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsShortcutValid()
    {
        // Validation and pause share the Pause button.
        return IsButtonDown("Pause");
    }

    /// <summary>
    /// Pause
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsShortcutPause()
    {
        return IsButtonDown("Pause");
    }

    /// <summary>
    /// Is shortcut to select the previous choice activated
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsShortcutPrev()
    {
        return IsButtonDown("Prev");
    }

    /// <summary>
    /// Is shortcut to select the next choice activated
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsShortcutNext()
    {
        return IsButtonDown("Next");
    }

    /// <summary>
    /// Is shortcut to annotate the selected rune
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsShortcutAnnotation()
    {
        // Shares the Inventory button with IsShortcutInventory and VirtualKeyboardSpace.
        return IsButtonDown("Inventory");
    }

    /// <summary>
    /// Is shortcut to delete the selected rune
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsShortcutDeleteRune()
    {
        return IsButtonDown("DeleteRune");
    }

    /// <summary>
    /// Select the previous or next known language of the journal
    /// </summary>
    /// <param name="journal">Journal concerned</param>
    public override void CheckJournalOngletShortcuts(Journal journal)
    {
        if (IsButtonDown("PrevOnglet"))
        {
            // Scans the languages below the current one, nearest first, until SelectOnglet accepts
            // one. If none is accepted, the buttons are left unused.
            for (int languageId = (int)journal.GetLanguage() - 1; languageId >= 0; languageId--)
            {
                if (journal.SelectOnglet((LanguageType)languageId))
                {
                    OnShortcuts();
                    return;
                }
            }
        }
        else if (IsButtonDown("NextOnglet"))
        {
            // Scans upward, but only values below 5 are tried.
            for (int languageId = (int)journal.GetLanguage() + 1; languageId < 5; languageId++)
            {
                if (journal.SelectOnglet((LanguageType)languageId))
                {
                    OnShortcuts();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Give the item shown in the inventory to the item receiver
    /// </summary>
    /// <param name="inventory">Inventory</param>
    public override void CheckUseItemShortcuts(Inventory inventory)
    {
        if (IsButtonDown("Action"))
        {
            inventory.TryCombine();
            OnShortcuts();
        }
    }

    /// <summary>
    /// Select the previous or next terminal ongle
    /// </summary>
    public override void CheckTerminalShortcuts()
    {
        TerminalUI terminalUI = GameController.GetInstance().GetUIController().GetTerminalUI();
        // There is no wrap: the onglets stop at TRAVEL and LINK.
        if (IsButtonDown("PrevOnglet") && terminalUI.GetSelectedOnglet() > TerminalUI.TerminalOngletType.TRAVEL)
        {
            terminalUI.SelectOnglet(terminalUI.GetSelectedOnglet() - 1);
            OnShortcuts();
        }
        else if (IsButtonDown("NextOnglet") && terminalUI.GetSelectedOnglet() < TerminalUI.TerminalOngletType.LINK)
        {
            terminalUI.SelectOnglet(terminalUI.GetSelectedOnglet() + 1);
            OnShortcuts();
        }
    }

    /// <summary>
    /// Cancel crouches the player walking with the stick (escape stands him up)
    /// </summary>
    public override void CheckInGameShortcuts()
    {
        HumanoidMove humanoid = GameController.GetInstance().GetPlayerController().GetHumanoid();
        AbstractSpot currentSpot = humanoid.GetCurrentSpot();
        // Cancel only crouches a player walking with the stick; otherwise the press is left
        // unused.
        if (currentSpot.GetType().Equals(typeof(PadSpot)) && IsButtonDown("Cancel"))
        {
            ((PadSpot)currentSpot).TryForceDown(humanoid);
            OnShortcuts();
        }
    }

    /// <summary>
    /// Ask if the controller forces the time scale
    /// </summary>
    /// <returns>false</returns>
    public override bool ForceTimeScale()
    {
        return false;
    }
    #endregion SHORTCUT

    /// <summary>
    /// Get the controller Type, as the platform sees the pad
    /// </summary>
    /// <returns>The controller type</returns>
    public override ControllerType GetControllerType()
    {
        GameController gameController = GameController.GetInstance();
        return gameController.GetPlateformController().GetControllerType(player, gameController.GetPlaceController().GetCurrentPlace());
    }

    /// <summary>
    /// Get the item receiver of the selection
    /// </summary>
    /// <returns>the current item receiver, null if there are no Item receiver</returns>
    protected override ItemReceiver GetCurrentItemReceiver()
    {
        return selected == null ? null : selected.GetItemReceiver();
    }

    #region CONTROLLER_CHANGE
    /// <summary>
    /// Switch to the mouse when the mouse moves or clicks, or a key is pressed (except while typing an annotation)
    /// </summary>
    /// <param name="oldInputs">Old inputs and in/out new input</param>
    /// <param name="isAnnoatationOpen">Is annotation opened</param>
    /// <param name="force">Force change</param>
    /// <returns>True if a switch occured</returns>
    public override bool TrySwitchControllerType(ref InputsController oldInputs, bool isAnnoatationOpen, bool force)
    {
        // Compared with the previous call only, then updated, so a still mouse never triggers.
        bool mouseMoved = Input.mousePosition != previousMousePosition;
        previousMousePosition = Input.mousePosition;
        // Keys are ignored while an annotation is open, so typing does not switch to the mouse.
        if (force || mouseMoved || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2) || (Input.anyKeyDown && !isAnnoatationOpen))
        {
            GameController gameController = GameController.GetInstance();

            // All pad state is cleared before the swap, so nothing stays dragged, overed, selected
            // or displayed under the mouse controller.
            ForceExitDrag();
            if (uiBrowser != null)
            {
                uiBrowser.QuitBrowser();
            }
            if (onUI != null)
            {
                onUI.AutoExit(true);
            }
            onUI = null;
            selected = null;

            gameController.GetUIController().toolTipUI.ForceExitRune();
            gameController.GetUIController().radarUI.Hide();

            // Replaces the caller's controller through the ref parameter.
            oldInputs = new MouseController(cursors, mainCamera);
            gameController.GetPlateformController().SetCursorVisibility(true);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Is the action button held
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsOnClic()
    {
        return player.GetButton("Action");
    }

    /// <summary>
    /// Get the starting inputs: this pad, or the mouse if the keyboard or the mouse is used
    /// </summary>
    /// <returns>Controller or null</returns>
    public override InputsController GetStartInputsController()
    {
        // The pad needs a button press or more than half a push, stricter than the 0.2 dead zone.
        if (player.GetAnyButtonDown() || GetStickForce() > 0.5f)
            return this;

        // The mouse is taken on a key press or a mouse button release.
        if (Input.anyKeyDown || Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2))
            return new MouseController(cursors, mainCamera);
        // null while there is no input yet.
        return null;
    }
    #endregion CONTROLLER_CHANGE

    #region VIRTUAL_KEYBOARD
    /// <summary>
    /// Virtual keyboard shift is requested
    /// </summary>
    /// <returns>true if yes</returns>
    public override bool VirtualKeyboardShift()
    {
        // Shift shares the Journal button.
        return IsButtonDown("Journal");
    }

    /// <summary>
    /// Virtual keyboard space is requested
    /// </summary>
    /// <returns>true if yes</returns>
    public override bool VirtualKeyboardSpace()
    {
        return IsButtonDown("Inventory");
    }

    /// <summary>
    /// Virtual keyboard backspace is requested
    /// </summary>
    /// <returns>true if yes</returns>
    public override bool VirtualKeyboardBackspace()
    {
        return IsButtonDown("DeleteRune");
    }

    /// <summary>
    /// Virtual keyboard Valid is requested (the pause button validates through the shortcuts)
    /// </summary>
    /// <returns>false</returns>
    public override bool VirtualKeyboardValid()
    {
        return false;
    }

    /// <summary>
    /// Virtual keyboard previous caret is requested
    /// </summary>
    /// <returns>true if yes</returns>
    public override bool VirtualKeyboardPrevCaret()
    {
        return IsButtonDown("Prev");
    }

    /// <summary>
    /// Virtual keyboard next caret is requested
    /// </summary>
    /// <returns>true if yes</returns>
    public override bool VirtualKeyboardNextCaret()
    {
        return IsButtonDown("Next");
    }
    #endregion VIRTUAL_KEYBOARD

    /// <summary>
    /// Gets pad stick
    /// </summary>
    /// <returns>Pad stick</returns>
    public override PadStick GetPadStick()
    {
        return padStick;
    }

    /// <summary>
    /// Get the right stick Y value
    /// </summary>
    /// <returns>the right axis Y value</returns>
    public override float GetRightAxisY()
    {
        return player.GetAxis("AxisRightY");
    }

    /// <summary>
    /// Ask rewired controller Image Id
    /// </summary>
    /// <returns>the image Id</returns>
    public override int GetControllerImageId()
    {
        return GameController.GetInstance().GetPlateformController().GetControllerImageId(player);
    }

    /// <summary>
    /// Check if this version is full version
    /// </summary>
    /// <returns>false</returns>
    public override bool IsShortcutFullVersion()
    {
        return false;
    }

    /// <summary>
    /// The reminder tool tip is displayed while the radar button is held
    /// </summary>
    /// <returns>true if the tool tip is displayed</returns>
    public override bool DisplayRappelToolTip()
    {
        // Uses the held state, whatever the radar mode option.
        return player.GetButton("Radar");
    }
}
