using UnityEngine;

/// <summary>
/// Manage inputs from mouse
/// </summary>
public class MouseController : AbstractPointerController
{
    /// <summary>
    /// OnDown flag
    /// </summary>
    private bool buttonDown;

    /// <summary>
    /// OnUp flag
    /// </summary>
    private bool buttonUp;

    /// <summary>
    /// OnClic flag
    /// </summary>
    private bool onClick;

    /// <summary>
    /// Tiemr from last click
    /// </summary>
    private float timeBeforePreviousClick;

    /// <summary>
    /// Rapidly clicked again flag
    /// </summary>
    private bool tripleClic;

    /// <summary>
    /// Radar flag
    /// </summary>
    private bool lockRadar;

    /// <summary>
    /// For switch
    /// </summary>
    private bool blockNextAxis;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="newCursors">Cursors used</param>
    /// <param name="newMainCamera">Camera for raycasts</param>
    public MouseController(Cursors newCursors, Camera newMainCamera) : base(newCursors, newMainCamera)
    {
        buttonDown = false;
        buttonUp = false;
        tripleClic = false;
        onClick = false;
        timeBeforePreviousClick = 0f;
        lockRadar = false;
        // Starts blocked so a stick still held from before does not switch to the pad at once.
        blockNextAxis = true;
    }

    /// <summary>
    /// Update the inputs
    /// </summary>
    public override void RefreshInputs()
    {
        // Grows every frame and is only cleared by a press. A long idle time therefore never
        // counts as a double click.
        timeBeforePreviousClick += Time.deltaTime;

        buttonDown = Input.GetMouseButtonDown(0);
        buttonUp = Input.GetMouseButtonUp(0);
        onClick = Input.GetMouseButton(0);

        if (buttonDown)
        {
            // Must run before doubleClic is updated, because a triple needs the previous press to
            // have been a double. If doubleClicTime is 0.3 and presses come at 0, 0.2 and 0.35 s,
            // the second press sets doubleClic and the third (0.15 s later) sets tripleClic.
            tripleClic = (doubleClic && timeBeforePreviousClick <= doubleClicTime);
            doubleClic = (timeBeforePreviousClick <= doubleClicTime);
            // Reset only after both flags are computed. Each press then measures its gap from the
            // previous press, not from the previous release.
            timeBeforePreviousClick = 0f;
        }
    }

    /// <summary>
    /// Display(or not) the cursor
    /// </summary>
    /// <param name="displayCursor">true to display the cursor, false to hide it</param>
    public override void DisplayCursor(bool displayCursor)
    {
        Cursor.visible = displayCursor;
    }

    /// <summary>
    /// Is the cursor displayed
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsCursorDisplayed()
    {
        return Cursor.visible;
    }

    /// <summary>
    /// Can quit ui with inputs
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool CanQuitUi()
    {
        return true;
    }

    /// <summary>
    /// Get the current position of the cursor
    /// </summary>
    /// <returns>The position of the cursor</returns>
    public override Vector3 GetCursorPosition()
    {
        return Input.mousePosition;
    }

    /// <summary>
    /// Show the cursor on an interactive element
    /// </summary>
    /// <param name="cursorType">Type of cursor</param>
    /// <param name="displayed">Is the cursor visible</param>
    protected override void ShowCursor(InteractiveCursorType cursorType, bool displayed)
    {
        cursors.SetCursor(cursorType, !IsCursorDisplayed(), false);
    }

    /// <summary>
    /// Is button clicked for game interaction
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool OnGameClic()
    {
        return buttonDown;
    }

    /// <summary>
    /// Is button clicked for ui interaction
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool OnUiClic()
    {
        // UI reacts on release while game actions react on press.
        return buttonUp;
    }

    /// <summary>
    /// Is button clicked for start drag
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool OnStartDrag()
    {
        return buttonDown;
    }

    /// <summary>
    /// Is button clicked for double clic
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool OnDoubleClic()
    {
        // Only true on the press frame, never while the button is held.
        return buttonDown && doubleClic;
    }

    /// <summary>
    /// Is button clicked for triple clic
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool OnTripleClic()
    {
        return buttonDown && tripleClic;
    }

    /// <summary>
    /// Is button clicked for end drag
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool OnEndDrag()
    {
        // Also true whenever the button is not held, so a drag still ends if the release frame was
        // missed or cleared.
        return buttonUp || !onClick;
    }

