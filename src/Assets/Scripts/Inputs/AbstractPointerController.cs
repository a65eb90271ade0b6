using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// Describe a pointer controller with long clic for drag and drop
public abstract class AbstractPointerController : InputsController
{
	/// <summary>	
    /// Clic time in seconds
    /// </summary>
    protected const float doubleClicTime = 0.3f;

    /// <summary>	
    /// True if the player make a double clic on click
    /// </summary>
    protected bool doubleClic;

    /// <summary>	
    /// Cursors use
    /// </summary>
    protected Cursors cursors;

    /// <summary>	
    /// Previous interactive
    /// </summary>
    protected OverableInteractive previousInteractive;

    /// <summary>	
    /// Current overable ui
    /// </summary>
    protected OverableUI onUI;

    /// <summary>	
    /// Drag able ui we use
    /// </summary>
    protected DragableUI onDrag;

	/// <summary>	
    /// Current cursor type for pointer
    /// </summary>
    private InteractiveCursorType cursorType;

    /// <summary>	
    /// Am I on an item receiver
    /// </summary>
    private bool onItemReceiver;

    /// <summary>	
    /// Need to exit UI
    /// </summary>
    private bool needExitUI;

    /// <summary>
    /// Refresh the inputs
    /// </summary>
    public abstract void RefreshInputs();

    /// <summary>
    /// Ask if the cursor is displayed
    /// </summary>
    /// <returns>true if displayed</returns>
    public abstract bool IsCursorDisplayed();

    /// <summary>
    /// Ask if we can exit the UI
    /// </summary>
    /// <returns>true if we can exit</returns>
    public abstract bool CanQuitUi();

    /// <summary>
    /// Try to display radar on the target
    /// </summary>
    /// <param name="gameController">Game controller</param>
    /// <param name="playerController">Player controller</param>
    /// <param name="selected">Selected element</param>
    /// <param name="onAttack">True if the player is shown as a threat</param>
    protected abstract void TryDisplayRadar(GameController gameController, PlayerController playerController, AbstractPadInteractive selected, bool onAttack);

    /// <summary>
    /// Display the specified cursor
    /// </summary>
    protected abstract void ShowCursor(InteractiveCursorType cursorType, bool displayed);

    /// <summary>
    /// Tell if the player has touch the screen
    /// </summary>
    /// <returns>true if touch the screen</returns>
    public abstract bool OnTouch();

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="newCursors">cursors to use</param>
    /// <param name="newMainCamera">main camera</param>
    public AbstractPointerController(Cursors newCursors, Camera newMainCamera) : base(newMainCamera)
    {
        cursors = newCursors;
        onUI = null;
        cursorType = InteractiveCursorType.MOVE;
        onDrag = null;
        previousInteractive = null;
        onItemReceiver = false;
        needExitUI = false;
        doubleClic = false;
    }

