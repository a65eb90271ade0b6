/*
 * Relays a language tab's image swap and its animation end to the journal, either refreshing that
 * language's tab image or showing its popup.
 */
using UnityEngine;

public class JournalOngletImageUI : MonoBehaviour
{
    public LanguageType language;

    public void SwitchImg()
    {
        GameController.GetInstance().GetJournal().GetJournalLanguageUI(language).UpdateOngletImg();
    }

    public void EndAnimation()
    {
        GameController.GetInstance().GetJournal().DisplayLanguagePopup(language);
    }
}
