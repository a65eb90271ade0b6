/*
 * Moves a pad selection over a hexagonal grid of OverableUI, stored as rows i and columns j, with
 * every other row or column offset. Negative i values stand for slots outside the grid. In the
 * open journal, -3 is prevRappel, -1 is nextRappel and -2 the bubbles; otherwise -n is the n-th
 * translation bubble. RefreshSelectedUI turns the stick angle into a step and sends steps off the
 * grid to those slots. On a paged grid, leaving on the left asks the journal to swap browsers. The
 * result is hovered through SelectUI, which ends the previous hover.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIHexaBrowser : AbstractUIBrowser
{
    private OverableUI[][] uis;
    private int i;
    private int j;
    /// <summary>
    /// 1 when the first row or column is the shifted one, else 0; diagonal steps compare parity
    /// against it.
    /// </summary>
    private int offsetFlag;
    /// <summary>
    /// True when rows are offset, false when columns are.
    /// </summary>
    private bool offsetRaw;
    private OverableUI selectedUI;
    private bool havePage;

    /// <summary>
    /// Row to return to when stepping back from a bubble to the grid.
    /// </summary>
    private int previousPos;

    public UIHexaBrowser(int newBrowserId, OverableUI[][] newUis, bool newOffsetRaw, bool firstIsOffset, bool newHavePage, int newId) : base(newBrowserId)
    {
        uis = newUis;
        // Only 0 or a slot from -3 to -1 is accepted as the start. The grid is hovered at once
        // only when i is 0 and the grid has rows.
        i = Mathf.Clamp(newId, -3, 0);
        j = 0;
        havePage = newHavePage;
        if (firstIsOffset)
        {
            offsetFlag = 1;
        }
        else
        {
            offsetFlag = 0;
        }

        offsetRaw = newOffsetRaw;
        selectedUI = null;

        if (newUis.Length != 0 && i >= 0)
        {
            SelectUI();
        }

        previousPos = 0;
    }

    public override void ResetPosition(int newI, int newJ)
    {
        i = newI;
        j = newJ;
        previousPos = 0;
    }

    public void ForceBulle(int newId)
    {
        // Only sets the slot; the hover changes on the next refresh.
        i = Mathf.Clamp(newId, -3, -1);
    }

    public void QuitBulle()
    {
        // Leaves the grid position untouched when it is already on the grid.
        if (i < 0)
        {
            i = 0;
            j = 0;
        }
    }

    public int GetBrowserBulleId()
    {
        return i;
    }

    public override void RefreshSelectedUI(OverableUI previsouSelectedUI, PadStick padStick, IEnumerable<BulleTradUI> bulles, bool isCursorOff)
    {
        GameController gameController = GameController.GetInstance();
        int nextI = i;
        int nextJ = j;

        //check si on a bougé la position ou mis le mode souris entre les deux
        if (previsouSelectedUI == null || (selectedUI != null && selectedUI.GetInstanceId() != previsouSelectedUI.GetInstanceId()))
        {
            selectedUI = null;
        }

        // With the cursor active no step is taken, but the code below still re-checks the
        // position.
        if (!isCursorOff)
        {
            switch (padStick.GetPadAngleDirection(offsetRaw))
            {
                case PadStick.PadAngleDirection.UP:
                    nextI--;
                    break;

                case PadStick.PadAngleDirection.DOWN:
                    nextI++;
                    break;

                case PadStick.PadAngleDirection.LEFT:
                    nextJ--;
                    break;

                // With offset rows, a diagonal always changes the row and shifts the column only
                // when the new row's parity matches offsetFlag. With offsetFlag 1, up-left from
                // row 2 to row 1 also moves left, while row 3 to row 2 keeps the column.
                // Column-offset grids swap the roles of i and j. In C# the remainder of a negative
                // number is negative, so -1 % 2 matches neither parity and a step to row -1 keeps
                // the column.
                case PadStick.PadAngleDirection.LEFT_UP:
                    if (offsetRaw)
                    {
                        nextI--;
                        if ((nextI % 2) != offsetFlag)
                        {
                            break;
                        }

                        nextJ--;
                    }
                    else
                    {
                        nextJ--;
                        if ((nextJ % 2) != offsetFlag)
                        {
                            break;
                        }

                        nextI--;
                    }

                    break;

                case PadStick.PadAngleDirection.LEFT_DOWN:
                    if (offsetRaw)
                    {
                        nextI++;
                        if ((nextI % 2) != offsetFlag)
                        {
                            break;
                        }

                        nextJ--;
                    }
                    else
                    {
                        nextJ--;
                        if ((nextJ % 2) != (1 - offsetFlag))
                        {
                            break;
                        }

                        nextI++;
                    }

                    break;

                case PadStick.PadAngleDirection.RIGHT:
                    nextJ++;
                    break;

                case PadStick.PadAngleDirection.RIGHT_UP:
                    if (offsetRaw)
                    {
                        nextI--;
                        if ((nextI % 2) != (1 - offsetFlag))
                        {
                            break;
                        }

                        nextJ++;
                    }
                    else
                    {
                        nextJ++;
                        if ((nextJ % 2) != offsetFlag)
                        {
                            break;
                        }

                        nextI--;
                    }

                    break;

                // Written as a positive test, but it follows the same parity rule as the other
                // diagonals.
                case PadStick.PadAngleDirection.RIGHT_DOWN:
                    if (offsetRaw)
                    {
                        nextI++;
                        if ((nextI % 2) == (1 - offsetFlag))
                        {
                            nextJ++;
                        }
                    }
                    else
                    {
                        nextJ++;
                        if ((nextJ % 2) == (1 - offsetFlag))
                        {
                            nextI++;
                        }
                    }

                    break;
            }
        }

        // Without pages, bubbles sit left of the grid. Stepping left off column 0 saves the row
        // and goes to the index the terminal link gives. Stepping up from row 0 stays on row 0.
        // Stepping right from a bubble returns to the saved row at column 0. Any other step from a
        // bubble toward a non-negative row stays on slot -1.
        if (havePage == false && bulles != null)
        {
            if (nextJ < 0 && i >= 0)
            {
                previousPos = i;
                nextI = gameController.GetUIController().GetTerminalUI().terminalLinkUI.GetBulleToSelect();
            }
            else if (nextI < 0 && i >= 0)
            {
                nextI = 0;
            }
            else if (nextI < 0 && nextJ > 0)
            {
                nextI = previousPos;
                nextJ = 0;
            }
            else if (i < 0 && nextI >= 0)
            {
                nextI = -1;
            }
        }


        // On a paged grid, leaving column 0 to the left hands control to the journal. If the
        // journal refuses, the previous selection is kept and nothing moves; if it accepts, this
        // browser does nothing more on this call.
        if (havePage && nextJ < 0 && nextI >= 0)
        {
            if (!gameController.GetJournal().TrySwapBrowser())
            {
                selectedUI = previsouSelectedUI;
                return;
            }
        }
        else
        {
            if (nextI < 0 || uis.Length == 0)
            {
                Journal journal = gameController.GetJournal();
                // With the journal open and nextRappel shown, the slot is clamped to -3..-1.
                if (journal.IsOpened() && journal.nextRappel.gameObject.activeSelf)
                {
                    i = Mathf.Clamp(nextI, -3, -1);

                    switch (i)
                    {
                        case -3:
                            SelectUI(journal.prevRappel);
                            break;

                        case -1:
                            SelectUI(journal.nextRappel);
                            break;

                        default:
                            bool hasBulle = false;

                            // Every bubble is hovered in turn, so the last one stays selected, and
                            // the hover sound plays for each bubble that differs from the previous
                            // selection. With no bubble, nextI 0 sends the selection back to the
                            // grid below.
                            if (bulles != null)
                            {
                                foreach (BulleTradUI bulle in bulles)
                                {
                                    if (previsouSelectedUI == null || previsouSelectedUI.GetInstanceId() != bulle.GetInstanceId())
                                    {
                                        gameController.PlayGlobalSound("Play_world_hover", false);
                                    }

                                    SelectUI(bulle);
                                    hasBulle = true;
                                }
                            }

                            if (!hasBulle)
                            {
                                nextI = 0;
                            }

                            break;
                    }
                }
                else
                {
                    // Picks a bubble by position. Bubbles are counted from 1, nulls included, and
                    // the last non-null one whose count is at most |nextI| wins. For example,
                    // nextI -2 with three bubbles selects the second and sets i to -2; with nextI
                    // at 0 or above, the last non-null bubble wins.
                    BulleTradUI bulleToSelect = null;
                    int deltaI = 1;

                    if (bulles != null)
                    {
                        foreach (BulleTradUI bulle in bulles)
                        {
                            if (bulle != null)
                            {
                                if (deltaI <= Mathf.Abs(nextI) || nextI >= 0)
                                {
                                    bulleToSelect = bulle;
                                    i = -deltaI;
                                }
                            }

                            deltaI++;
                        }
                    }

                    if (bulleToSelect == null)
                    {
                        nextI = 0;
                    }
                    else
                    {
                        if (previsouSelectedUI == null || previsouSelectedUI.GetInstanceId() != bulleToSelect.GetInstanceId())
                        {
                            gameController.PlayGlobalSound("Play_world_hover", false);
                        }

                        SelectUI(bulleToSelect);
                    }
                }
            }

            // The target is clamped into the grid and the move is kept only if that cell is
            // non-null; SelectUI then hovers the resulting cell.
            if (nextI >= 0 && uis.Length != 0)
            {
                nextI = Mathf.Clamp(nextI, 0, uis.Length - 1);
                nextJ = Mathf.Clamp(nextJ, 0, uis[nextI].Length - 1);

                if (uis[nextI][nextJ] != null)
                {
                    i = nextI;
                    j = nextJ;
                }

                SelectUI();
            }
        }
    }

    private void SelectUI()
    {
        // Requires i and j inside the grid. A null cell falls back to the first non-null cell in
        // row order, and an all-null grid leaves the selection unchanged.
        OverableUI currentUI = uis[i][j];

        if (currentUI == null)
        {
            for (int iProg = 0; iProg < uis.Length; iProg++)
            {
                for (int jProg = 0; jProg < uis[iProg].Length; jProg++)
                {
                    if (uis[iProg][jProg] != null)
                    {
                        i = iProg;
                        j = jProg;
                        currentUI = uis[i][j];
                        break;
                    }
                }

                if (currentUI != null)
                {
                    break;
                }
            }
        }

        SelectUI(currentUI);
    }

    private void SelectUI(OverableUI newUI)
    {
        // A null target is ignored rather than clearing the hover, and the same instance is never
        // hovered twice in a row.
        if (newUI != null)
        {
            if (selectedUI == null)
            {
                newUI.OnOver();
                selectedUI = newUI;
            }
            else if (selectedUI.GetInstanceId() != newUI.GetInstanceId())
            {
                selectedUI.AutoExit(true);
                newUI.OnOver();
                selectedUI = newUI;
            }
        }
    }

    public override void QuitBrowser()
    {
        if (selectedUI != null)
        {
            selectedUI.AutoExit(true);
            selectedUI = null;
        }
    }

    public RuneData GetCurrentRune()
    {
        // This is an exact type check, so subclasses of JournalKeyUI yield null.
        if (selectedUI == null || !selectedUI.GetType().Equals(typeof(JournalKeyUI)))
        {
            return null;
        }

        return ((JournalKeyUI)selectedUI).GetRuneData();
    }
}