    /// <summary>	
    /// Called every frame
    /// </summary>
    public override void Loop()
	{
        // Inputs are refreshed first so the cursor position and click state used by every raycast
        // below belong to this frame.
        RefreshInputs();

		if (onDrag != null)
		{
			ItemReceiver itemReceiver;
			RaycastHit hit;
			// While dragging, the object under the cursor counts as a drop target only if it has
			// an ItemReceiver that can take an item right now; otherwise the receiver is null.
			if (Physics.Raycast(mainCamera.ScreenPointToRay(GetCursorPosition()), out hit, float.MaxValue, GetClicLayer()))
			{
				itemReceiver = hit.collider.GetComponent(typeof(ItemReceiver)) as ItemReceiver;
                if (itemReceiver != null && !itemReceiver.CanReceiveItem())
                {
                    itemReceiver = null;
                }
            }
			else
			{
				itemReceiver = null;
			}

			// On drag end the drag gets the current UI and receiver, either of which may be null,
			// and onDrag is cleared before OnShortcuts runs.
			if (OnEndDrag())
			{
				onDrag.QuitDrag(onUI, itemReceiver);
				onDrag = null;
                OnShortcuts();
			}
			else
			{
				onDrag.LoopDrag(onUI, itemReceiver);
			}

            // SetCursor reads this flag to choose the ITEM cursor over DROP while a drag is in
            // progress.
            onItemReceiver = itemReceiver != null;
		}
        else
        {
            // Cleared when not dragging so a receiver from an earlier drag cannot change the
            // cursor.
            onItemReceiver = false;
            if (IsCursorDisplayed())
            {
                CheckShortcuts(IsCursorOff());
            }
        }


        // UI hover tracking is skipped while an exit is pending; the exit itself waits until
        // CanQuitUi allows it.
        if (!needExitUI)
        {
            List<RaycastResult> hits = new List<RaycastResult>();
            PointerEventData pointerData = new PointerEventData(EventSystem.current);
            PointableUI pointableUI = null;
            pointerData.position = GetCursorPosition();
            EventSystem.current.RaycastAll(pointerData, hits);

            // The loop stops at the first hit on touch, or at the first hit without a PointableUI
            // (leaving null). A tooltip UI matching the current onUI also stops it and is kept.
            // Any other PointableUI is discarded and the next hit is tried. With no hits the
            // result stays null.
            foreach (RaycastResult r in hits)
            {
                pointableUI = r.gameObject.GetComponentInParent<PointableUI>();
                if (OnTouch() || pointableUI == null)
                {
                    break;
                }
                else if (pointableUI.DisplayToolTip() && onUI != null && pointableUI.GetInstanceId() == onUI.GetInstanceId())
                {
                    break;
                }
                else {
                    pointableUI = null;
                }
            }

            if (onUI == null)
            {
                // A UI is entered only if the cursor is displayed and is either on or forced on by
                // that UI.
                if (pointableUI != null && (pointableUI.ForceCusorOn() || !IsCursorOff()) && IsCursorDisplayed())
                {
                    pointableUI.OnPointerEnter();
                }
            }
            else
            {
                // Nothing suitable under the cursor, so the current UI leaves by itself.
                if (pointableUI == null)
                {
                    onUI.AutoExit(true);
                }
                else if (pointableUI.GetInstanceId() != onUI.GetInstanceId())
                {
                    onUI.AutoExit(true);
                    if (pointableUI != null && (pointableUI.ForceCusorOn() || !IsCursorOff()) && IsCursorDisplayed())
                    {
                        pointableUI.OnPointerEnter();
                    }
                }
            }
        }
        else if (CanQuitUi())
        {
            // onUI is released only here, once CanQuitUi allows it, and only then is the pending
            // exit cleared.
            if (onUI != null)
            {
                onUI.AutoExit(false);
                onUI = null;
            }

            needExitUI = false;
        }
    }

    /// <summary>
    /// Called every frame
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
        // newUI must not be null. Re-entering the same instance does not exit it first.
        if (onUI != null && onUI.GetInstanceId() != newUI.GetInstanceId())
        {
            onUI.AutoExit(false);
        }

        onUI = newUI;
        if (newUI.ForceCusorOn())
        {
            // Storing the type before SetCursor means SetCursor sees no type change, so
            // SetCursorOff gets false as its second argument and the portal hover sound is not
            // played.
            cursorType = newUI.GetCursorType();
            SetCursor(newUI.GetCursorType(), false);
        }
        else if (newUI.IsDisplayed())
        {
            // The cursor stays off only if it was already off and cursorHaveChanged is not set.
            SetCursor(newUI.GetCursorType(), IsCursorOff() && !cursorHaveChanged);
        }

