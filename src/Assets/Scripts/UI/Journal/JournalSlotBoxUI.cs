/*
 * Screen-space overlay placed over one journal slot; it handles hover, tooltips and dragging for
 * that slot. Show binds it to a JournalSlotUI, moves it to the slot's screen position and borrows
 * the slot's animator as its hover visual. Loop then drives the hover roll, opens the tooltip once
 * per hover, and sets the assigned-rune tint and the inscription illustration. Dragging goes
 * through the input controller: CheckClick enters drag mode, StartDrag shows the journal's keyDrag
 * with the slot's rune, and QuitDrag moves the rune to another box or clears the slot. Touch input
 * takes a separate path in CheckClick.
 */
using UnityEngine;
using static InputsController;

public class JournalSlotBoxUI : RollButtonUI, DragableUI, AbstractRuneTip, JournalPageBrowsable
{
    /// <summary>
    /// Set by Show. Most members dereference it, so Show must run before Loop, CanOver or the drag
    /// calls.
    /// </summary>
    private JournalSlotUI slotUI;

    public void Show(JournalSlotUI newSlotUI)
    {
        slotUI = newSlotUI;

        gameObject.SetActive(true);
        // The previously borrowed slot animator is switched off before it is replaced, so the old
        // slot's highlight does not stay visible.
        if (over != null)
        {
            over.gameObject.SetActive(false);
        }
        // The box lives in screen space, so the slot's world position is projected through the
        // game camera.
        transform.position = GameController.GetInstance().GetCameraController().GetCamera().WorldToScreenPoint(slotUI.transform.position);
        over = slotUI.overAnimator;
        InitRoll();
    }

    public void Loop()
    {
        if (gameObject.activeSelf)
        {
            GameController controller = GameController.GetInstance();

            // True when the slot has an inscription rune and the input is not a mouse. This gates
            // the inscription tooltip fallback and the illustration below.
            bool rune = slotUI.lookRunes != null && controller.GetInputsController().GetControllerType() != ControllerType.MOUSE;

            // The hover roll only runs while hovering is allowed. A hover left over from an
            // earlier state is ended with ForceOverOut.
            if (CanOver())
            {
                LoopRoll();
            }
            else if (isOver)
            {
                ForceOverOut();
            }
            // tipDisplayed makes the tooltip open once per hover. A validated rune shows this
            // box's own tooltip; otherwise pad users get the inscription's tooltip.
            if (isOn && !tipDisplayed)
            {
                RuneData runeData = slotUI.GetRuneData();
                if (runeData != null && runeData.GetState() == RuneStateData.VALIDATED)
                {
                    controller.GetUIController().toolTipUI.EnterRune(this);
                    controller.GetInputsController().EnterUI(this);
                    tipDisplayed = true;
                }
                else if (rune)
                {
                    controller.GetUIController().toolTipUI.EnterRune(slotUI.lookRunes);
                    controller.GetInputsController().EnterUI(this);
                    tipDisplayed = true;
                }
            }

            // With a pad, hovering a slot that is not validated makes the assigned rune image
            // fully transparent. In every other case it is drawn black.
            if (controller.GetInputsController().GetControllerType() != ControllerType.MOUSE && isOn && (slotUI == null || !slotUI.IsValid()))
            {
                slotUI.runeAssignImg.color = new Color(0, 0, 0, 0);
            }
            else
            {
                slotUI.runeAssignImg.color = Color.black;
            }

            if(rune)
            {
                // The illustration follows this box's hover only while the inscription rune is not
                // hovered itself, so its own OnEnter state is not overridden.
                if (!slotUI.lookRunes.IsOn())
                {
                    slotUI.lookRunes.illustration.gameObject.SetActive(isOn);
                }
            }
        }
    }

    public void Hide()
    {
        GameController controller = GameController.GetInstance();
        // Undoes what Loop may have registered: the tooltip, the input registration and the
        // illustration.
        controller.GetUIController().toolTipUI.ExitRune(this);
        controller.GetInputsController().ExitUI(this);
        if (slotUI != null && slotUI.lookRunes != null)
        {
            slotUI.lookRunes.illustration.gameObject.SetActive(false);
        }
        gameObject.SetActive(false);
    }

    public override bool CanOver()
    {
        RuneData runeData = slotUI.GetRuneData();
        InputsController inputsController = GameController.GetInstance().GetInputsController();
        // Never hoverable on the exact TouchController type. Otherwise it is hoverable during any
        // drag, or when the slot holds a rune in the ASSIGNATED state.
        return !(inputsController.GetType().Equals(typeof(TouchController))) && ((inputsController.IsDragging() || (runeData != null && runeData.GetState() == RuneStateData.ASSIGNATED)));
    }

    public override InteractiveCursorType GetCursorType()
    {
        // DRAG cursor for a slot with a rune that is not validated, unless the journal is waiting
        // on its validation animation. Empty and validated slots get MOVE.
        if (slotUI.GetRuneData() != null && slotUI.GetRuneData().GetState() != RuneStateData.VALIDATED && !GameController.GetInstance().GetJournal().WaitValidAnimation())
        {
            return InteractiveCursorType.DRAG;
        }
        else
        {
            return InteractiveCursorType.MOVE;
        }
    }

    public override AbstractRuneTip GetRuneTip()
    {
        // Priority order: no tip without a slot, this box for a validated slot, then the
        // inscription rune for pad users.
        if(slotUI == null)
        {
            return null;
        }
        else if(slotUI.IsValid())
        {
            return this;
        }
        else if(slotUI.lookRunes != null && GameController.GetInstance().GetInputsController().GetControllerType() != ControllerType.MOUSE)
        {
            return slotUI.lookRunes;
        }
        return null;
    }

