/*
 * Moves a gamepad selection between rune slots on screen by stick direction. The constructor
 * starts on the topmost slot. RefreshSelectedUI drops the selection while the cursor is off or a
 * drag runs, and it reselects slot i when nothing is selected. On a stick push it picks the
 * nearest slot in the pushed direction. RefreshUI performs the switch by exiting the old slot and
 * entering the new one, while ClearUI forgets the selection without exiting it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SurvivorCircleBrowser : AbstractUIBrowser
{
    /// <summary>
    /// Slots are kept in the caller's order. i indexes this array for the selected or last selected
    /// slot.
    /// </summary>
    private ScreenPositionUI[] slots;

    private int i;
    private ScreenPositionUI selectedUI;

    public SurvivorCircleBrowser(ScreenPositionUI[] newSlots, int newBrowserId) : base(newBrowserId)
    {
        this.slots = newSlots;
        this.ResetPosition(0, 0);
    }

    public override void QuitBrowser()
    {
        if(this.selectedUI != null)
        {
            this.selectedUI.AutoExit(true);
            this.selectedUI = null;
        }
    }

    public override void RefreshSelectedUI(OverableUI previsouSelectedUI, PadStick padStick, IEnumerable<BulleTradUI> bulles, bool isCursorOff)
    {
        // Dropping the reference without AutoExit means the next refresh with the cursor on
        // re-enters slot i from scratch.
        if (isCursorOff || GameController.GetInstance().GetInputsController().IsDragging())
        {
            this.selectedUI = null;
            return;
        }

        if (this.selectedUI == null)
        {
            this.RefreshUI();
        }
        else if (padStick.IsOnAction())
        {
            //the position of the currently selected UI, which I've called "Center" for better overview
            Vector3 centerPosition = this.selectedUI.GetPosition();

            //array of the distances between center and all other ui.
            float[] distances = new float[this.slots.Length];
            //array of the angle between last input direction and all other ui
            float[] angles = new float[this.slots.Length];

            //the closest we've found so far.
            float closestSeen = float.MaxValue;

            // The loop writes this.i as it finds candidates, so the starting index is kept here to
            // skip the current slot in every pass.
            int nextI = this.i;
            bool foundOne = false;

            for(int i = 0; i < this.slots.Length; i++)
            {
                //don't include the currently selected UI in consideraton
                if (nextI != i)
                {
                    Vector3 buttonPosition = this.slots[i].GetPosition();
                    //fill angle array
                    angles[i] = Vector2.Angle(padStick.GetAxis(), buttonPosition - centerPosition);
                    //Fill distance array
                    distances[i] = Vector2.Distance(buttonPosition, centerPosition);

                        // Three widening cones are tried in turn, 45, 60 and 90 degrees, and the
                        // nearest slot in the first cone with any match wins. Example: with the
                        // stick pushed right, slot A at 50 degrees and 80 px and slot B at 30
                        // degrees and 200 px, B wins in the first pass even though A is closer.
                        // Without B, A wins in the second pass.
                        if(angles[i] < 45)
                        {
                            if(distances[i] < closestSeen)
                            {
                                this.i = i;
                                foundOne = true;
                                closestSeen = distances[i];
                            }
                        }
                }
                else
                {
                    // A negative angle marks the current slot, so the later passes' angles[i] >= 0
                    // test skips it.
                    angles[i] = -1;
                    distances[i] = -1;
                }
            }

            // closestSeen is still MaxValue here because the previous pass found nothing.
            if (!foundOne)
            {
                for (int i = 0; i < this.slots.Length; i++)
                {
                    if(angles[i] >= 0 && angles[i] < 60)
                    {
                        if (distances[i] < closestSeen)
                        {
                            this.i = i;
                            foundOne = true;
                            closestSeen = distances[i];
                        }
                    }
                }
            }

            if (!foundOne)
            {
                for (int i = 0; i < this.slots.Length; i++)
                {
                    if (angles[i] >= 0 && angles[i] < 90)
                    {
                        if (distances[i] < closestSeen)
                        {
                            this.i = i;
                            foundOne = true;
                            closestSeen = distances[i];
                        }
                    }
                }
            }
            
            // With nothing within 90 degrees, the selection stays where it is.
            if(foundOne)
            {
                this.RefreshUI();
            }
        }
    }

    private void RefreshUI()
    {
        ScreenPositionUI newSelected = this.slots[this.i];

        if (this.selectedUI == null)
        {
            newSelected.OnPadEnter();
            this.selectedUI = newSelected;
        }
        else if(this.selectedUI.GetInstanceId() != newSelected.GetInstanceId())
        {
            this.selectedUI.AutoExit(true);
            newSelected.OnPadEnter();
            this.selectedUI = newSelected;
        }
    }

    public void ClearUI()
    {
        this.selectedUI = null;
    }

    public override void ResetPosition(int newI, int newJ)
    {
        // newI and newJ are not read. The start is always the slot highest on screen, with ties
        // going to the earliest index.
        float maxY = float.MinValue;
        this.i = 0;
        for(int n = 0; n < slots.Length; n ++)
        {
            float y = this.slots[n].GetPosition().y;
            if (y > maxY)
            {
                this.i = n;
                maxY = y;
            }
        }
        
        // clamp it to not be out of bounds
        this.i = Mathf.Clamp(this.i, 0, this.slots.Length - 1);

        // Cleared first so RefreshUI enters the chosen slot without exiting a previous one.
        this.selectedUI = null;

        this.RefreshUI();
    }
}