        // Entering any UI cancels an exit requested earlier.
        needExitUI = false;
    }

    /// <summary>
    /// Exit the specified UI
    /// </summary>
    /// <param name="newUI">UI to exit</param>
    public override void ExitUI(OverableUI newUI)
    {
        // Only flags the exit, which Loop or SearchNewSpot performs later. Requests for a UI other
        // than the current one are ignored.
        if (onUI != null && onUI.GetInstanceId() == newUI.GetInstanceId())
        {
            needExitUI = true;
        }
    }

    /// <summary>
    /// Exit all UI
    /// </summary>
    public override void ExitAllUI()
    {
        GameController gameController = GameController.GetInstance();

        if (onUI != null)
        {
            onUI.AutoExit(false);
        }

        onUI = null;
        onDrag = null;

        gameController.GetUIController().toolTipUI.ForceExitRune();        
    }

    /// <summary>
	/// Force the exit drag
	/// </summary>
	public override void ForceExitDrag()
	{
		if(onDrag != null)
		{
			// Null UI and receiver end the drag with no target.
			onDrag.QuitDrag(null, null);
			onDrag = null;
		}
	}

    /// <summary>
    /// Enter the specified DragableUI
    /// </summary>
    /// <param name="newDrag">UI to enter</param>
	public override void EnterDragUI(DragableUI newDrag)
	{
		// newDrag must not be null; it is stored before StartDrag runs.
		onDrag = newDrag;
		onDrag.StartDrag();
	}

    /// <summary>
    /// Ask if the player is dragging an UI
    /// </summary>
    /// <returns>True if dragging</returns>
	public override bool IsDragging()
	{
		return onDrag != null;
	}

    /// <summary>
    /// Called when we need to search a new spot
    /// </summary>
    /// <param name="defaultPosition">Default position</param>
    /// <param name="outCursorType">Type of cursor to use</param>
    /// <param name="newInteractive">New overable interactive</param>
    /// <param name="itemReceiver">ItemReceiver</param>
    /// <returns>Search a walk spot</returns>
    public override AbstractSpot SearchNewSpot(Vector3 defaultPosition, out InteractiveCursorType outCursorType, out OverableInteractive newInteractive, out ItemReceiver itemReceiver)
    {
        GameController gameController = GameController.GetInstance();
        PlayerController playerController = gameController.GetPlayerController();
        // Hover is blocked only when the detection halo reports an attack and the current place
        // does not allow use during an attack.
        bool onAttack = (gameController.GetUIController().detectionHaloUI.IsOnAttack() && !gameController.GetPlaceController().GetCurrentPlace().allowUseOnAttack);
        HumanoidMove humanoid;
        RaycastHit hit;
        bool onCollider;

        // With no player controller nothing is raycast, so the pointer counts as over nothing and
        // the target is defaultPosition.
        if (playerController == null)
        {
            humanoid = null;
            onCollider = false;
            hit = default(RaycastHit);
        }
        else
        {
            humanoid = playerController.GetHumanoid();
            onCollider = Physics.Raycast(mainCamera.ScreenPointToRay(GetCursorPosition()), out hit, float.MaxValue, GetClicLayer());
        }

        AbstractInteractive interactive;
        LookElement lookElement;
        PNJ pnj;
        Vector3 newTarget;
        if (onCollider)
        {
            // While the humanoid is picking, only an AbstractTargetInteractive on the hit collider
            // itself is considered; look elements and NPCs are ignored.
            if (humanoid != null && humanoid.IsPicking())
            {
                lookElement = null;
                pnj = null;
                interactive = hit.collider.GetComponent(typeof(AbstractTargetInteractive)) as AbstractTargetInteractive;
            }
            else
            {
                // A LookElement is searched up the parents, and when found its look interactive
                // replaces the collider's own.
                lookElement = hit.collider.GetComponentInParent(typeof(LookElement)) as LookElement;
                if (lookElement == null)
                {
                    interactive = hit.collider.GetComponent(typeof(AbstractInteractive)) as AbstractInteractive;
                }
                else
                {
                    interactive = lookElement.GetLookInteractive();
                }

                pnj = hit.collider.GetComponentInParent(typeof(PNJ)) as PNJ;
                if (pnj != null)
                {
                    // A followable NPC is replaced by whatever GetEndQueue returns; an NPC that
                    // cannot be followed is ignored.
                    if (pnj.FollowableByPlayer())
                    {
                        pnj = pnj.GetEndQueue();
                    }
                    else
                    {
                        pnj = null;
                    }
                }
            }

            newTarget = hit.point;
        }
        else
        {
            lookElement = null;
            pnj = null;
            interactive = null;
            newTarget = defaultPosition;
        }

        // newInteractive is non-null only on the first frame a usable interactive is hovered.
        // previousInteractive remembers it so later frames over the same instance give null.
        // During a transition or attack both are cleared.
        if (!gameController.GetUIController().cutoffUI.IsOnTransition() && !onAttack)
        {
            if (lookElement == null || IsCursorOff())
            {
                if (interactive != null && (previousInteractive == null || previousInteractive.GetInstanceId() != interactive.GetInstanceId()) && (interactive.CanBeUsed(humanoid) || interactive.CanReceiveItem()))
                {
                    newInteractive = interactive;
                }
                else
                {
                    newInteractive = null;
                }
                previousInteractive = interactive;
            }
            else {
                // With the cursor on, the look element itself is reported once, using the same
                // first-frame rule by instance id.
                if (previousInteractive == null || previousInteractive.GetInstanceId() != lookElement.GetInstanceId())
                {
                    newInteractive = lookElement;
                }
                else
                {
                    newInteractive = null;
                }
                previousInteractive = lookElement;
            }
        }
        else {
            newInteractive = null;
            previousInteractive = null;
        }

        // AutoExit(false) runs every time there is a UI. onUI is dropped only if AutoExit returns
        // true and an exit was requested.
        if (onUI != null && onUI.AutoExit(false))
        {
            if (needExitUI)
            {
                onUI = null;
                needExitUI = false;
            }
        }

        // The look element takes the UI slot only when nothing usable is hovered, or during an
        // attack, and never while dragging.
        if (onUI == null && lookElement != null)
        {
            if (((interactive == null || !interactive.CanBeUsed(humanoid)) || onAttack) && !IsDragging())
            {
                onUI = lookElement;
                lookElement.OnEnter();
            }
        }

        // While dragging, no spot is returned (null), the cursor is DROP and the radar is hidden.
        if (IsDragging())
        {
            outCursorType = InteractiveCursorType.DROP;
            // Clearing previousInteractive lets an interactive that cannot receive the item be
            // reported again once the drag ends.
            if (interactive != null && !interactive.CanReceiveItem())
            {
                newInteractive = null;
                previousInteractive = null;
            }
            itemReceiver = null;
            gameController.GetUIController().radarUI.Hide();
            return null;
        }
        else if (onUI != null)
        {
            // Over a UI the walk spot uses defaultPosition rather than the hit point, so pointing
            // at UI does not target the world behind it.
            AbstractSpot abstractSpot = new WalkSpot(defaultPosition, humanoid, doubleClic, false);
            if (onUI.IsDisplayed())
            {
                outCursorType = onUI.GetCursorType();
            }
            else
            {
                outCursorType = InteractiveCursorType.MOVE;
            }
            itemReceiver = null;
            gameController.GetUIController().radarUI.Hide();
            return abstractSpot;
        }
        else if (pnj == null)
        {
            if (humanoid == null)
            {
                onCollider = false;
            }
            else{
                // This raycast uses decorsLayer and overwrites hit, so portal and walk surface
                // checks read decor colliders, not the click layer.
                onCollider = Physics.Raycast(mainCamera.ScreenPointToRay(GetCursorPosition()), out hit, float.MaxValue, decorsLayer);
            }

            WalkSpot walkSpot;
            if (onCollider)
            {
                Portal portal = hit.collider.GetComponent<Portal>();
                if (portal == null)
                {
                    walkSpot = new WalkSpot(newTarget, hit, humanoid, doubleClic);
                }
                else
                {
                    // Pointing at a portal targets its exit rather than the point hit.
                    walkSpot = new WalkSpot(portal.GetExit(false), humanoid, doubleClic, true);
                }
            }
            else
            {
                walkSpot = new WalkSpot(newTarget, humanoid, doubleClic, true);
            }

            if(interactive == null)
            {
                // With no interactive under the cursor, the walk spot's closed portal interactive,
                // if any, is used instead.
                interactive = walkSpot.GetClosedPortailInteractive();
                outCursorType = walkSpot.GetCursorType();
            }
            else
            {
                outCursorType = interactive.GetCursorType();
            }

            // An interactive that cannot be used, or any attack, falls back to plain walking with
            // the walk spot's cursor.
            if ((interactive == null || !interactive.CanBeUsed(humanoid)) || onAttack)
            {
                outCursorType = walkSpot.GetCursorType();
                if (interactive != null)
                {
                    GameController.GetInstance().targetCursor.Hide();
                }
                itemReceiver = null;
                TryDisplayRadar(gameController, playerController, walkSpot.GetWalkSpotParameters().targetPortal, onAttack);
                return walkSpot;
            }
            else
            {
                AbstractSpot abstractSpot = interactive.GetNewInteractionSpot(humanoid);
                interactive.IsOverMouse();
                GameController.GetInstance().targetCursor.Hide();
                itemReceiver = interactive.GetItemReceiver();
                TryDisplayRadar(gameController, playerController, interactive, onAttack);
                return abstractSpot;
            }
        }
        else
        {
            AbstractSpot abstractSpot = new FollowSpot(pnj, true, 0f, -1f);
            outCursorType = InteractiveCursorType.MOVE;
            gameController.targetCursor.Show(pnj);
            itemReceiver = null;
            TryDisplayRadar(gameController, playerController, null, onAttack);
            return abstractSpot;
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
    /// Set the cursor type
    /// </summary>
    /// <param name="newCursorType">Cursor type to set</param>
    /// <param name="newCursorOff">true if the cursor is Off</param>
    public override void SetCursor(InteractiveCursorType newCursorType, bool newCursorOff)
	{
        GameController gameController = GameController.GetInstance();
        if (onDrag != null)
        {
            // During a drag the cursor is forced on and the requested type is ignored; only
            // onItemReceiver decides ITEM or DROP.
            SetCursorOff(false, true);
            if (onItemReceiver)
            {
                cursorType = InteractiveCursorType.ITEM;
            }
            else
            {
                cursorType = InteractiveCursorType.DROP;
            }
        }
        else 
        {
            // The second argument is true only when the cursor type actually changes.
            SetCursorOff(newCursorOff, cursorType != newCursorType);

            // A hidden cursor falls back to MOVE while the journal is between opened and closed,
            // or during a cutoff transition.
            if (!DisplayCursor() && ((!gameController.GetJournal().IsOpened() && !gameController.GetJournal().IsClosed()) || gameController.GetUIController().cutoffUI.IsOnTransition()))
            {
                cursorType = InteractiveCursorType.MOVE;
            }
            else
            {
                if (newCursorType == InteractiveCursorType.PORTAL_CLOSED || newCursorType == InteractiveCursorType.PORTAL_OPEN)
                {
                    // The hover sound plays only on the change into a portal cursor, not on every
                    // frame spent over it.
                    if (cursorType != newCursorType)
                    {
                        gameController.PlayGlobalSound("Play_world_hover", true);
                    }
                }

                cursorType = newCursorType;
            }

            if (DisplayCursor())
            {
                // BUTTON and RUNES cursors show the CLIC cursor while the click is held.
                if (cursorType == InteractiveCursorType.BUTTON || cursorType == InteractiveCursorType.RUNES)
                {
                    if (IsOnClic())
                    {
                        cursorType = InteractiveCursorType.CLIC;
                    }
                }
            }
        }

        // Without cursors nothing is drawn, but cursorType is still updated.
        if (cursors != null)
        {
            ShowCursor(cursorType, !DisplayCursor());
        }
    }

    /// <summary>
    /// Decide when begin an interaction
    /// </summary>
    public override void Interact()
    {
        if (cursors != null)
        {
            ShowCursor(InteractiveCursorType.MOVE, true);
        }
    }

    /// <summary>	
    /// Get the over UI
    /// </summary>
    /// <returns>Over UI, null if no UI is in action</returns>
    public override OverableUI GetOverUI()
    {
        return onUI;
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
    /// Remove the previous interactive
    /// </summary>
    public override void RemovePreviousInteractive()
    {
        previousInteractive = null;
    }

    /// <summary>	
    /// Ask a move direction
    /// </summary>
    /// <returns>the direction to move</returns>
    public override Vector3 MoveDirection(Vector3 center)
    {
        RaycastHit hit;
        if (Physics.Raycast(mainCamera.ScreenPointToRay(GetCursorPosition()), out hit, float.MaxValue, GetClicLayer()))
        {
            // The result is not normalized; its length is the distance to the hit point. It is
            // zero when nothing is hit.
            return (hit.point - center);
        }
        else
        {
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Ask a raycast pointer
    /// </summary>
    /// <param name="layer">the layer to search</param>
    /// <returns>the closest collider, null if nothing</returns>
    public override Collider PointerRayCast(int layer)
    {
        RaycastHit hit;
        if (Physics.Raycast(mainCamera.ScreenPointToRay(GetCursorPosition()), out hit, float.MaxValue, layer))
        {
            return hit.collider;
        }

        return null;
    }

    /// <summary>	
    /// Ask if the controller forces the time scale
    /// </summary>
    /// <returns>true if the controller forces the time scale</returns>
    public override bool ForceTimeScale()
    {
        return false;
    }

    /// <summary>
    /// Ask if the player open or close the inventory
    /// </summary>
    /// <returns>true if the player open or close the inventory</returns>
    public override bool IsShortcutInventory()
    {
        return false;
    }

    /// <summary>
    /// Check the use item shortcuts
    /// </summary>
    /// <param name="inventory">Inventory</param>
    public override void CheckUseItemShortcuts(Inventory inventory)
    {
    }

    /// <summary>	
    /// Check the in game shortcuts
    /// </summary>
    public override void CheckInGameShortcuts()
    {
    }

    /// <summary>	
    /// Get the controller Type
    /// </summary>
    /// <returns>The controller type</returns>
    public override ControllerType GetControllerType()
    {
        return ControllerType.MOUSE;
    }

    /// <summary>
    /// Called after TimeScale applied
    /// </summary>
    public override void PostLoop()
    {
    }

    /// <summary>	
    /// Get the current item receiver
    /// </summary>
    /// <returns>the current item receiver, null if there are no Item receiver</returns>
    protected override ItemReceiver GetCurrentItemReceiver()
    {
        return null;
    }

    /// <summary>	
    /// Ask to use shift on the virtual keyboard
    /// </summary>
    /// <returns>true if we need to use shift</returns>
    public override bool VirtualKeyboardShift()
    {
        return false;
    }

    /// <summary>	
    /// Ask to use space on the virtual keyboard
    /// </summary>
    /// <returns>true if we need to use space</returns>
    public override bool VirtualKeyboardSpace()
    {
        return false;
    }

    /// <summary>
    /// Tell the controller if the rappel tool tip have to be displayed 
    /// </summary>
    /// <returns>true if the tool tip is displayed</returns>
    public override bool DisplayRappelToolTip()
    {
        return false;
    }

    /// <summary>	
    /// Ask to get the previous caret on the virtual keyboard
    /// </summary>
    /// <returns>true if we need to move to the previous caret</returns>
    public override bool VirtualKeyboardPrevCaret()
    {
        return false;
    }

    /// <summary>
    /// Ask to get the next caret on the virtual keyboard
    /// </summary>
    /// <returns>true if we need to move to the next caret</returns>
    public override bool VirtualKeyboardNextCaret()
    {
        return false;
    }

    /// <summary>	
    /// Get the right axis Y value
    /// </summary>
    /// <returns>the right axis Y value</returns>
    public override float GetRightAxisY()
    {
        return 0;
    }

    /// <summary>
    /// Ask rewired controller Image Id
    /// </summary>
    /// <returns>the image Id</returns>
    public override int GetControllerImageId()
    {
        return 0;
    }
}