    public string GetTranslation(I18nType type)
    {
        RuneData data = slotUI.GetRuneData();
        if(data == null)
        {
            return null;
        }
        return data.GetTranslation(type);
    }

    public override bool IsDisplayed()
    {
        InputsController controller = GameController.GetInstance().GetInputsController();
        // During a drag, every slot that is not validated is a drop target, empty ones included.
        // Touch input always shows the box. Otherwise only assigned or validated slots are
        // displayed.
        if (controller.IsDragging())
        {
            return !IsValidated();
        }
        else if (controller.GetType().Equals(typeof(TouchController)))
        {
            return true;
        }
        return slotUI != null && slotUI.GetRuneData() != null && (slotUI.GetRuneData().GetState() == RuneStateData.ASSIGNATED || slotUI.IsValid());
    }

    public bool IsValidated()
    {
        return slotUI != null && slotUI.GetRuneData() != null && slotUI.GetRuneData().GetState() == RuneStateData.VALIDATED;
    }

    public override void CheckClick()
    {
        InputsController controller = GameController.GetInstance().GetInputsController();
        if(controller.GetType().Equals(typeof(TouchController)))
        {
            // On touch, the key rune touched just before this box is dropped onto it. The delete
            // shortcut clears the slot unless its rune is validated.
            if (((TouchController)controller).OnTouch())
            {
                OverableUI previous = controller.GetPreviousOverUI();
                if (previous != null && previous.GetType().Equals(typeof(JournalKeyUI)))
                {
                    ((JournalKeyUI)previous).QuitDrag(this, null);
                }
            }
            else if (controller.IsShortcutDeleteRune())
            {
                if(!IsValidated())
                {
                    QuitDrag(null, null);
                }
            }
        }
        else if (controller.OnStartDrag())
        {
            // Validated slots never start a drag, so their runes stay in place.
            if(!IsValidated())
            {
                controller.EnterDragUI(this);
            }
        }
    }

    public void StartDrag()
    {
        if (slotUI != null)
        {
            RuneData runeData = slotUI.GetRuneData();
            if (runeData != null)
            {
                GameController.GetInstance().GetJournal().keyDrag.Show(runeData, transform.position, true);
            }
        }
    }

    public void LoopDrag(OverableUI targetUI, ItemReceiver targetItemReceiver)
    {
        GameController.GetInstance().GetJournal().keyDrag.Loop(true);
    }

    public void QuitDrag(OverableUI targetUI, ItemReceiver targetItemReceiver)
    {
        // Dropped on a validated box: the source is cleared and its key is released. Dropped on
        // another box: the target takes the rune (Select releases the target's previous rune), and
        // the source is cleared without releasing the key, because that key now belongs to the
        // target. Dropping on the same box skips the clear; there Select was a no-op because the
        // rune id is unchanged.
        if (targetUI != null && targetUI.GetType() == typeof(JournalSlotBoxUI))
        {
            JournalSlotBoxUI target = (JournalSlotBoxUI)targetUI;
            if (target.IsValidated())
            {
                slotUI.Unselect(true);
            }
            else
            {
                target.GetSlotUI().Select(slotUI.GetRuneData(), true);
                GameController.GetInstance().PlayGlobalSound("Play_runes_slot", false);
                if (GetInstanceId() != target.GetInstanceId())
                {
                    slotUI.Unselect(false);
                }
            }
        }
        else
        {
            // Dropped anywhere else or with no target: the slot is cleared and its key is
            // released.
            slotUI.Unselect(true);
            GameController.GetInstance().PlayGlobalSound("Play_journal_runes_unslot", false);
        }
        // The drag ghost is hidden on every path.
        GameController.GetInstance().GetJournal().keyDrag.Hide();
    }

    public JournalSlotUI GetSlotUI()
    {
        return slotUI;
    }

    public int[] GetRunes()
    {
        RuneData runeData = slotUI.GetRuneData();
        if (runeData != null)
        {
            // Only a single rune id, or an empty array for an empty slot.
            return new int[] { runeData.GetId() };
        }
        else
        {
            return new int[] { };
        }
    }

    public LanguageData GetLanguage()
    {
        GameController gameController = GameController.GetInstance();
        return gameController.GetLanguageController().GetLanguageData(gameController.GetJournal().GetLanguage());
    }

    public LanguageType GetLanguageType()
    {
        return GameController.GetInstance().GetJournal().GetLanguage();
    }

    public Vector3 GetPosition()
    {
        // Raised by 5 pixels at 1080 lines of height and scaled with it. At a height of 2160 the
        // offset is 10 pixels.
        return transform.position + Vector3.up * 5 * Screen.height / 1080f;
    }

    public override bool ForceCusorOn()
    { return true; }

    public override string GetOverSoundEvent()
    {
        return "Play_generic_hover";
    }

    public bool IsKeyRune()
    {
        return true;
    }

    public AbstractDragBrowser GetOnDragBrowser()
    {
        return null;
    }

    public Transform GetTransform()
    {
        return transform;
    }

    public void OnEnter()
    { }

    public Vector3 GetCenter()
    {
        return GetPosition();
    }

    public SpeechLine GetSpeechLine()
    { return null; }

    /// <summary>
    /// Only validated slots show a tooltip.
    /// </summary>
    public override bool DisplayToolTip()
    { return slotUI != null && slotUI.IsValid(); }
}
