using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Navigation à la manette entre les éléments de la page courante du journal (cases validées, ou runes de la page)
/// </summary>
public class UIPageBrowser : AbstractUIBrowser
{
    private JournalPageBrowsable[] browsables;
    private LanguageType language;
    private int pageId;
    /// <summary>
    /// Index in browsables of the element under the cursor.
    /// </summary>
    private int i;
    private JournalPageBrowsable selectedUI;

    public UIPageBrowser(int newBrowserId, JournalPageBrowsable[] newBrowsables, LanguageType newLanguage, int newPageId) : base(newBrowserId)
    {
        InitBrowser(newBrowsables, newLanguage, newPageId);
    }

    private void InitBrowser(JournalPageBrowsable[] newBrowsables, LanguageType newLanguage, int newPageId)
    {
        browsables = newBrowsables;
        language = newLanguage;
        pageId = newPageId;
        i = 0;
        selectedUI = null;
    }

    public override void ResetPosition(int newI, int newJ)
    {
        // The page is one flat list, so only newI is kept and newJ is ignored. RefreshSelectedUI
        // clamps it later.
        i = newI;
    }

    /// <summary>
    /// Place le curseur sur la case qui vient d'être validée
    /// </summary>
    public void SelectSlot(JournalSlotBoxUI slotBox)
    {
        Journal journal = GameController.GetInstance().GetJournal();

        // QuitBrowser must run before InitBrowser: it needs the old selectedUI to AutoExit it, and
        // InitBrowser sets that to null. Otherwise the old element would stay overed.
        QuitBrowser();
        InitBrowser(journal.GetJournalPageBrowsables(), journal.GetLanguage(), journal.GetJournalLanguageUI(journal.GetLanguage()).GetCurrentPageId());
        // If no element matches the slot's instance id, i stays 0 and the first element is
        // selected.
        for (int j = 0; j < browsables.Length; j++)
        {
            if (browsables[j].GetInstanceId() == slotBox.GetInstanceId())
            {
                i = j;
                break;
            }
        }
        SelectUI();
    }

    public override void RefreshSelectedUI(OverableUI previsouSelectedUI, PadStick padStick, IEnumerable<BulleTradUI> bulles, bool isCursorOff)
    {
        Journal journal = GameController.GetInstance().GetJournal();
        int currentPageId = journal.GetJournalLanguageUI(journal.GetLanguage()).GetCurrentPageId();

        // on a changé de langue ou de page : on reprend les éléments de la nouvelle page
        if (journal.GetLanguage() != language || currentPageId != pageId)
        {
            // As in SelectSlot, the old element is exited before the new list replaces it.
            QuitBrowser();
            InitBrowser(journal.GetJournalPageBrowsables(), journal.GetLanguage(), currentPageId);
        }

        // plus rien à parcourir sur la page : on revient aux clés
        if (browsables == null)
        {
            journal.TrySwapBrowser();
            return;
        }

        //check si on a bougé la position ou mis le mode souris entre les deux
        if (previsouSelectedUI == null || (selectedUI != null && selectedUI.GetInstanceId() != previsouSelectedUI.GetInstanceId()))
        {
            // A null previous UI means mouse mode or nothing overed. Forgetting selectedUI makes
            // SelectUI call OnOver on the current element again instead of comparing with a stale
            // one.
            selectedUI = null;
        }

        // ResetPosition can set any index; this keeps i inside the list.
        i = Mathf.Clamp(i, 0, browsables.Length - 1);

        if (!isCursorOff && padStick.IsOnAction())
        {
            Vector3 currentPos = browsables[i].GetCenter();
            // The cones widen from 45 to 60 to 90 degrees, so an element well aligned with the
            // stick wins over a nearer one further off axis. Within one cone, the nearest wins.
            int nextI = SearchNext(currentPos, padStick.GetAxis(), 45);
            if (nextI < 0)
            {
                nextI = SearchNext(currentPos, padStick.GetAxis(), 60);
            }
            if (nextI < 0)
            {
                nextI = SearchNext(currentPos, padStick.GetAxis(), 90);
            }

            if (nextI >= 0)
            {
                i = nextI;
            }
            else if (padStick.GetPadDirection() == PadStick.PadDirection.RIGHT)
            {
                // les clés sont à droite de la page
                QuitBrowser();
                journal.TrySwapBrowser();
                return;
            }
        }

        SelectUI();
    }

    /// <summary>
    /// Elément le plus proche dans la direction du stick, à moins de maxAngle degrés ; -1 s'il n'y en a pas
    /// </summary>
    private int SearchNext(Vector3 currentPos, Vector2 axis, float maxAngle)
    {
        int nextI = -1;
        float selectDistance = float.MaxValue;

        for (int j = 0; j < browsables.Length; j++)
        {
            if (j != i)
            {
                Vector3 otherPos = browsables[j].GetCenter();
                // Each Vector3 converts to Vector2 by dropping z, so the distance and the angle
                // only use x and y.
                float distance = Vector2.Distance(otherPos, currentPos);
                // The comparison is strict: an element at exactly maxAngle is not taken, even at
                // 90 degrees.
                if (Vector2.Angle(axis, otherPos - currentPos) < maxAngle && distance < selectDistance)
                {
                    nextI = j;
                    selectDistance = distance;
                }
            }
        }
        return nextI;
    }

    /// <summary>
    /// Overs browsables[i] only when it differs from selectedUI, so calling this every frame does
    /// not replay OnOver.
    /// </summary>
    private void SelectUI()
    {
        JournalPageBrowsable currentUI = browsables[i];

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

    public override void QuitBrowser()
    {
        if (selectedUI != null)
        {
            selectedUI.AutoExit(true);
            selectedUI = null;
        }
    }
}
