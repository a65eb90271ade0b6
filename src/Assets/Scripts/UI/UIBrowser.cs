/*
 * Moves a pad selection over a jagged grid of OverableUI, indexed by row i and column j. The
 * constructor and every RefreshSelectedUI call end in SelectUI. SelectUI snaps the position to a
 * non-null, displayed element and hovers it, calling AutoExit on the previous one so that only one
 * element is hovered at a time. RefreshSelectedUI searches the grid in the stick's direction for
 * the nearest displayed element, and QuitBrowser releases the hover.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBrowser : AbstractUIBrowser
{
    /// <summary>
    /// Rows may differ in length and may contain null gaps.
    /// </summary>
    private OverableUI[][] uis;
    private int i;
    private int j;
    /// <summary>
    /// Element currently hovered by this browser, or null.
    /// </summary>
    private OverableUI selectedUI;

    public UIBrowser(int newBrowserId, OverableUI[][] newUis, int initialI, int initialJ) : base(newBrowserId)
    {
        uis = newUis;
        i = initialI;
        j = initialJ;
        selectedUI = null;
        SelectUI();
    }

    /// <summary>
    /// Only moves the position; the hover changes on the next RefreshSelectedUI.
    /// </summary>
    public override void ResetPosition(int newI, int newJ)
    {
        i = newI;
        j = newJ;
    }

    public override void RefreshSelectedUI(OverableUI previsouSelectedUI, PadStick padStick, IEnumerable<BulleTradUI> bulles, bool isCursorOff)
    {
        int minSummedDistance = int.MaxValue;
        int nextI = i;
        int nextJ = j;

        //check si on a bougé la position ou mis le mode souris entre les deux
        if (previsouSelectedUI == null || (selectedUI != null && selectedUI.GetInstanceId() != previsouSelectedUI.GetInstanceId()))
        {
            // Once the selection is forgotten, SelectUI hovers the target again without calling
            // AutoExit on an element this browser no longer hovers.
            selectedUI = null;
        }

        // With the cursor active, no step is taken and SelectUI just re-checks the current cell.
        if (!isCursorOff)
        {
            switch (padStick.GetPadDirection())
            {
                case PadStick.PadDirection.LEFT:
                    // Left scans the columns before j in every row, clipped to each row's length.
                    // Row distance counts double, so staying on the row is preferred: from (1,3),
                    // cell (1,1) scores 2 and cell (0,2) scores 3. Ties keep the first cell found.
                    for (int iProg = 0; iProg < uis.Length; iProg++)
                    {
                        for (int jProg = Mathf.Min(j, uis[iProg].Length) - 1; jProg >= 0; jProg--)
                        {
                            int summedDistance = Mathf.Abs(iProg - i) * 2 + Mathf.Abs(jProg - j);

                            if (summedDistance < minSummedDistance)
                            {
                                if (uis[iProg][jProg] != null && uis[iProg][jProg].IsDisplayed())
                                {
                                    nextI = iProg;
                                    nextJ = jProg;
                                    minSummedDistance = summedDistance;
                                }
                            }
                        }
                    }
                    break;

                case PadStick.PadDirection.RIGHT:
                    // Right mirrors left, scanning the columns after j.
                    for (int iProg = 0; iProg < uis.Length; iProg++)
                    {
                        for (int jProg = j + 1; jProg < uis[iProg].Length; jProg++)
                        {
                            int summedDistance = Mathf.Abs(iProg - i) * 2 + Mathf.Abs(jProg - j);

                            if (summedDistance < minSummedDistance)
                            {
                                if (uis[iProg][jProg] != null && uis[iProg][jProg].IsDisplayed())
                                {
                                    nextI = iProg;
                                    nextJ = jProg;
                                    minSummedDistance = summedDistance;
                                }
                            }
                        }
                    }
                    break;

                case PadStick.PadDirection.UP:
                    // Up scans only the rows above i and doubles the column distance instead, so
                    // the nearest row wins and, within it, the column closest to j.
                    for (int iProg = i - 1; iProg >= 0; iProg--)
                    {
                        for (int jProg = 0; jProg < uis[iProg].Length; jProg++)
                        {
                            int summedDistance = Mathf.Abs(iProg - i) + Mathf.Abs(jProg - j) * 2;

                            if (summedDistance < minSummedDistance)
                            {
                                if (uis[iProg][jProg] != null && uis[iProg][jProg].IsDisplayed())
                                {
                                    nextI = iProg;
                                    nextJ = jProg;
                                    minSummedDistance = summedDistance;
                                }
                            }
                        }
                    }
                    break;

                case PadStick.PadDirection.DOWN:
                    // Down mirrors up over the rows below i.
                    for (int iProg = i + 1; iProg < uis.Length; iProg++)
                    {
                        for (int jProg = 0; jProg < uis[iProg].Length; jProg++)
                        {
                            int summedDistance = Mathf.Abs(iProg - i) + Mathf.Abs(jProg - j) * 2;

                            if (summedDistance < minSummedDistance)
                            {
                                if (uis[iProg][jProg] != null && uis[iProg][jProg].IsDisplayed())
                                {
                                    nextI = iProg;
                                    nextJ = jProg;
                                    minSummedDistance = summedDistance;
                                }
                            }
                        }
                    }
                    break;
            }
        }

        // If no displayed candidate lies in that direction, nextI and nextJ still hold the old
        // position.
        i = nextI;
        j = nextJ;

        SelectUI();
    }

    private void SelectUI()
    {
        // Requires i to index an existing row and j to lie inside it.
        OverableUI currentUI = uis[i][j];

        // on remonte tant qu'on est pas dans le tableau, on évite les résultats nuls
        while (currentUI == null && j > 0)
        {
            j--;
            currentUI = uis[i][j];
        }

        // on descend tant qu'on est pas dans le tableau
        while (currentUI == null && j < uis[i].Length - 1)
        {
            j++;
            currentUI = uis[i][j];
        }

        // normalement plus de null possible

        if (!currentUI.IsDisplayed())
        {
            // si l'ui qu'on a est pas affiché, on recalcule dans l'autre sens
            // on va checker les ui de plus proche en plus lontain, mais seulement les affichés
            // on utilise la distance additionnée, plus petite que la distance en ligne droite.
            // genre si on est en 0,0 et qu'on a un OverableUI en 9,9 ( distance additionné = 18).
            // Pour un autre OverableUI en 10,0 (distance additionnée de 10 et distance réelle 14.1...)

            // on réinit de l'algo pareil à SelectUi
            int summedDistance = int.MaxValue;
            int nextI = i;
            int nextJ = j;

            // Unlike the stick search, this fallback weighs rows and columns equally and scans the
            // whole grid. If nothing is displayed, the position is unchanged and the hidden
            // element is kept.
            for (int iProg = 0; iProg < uis.Length; iProg++)
            {
                for (int jProg = 0; jProg < uis[iProg].Length; jProg++)
                {
                    int summedDistance2 = Mathf.Abs(iProg - i) + Mathf.Abs(jProg - j);
                    if (summedDistance2 < summedDistance && uis[iProg][jProg] != null && uis[iProg][jProg].IsDisplayed())
                    {
                        nextI = iProg;
                        nextJ = jProg;
                        summedDistance = summedDistance2;
                    }
                }
            }

            i = nextI;
            j = nextJ;
            currentUI = uis[i][j];

            //fin de l'algo
        }

        // A displayed target is hovered unless it is already the selection; a hidden one ends the
        // current hover.
        if (currentUI.IsDisplayed())
        {
            if (selectedUI == null)
            {
                currentUI.OnOver();
                selectedUI = currentUI;
            }
            else if (selectedUI.GetInstanceId() != currentUI.GetInstanceId())
            {
                selectedUI.AutoExit(true);
                currentUI.OnOver();
                selectedUI = currentUI;
            }
        }
        else
        {
            if (selectedUI != null)
            {
                selectedUI.AutoExit(true);
                selectedUI = null;
            }
        }
    }

    public override void QuitBrowser()
    {
        // Leaves i and j as they are, so a later refresh resumes from the same cell.
        if (selectedUI != null)
        {
            selectedUI.AutoExit(true);
            selectedUI = null;
        }
    }
}