    /// <summary>
    /// Reset the click flags after a shortcut
    /// </summary>
    public override void OnShortcuts()
    {
        // Stops a shortcut's frame from also counting as a click. Because onClick becomes false,
        // OnEndDrag reports true until the next RefreshInputs.
        buttonDown = false;
        buttonUp = false;
        onClick = false;
    }

    /// <summary>
    /// Open(or close) journal
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsShortcutJournal()
    {
        return Input.GetKeyDown(KeyCode.Space);
    }

    /// <summary>
    /// Escape shortcut
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsShortcutEscape()
    {
        // Escape also counts as pause, so one press satisfies both checks.
        return Input.GetMouseButtonDown(1) || IsShortcutPause();
    }

    /// <summary>
    /// Validation
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsShortcutValid()
    {
        return Input.GetKeyDown(KeyCode.Return);
    }

    /// <summary>
    /// Pause
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsShortcutPause()
    {
        return Input.GetKeyDown(KeyCode.Escape);
    }

    /// <summary>
    /// Manage shortcuts for journal ongles
    /// </summary>
    /// <param name="journal">Journal concerned</param>
    public override void CheckJournalOngletShortcuts(Journal journal)
    {
        // Only the first matching digit in this chain is used, so at most one tab changes per
        // frame.
        if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
        {
            journal.SelectOnglet(LanguageType.DEVOTS);
            OnShortcuts();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
        {
            journal.SelectOnglet(LanguageType.GUERRIERS);
            OnShortcuts();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
        {
            journal.SelectOnglet(LanguageType.BARDES);
            OnShortcuts();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
        {
            journal.SelectOnglet(LanguageType.ALCHIMISTES);
            OnShortcuts();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
        {
            journal.SelectOnglet(LanguageType.RECLUS);
            OnShortcuts();
        }
    }

    /// <summary>
    /// Manage shortcuts for terminal ongles
    /// </summary>
    public override void CheckTerminalShortcuts()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
        {
            GameController.GetInstance().GetUIController().GetTerminalUI().SelectOnglet(TerminalUI.TerminalOngletType.TRAVEL);
            OnShortcuts();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
        {
            GameController.GetInstance().GetUIController().GetTerminalUI().SelectOnglet(TerminalUI.TerminalOngletType.STATUS);
            OnShortcuts();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
        {
            GameController.GetInstance().GetUIController().GetTerminalUI().SelectOnglet(TerminalUI.TerminalOngletType.LINK);
            OnShortcuts();
        }
    }

    /// <summary>
    /// Is button clicked
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsOnClic()
    {
        return onClick;
    }

    /// <summary>
    /// Get stick direction if available
    /// </summary>
    /// <returns>The direction of the stick</returns>
    public override Vector2 GetStickDirection()
    {
        return Vector2.zero;
    }

    /// <summary>
    /// Get stick force if available
    /// </summary>
    /// <returns>The force of the stick</returns>
    public override float GetStickForce()
    {
        return 0f;
    }

    /// <summary>
    /// Is shortcut to select the previous choice activated
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsShortcutPrev()
    {
        return Input.GetKeyDown(KeyCode.LeftArrow);
    }

    /// <summary>
    /// Is shortcut to select the next choice activated
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsShortcutNext()
    {
        return Input.GetKeyDown(KeyCode.RightArrow);
    }

    /// <summary>
    /// Get the starting inputs according to keyboard
    /// </summary>
    /// <returns>Controller or null</returns>
    public override InputsController GetStartInputsController()
    {
        // Pad input is checked first and wins over keyboard or mouse in the same frame. Either
        // axis past 0.5 counts.
        if (player.GetAnyButtonDown() || Mathf.Abs(player.GetAxis("AxisX")) > 0.5 ||
        Mathf.Abs(player.GetAxis("AxisY")) > 0.5)
            return new PadController(cursors, mainCamera);

        // anyKeyDown also fires for mouse presses, so held mouse buttons are excluded here. A
        // mouse button therefore selects this controller on release, not on press.
        if ((Input.anyKeyDown && !Input.GetMouseButton(0) && !Input.GetMouseButton(1) && !Input.GetMouseButton(2)) ||
            Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2))
            return this;
        // Null means no input chose a controller this frame.
        return null;
    }

    /// <summary>
    /// Try displaying the radar
    /// </summary>
    /// <param name="gameController">Game controller</param>
    /// <param name="playerController">Player controller</param>
    /// <param name="selected">Pad item selected</param>
    /// <param name="onAttack">Is player attacking</param>
    protected override void TryDisplayRadar(GameController gameController, PlayerController playerController,
        AbstractPadInteractive selected, bool onAttack)
    {
        var lockDisplay = false;
        // While attacking, lockDisplay stays false and the radar is hidden whatever the mode.
        if (!onAttack)
        {
            switch (gameController.GetPlateformController().GetOptions().GetRadar())
            {
                // Shown only while middle button or Shift is held. Clearing lockRadar makes a
                // later switch to TOGGLE start hidden.
                case (int)PlaceController.RadarMode.PRESS:
                    lockDisplay = Input.GetMouseButton(2) || Input.GetKey(KeyCode.LeftShift) ||
                                  Input.GetKey(KeyCode.RightShift);
                    lockRadar = false;
                    break;
                case (int)PlaceController.RadarMode.TOGGLE:
                    // Flips only on the press frame, so holding the key does not toggle
                    // repeatedly.
                    if (Input.GetMouseButtonDown(2) || Input.GetKeyDown(KeyCode.LeftShift) ||
                        Input.GetKeyDown(KeyCode.RightShift))
                    {
                        lockRadar = !lockRadar;
                    }
                    lockDisplay = lockRadar;
                    break;
            }
        }
        // Any failed condition, or a radar mode matching neither case, hides the radar on every
        // call.
        if (lockDisplay && gameController.IsInGame() && !IsDragging() && !IsCursorOff() &&
            playerController != null)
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
    /// Virtual keyboard backspace is requested
    /// </summary>
    /// <returns>true if yes</returns>
    public override bool VirtualKeyboardBackspace()
    {
        return false;
    }

    /// <summary>
    /// Virtual keyboard Valid is requested
    /// </summary>
    /// <returns>true if yes</returns>
    public override bool VirtualKeyboardValid()
    {
        // Unlike IsShortcutValid, this stays true every frame Return is held.
        return Input.GetKey(KeyCode.Return);
    }

    /// <summary>
    /// Gets pad stick
    /// </summary>
    /// <returns>Pad stick</returns>
    public override PadStick GetPadStick()
    {
        return null;
    }

    /// <summary>
    /// Check if user is tactile
    /// </summary>
    /// <returns>True if tactile</returns>
    public override bool OnTouch()
    {
        return true;
    }

    /// <summary>
    /// Is open journal activated
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool OnOpenJournalClic()
    {
        return OnUiClic();
    }

    /// <summary>
    /// Is shortcut to select the runes annotation
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsShortcutAnnotation()
    {
        return false;
    }

    /// <summary>
    /// Is shortcut to select the delete rune
    /// </summary>
    /// <returns>true for yes</returns>
    public override bool IsShortcutDeleteRune()
    {
        return false;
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
    /// Try controller switch
    /// </summary>
    /// <param name="oldInputs">Old inputs and in/out new input</param>
    /// <param name="isAnnoatationOpen">Is annotation opened</param>
    /// <param name="force">Force change</param>
    /// <returns>True if a switch occured</returns>
    public override bool TrySwitchControllerType(ref InputsController oldInputs, bool isAnnoatationOpen, bool force)
    {
        var movedAxis = Mathf.Abs(player.GetAxis("AxisX")) > 0.5 || Mathf.Abs(player.GetAxis("AxisY")) > 0.5;
        // Forcing bypasses the stick-centring block so the switch happens in this call.
        if (force)
            blockNextAxis = false;
        // While blocked, the block stays on as long as the stick is held past 0.5. A stick already
        // pushed when this controller took over cannot switch straight back; it must be centred
        // first.
        if (blockNextAxis)
        {
            // Even the frame that lifts the block returns false, so the earliest switch is on a
            // later call.
            blockNextAxis = movedAxis;
            return false;
        }
        if ((player.GetAnyButtonDown()) || movedAxis || force)
        {
            var gameController = GameController.GetInstance();

            // Hover, UI focus and drag state are released before the controller is replaced. This
            // keeps them from staying attached to mouse state that will no longer be refreshed.
            previousInteractive = null;

            if (onUI != null)
            {
                onUI.AutoExit(true);
            }
            onUI = null;

            if (onDrag != null)
            {
                onDrag.QuitDrag(null, null);
            }
            onDrag = null;

            gameController.GetUIController().toolTipUI.ForceExitRune();

            // Written through ref, so the caller receives the new pad controller.
            oldInputs = new PadController(cursors, mainCamera);
            gameController.GetPlateformController().SetCursorVisibility(false);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Check if this version is full version
    /// </summary>
    /// <returns>true if full version</returns>
    public override bool IsShortcutFullVersion()
    {
        return false;
    }
}
