/*
 * Pad-driven browser that picks a drop target among journal slot boxes while something is being
 * dragged. It starts on the first empty slot and highlights its current choice through OnOver and
 * AutoExit. The stick moves the choice to the nearest slot inside a cone around the stick
 * direction, widening the cone when nothing is found. TryQuitDrag ends the drag on the chosen box
 * or with no target. The rune shortcut can instead retarget the browser to the journal's current
 * slots.
 */
using UnityEngine;

public class JournalSlotBrowser : AbstractDragBrowser
{
    private DragableUI dragableUI;
    private JournalSlotBoxUI[] slots;

    /// <summary>
    /// Index into slots of the current target. slots must not be empty, because RefreshUI reads
    /// slots[i].
    /// </summary>
    private int i;

    private JournalSlotBoxUI selectedUI;

    private LanguageType languageType;

    public JournalSlotBrowser(DragableUI newDragableUI, JournalSlotBoxUI[] newSlots, LanguageType newLanguageType)
    {
        dragableUI = newDragableUI;
        languageType = newLanguageType;
        InitBrowser(newSlots);
    }

    private void InitBrowser(JournalSlotBoxUI[] newSlots)
    {
        slots = newSlots;

        // Example: for slots that are full, empty, empty, i becomes 1. If every slot is full, i
        // stays 0.
        i = 0;
        for (int j = 0; j < newSlots.Length; j++)
        {
            if (newSlots[j].GetSlotUI().IsEmpty())
            {
                i = j;
                break;
            }
        }

        selectedUI = null;
        RefreshUI();
    }

    public void QuitBrowser()
    {
        if (selectedUI != null)
        {
            selectedUI.AutoExit(true);
            selectedUI = null;
        }
    }

    public void ForceQuit()
    {
        dragableUI.QuitDrag(null, null);
        QuitBrowser();
    }

    public Vector3 GetCursorPosition()
    {
        if(selectedUI == null)
        {
            return dragableUI.GetTransform().position;
        }
        return selectedUI.transform.position;
    }

    public Vector3 MoveDirection(Vector3 center)
    {
        return Vector3.zero;
    }

    public void StartDrag()
    {
        dragableUI.StartDrag();
    }

    public void LoopDrag()
    {
        dragableUI.LoopDrag(null, null);
    }

    public bool TryQuitDrag(bool onAction, bool keepAction, bool onCancel, bool onShortCut)
    {
        bool forceQuit;
        if (onShortCut)
        {
            GameController gameController = GameController.GetInstance();
            Journal journal = GameController.GetInstance().GetJournal();
            // The drag is forced to end if the journal is closed, shows another language, or the
            // main menu is open.
            forceQuit = !journal.IsOpened() || journal.GetLanguage() != languageType || gameController.GetUIController().mainMenu.IsOpen();
            if (!forceQuit)
            {
                // Otherwise the browser rebuilds on the journal's current target slots, and it
                // forces an end when there are none.
                JournalSlotBoxUI[] newSlots = journal.GetTargetJournalSlotBoxUI();
                forceQuit = newSlots == null || newSlots.Length == 0;
                if (!forceQuit)
                {
                    InitBrowser(newSlots);
                    gameController.GetUIController().toolTipUI.ForceExitRune();
                }
            }
        }
        else
        {
            forceQuit = false;
        }
        
        // On a forced end or a cancel, the highlight is cleared first, so the drop below is made
        // with no target.
        if(forceQuit || onCancel)
        {
            if(selectedUI != null)
            {
                selectedUI.AutoExit(true);
                selectedUI = null;
            }
        }
        // Returns true when the drag ended, with the selected box as the target on an action.
        if(forceQuit || onAction || onCancel)
        {
            dragableUI.QuitDrag(selectedUI, null);
            return true;
        }
        return false;
    }

    public void UpdateSelectedInteractive(ref AbstractPadInteractive selected, PadStick padStick, Camera mainCamera, bool isCursorOff)
    {
        if (selectedUI == null)
        {
            // With no selection, for example after QuitBrowser, the slot at i is highlighted
            // again.
            RefreshUI();
        }
        else if (!isCursorOff && padStick.IsOnAction())
        {
            Vector3 currentPos = selectedUI.GetCenter();

            float[] angles = new float[slots.Length];
            float[] distances = new float[slots.Length];

            float selectDistance = float.MaxValue;

            int lastI = i;
            bool found = false;
            for (int j = 0; j < slots.Length; j++)
            {
                if (lastI != j)
                {
                    Vector3 otherPos = slots[j].GetCenter();
                    // Angle between the stick direction and the direction to each slot, in screen
                    // space. Vector2 conversion drops z.
                    angles[j] = Vector2.Angle(padStick.GetAxis(), otherPos - currentPos);
                    distances[j] = Vector2.Distance(otherPos, currentPos);
                    // First pass: nearest slot within 45 degrees. Example: with the stick pointing
                    // right, a slot at 30 degrees and 100 pixels beats one at 10 degrees and 200
                    // pixels.
                    if (angles[j] < 45 && distances[j] < selectDistance)
                    {
                        i = j;
                        found = true;
                        selectDistance = distances[j];
                    }
                }
                else
                {
                    // The current slot is marked -1, so the wider passes skip it.
                    angles[j] = -1;
                    distances[j] = -1;
                }
            }

            if (!found)
            {
                // Reached only when nothing was found, so selectDistance is still MaxValue. The
                // pass widens to 60 degrees, and then to 90 degrees below.
                for (int j = 0; j < slots.Length; j++)
                {
                    if (angles[j] >= 0 && angles[j] < 60 && distances[j] < selectDistance)
                    {
                        i = j;
                        found = true;
                        selectDistance = distances[j];
                    }
                }
            }

            if (!found)
            {
                for (int j = 0; j < slots.Length; j++)
                {
                    if (angles[j] >= 0 && angles[j] < 90 && distances[j] < selectDistance)
                    {
                        i = j;
                        found = true;
                        selectDistance = distances[j];
                    }
                }
            }

            if (found)
            {
                RefreshUI();
            }
        }
    }

    private void RefreshUI()
    {
        JournalSlotBoxUI target = slots[i];
        // The highlight only moves when the target differs, and the old box is exited before the
        // new one is entered.
        if (selectedUI == null)
        {
            target.OnOver();
            selectedUI = target;
        }
        else if(selectedUI.GetInstanceId() != target.GetInstanceId())
        {
            selectedUI.AutoExit(true);
            target.OnOver();
            selectedUI = target;
        }
    }

    public bool AllowShortcut()
    {
        return true;
    }
}
