/*
 * Keeps one rune keyboard per language type and shows at most one of them at a time. Init builds
 * each keyboard by cloning the journal's keyboard for that language and replacing its journal
 * components with terminal ones. Show and Hide drive an Animator through the "Swap" and "Hide"
 * triggers. onAnimation stays set until EndAnimation or HideEnd clears it. Loop reopens the
 * keyboard when it is meant to be open but is not, once the journal is closed. Alternatively, Loop
 * first opens the journal when Hide asked for that.
 */
using UnityEngine;

public class TerminalKeyboardsUI : MonoBehaviour
{
    private TerminalLanguageUI devotLanguage;
    private TerminalLanguageUI guerrierLanguage;
    private TerminalLanguageUI bardeLanguage;
    private TerminalLanguageUI alchimisteLanguage;
    private TerminalLanguageUI reclusLanguage;
    private Animator animator;
    private bool onAnimation;
    /// <summary>
    /// Last requested language. Swap and GetCurrentTerminalLanguage treat any value other than the
    /// four listed cases as the devot keyboard.
    /// </summary>
    private LanguageType currentLanguage;
    /// <summary>
    /// Whether the keyboard is meant to be open. Hide(true) leaves it unchanged, so Loop can bring
    /// the keyboard back after the journal.
    /// </summary>
    private bool isOpened;
    /// <summary>
    /// Set by Hide(true) and consumed by Loop, which opens the journal once before reopening the
    /// keyboard.
    /// </summary>
    private bool needOpenJournal;

    public void Init(Journal journal)
    {
        devotLanguage = CreateTerminalLanguageUI(journal, LanguageType.DEVOTS);
        guerrierLanguage = CreateTerminalLanguageUI(journal, LanguageType.GUERRIERS);
        bardeLanguage = CreateTerminalLanguageUI(journal, LanguageType.BARDES);
        alchimisteLanguage = CreateTerminalLanguageUI(journal, LanguageType.ALCHIMISTES);
        reclusLanguage = CreateTerminalLanguageUI(journal, LanguageType.RECLUS);

        animator = GetComponent<Animator>();
        gameObject.SetActive(false);
        onAnimation = false;
        isOpened = false;
        needOpenJournal = false;
    }

    /// <summary>
    /// Clones the journal keyboard under this transform and adds a TerminalLanguageUI to the clone
    /// with the same grid settings. Each JournalKeyUI is then swapped for a TerminalKeyUI that
    /// reuses its rune image and over objects. Finally the JournalLanguageUI component is destroyed
    /// and the cloned object left inactive.
    /// </summary>
    private TerminalLanguageUI CreateTerminalLanguageUI(Journal journal, LanguageType language)
    {
        JournalLanguageUI journalLanguage = Instantiate(journal.GetJournalLanguageUI(language), transform);
        TerminalLanguageUI terminalLanguage = journalLanguage.gameObject.AddComponent<TerminalLanguageUI>();
        terminalLanguage.language = journalLanguage.language;
        terminalLanguage.keys = new TerminalKeyUI[journalLanguage.keys.Length];
        terminalLanguage.nbRaw = journalLanguage.nbRaw;
        terminalLanguage.nbLine = journalLanguage.nbLine;
        terminalLanguage.firstRawUp = journalLanguage.firstRawUp;
        terminalLanguage.addOnLine2 = journalLanguage.addOnLine2;
        for (int cpt = 0; cpt < terminalLanguage.keys.Length; cpt++)
        {
            JournalKeyUI journalKey = journalLanguage.keys[cpt];
            TerminalKeyUI terminalKey = journalKey.gameObject.AddComponent<TerminalKeyUI>();
            terminalKey.runeImg = journalKey.runeImg;
            terminalKey.over = journalKey.over;
            // Only the JournalKeyUI component is destroyed. The key's GameObject stays and now
            // carries the new TerminalKeyUI.
            Destroy(journalLanguage.keys[cpt]);
            terminalLanguage.keys[cpt] = terminalKey;
        }

        terminalLanguage.Init();
        journalLanguage.gameObject.SetActive(false);
        Destroy(journalLanguage);

        return terminalLanguage;
    }

    public void OnOpen()
    {
        devotLanguage.OnOpen();
        guerrierLanguage.OnOpen();
        bardeLanguage.OnOpen();
        alchimisteLanguage.OnOpen();
        reclusLanguage.OnOpen();
    }

    public void Show(LanguageType language, bool onTerminal)
    {
        Show(language);
        // The Animator's "Terminal" float is 1 on the terminal and 0 elsewhere.
        animator.SetFloat("Terminal", onTerminal ? 1 : 0);
    }

    private void Show(LanguageType language)
    {

        // When the keyboard is closed, it is activated and the language swapped in at once.
        // onAnimation is still set and stays so until EndAnimation.
        if (!gameObject.activeSelf)
        {
            currentLanguage = language;
            onAnimation = true;
            gameObject.SetActive(true);
            Swap();
        }
        else if (currentLanguage != language)
        {
            // When the keyboard is open on another language, Swap is not called here; only the
            // Animator's "Swap" trigger is set. Showing the same language again only sets
            // isOpened.
            currentLanguage = language;
            onAnimation = true;
            animator.SetTrigger("Swap");
        }
        isOpened = true;
    }

    public void Swap()
    {
        switch (currentLanguage)
        {
            case LanguageType.GUERRIERS:
                devotLanguage.Hide();
                guerrierLanguage.Show();
                bardeLanguage.Hide();
                alchimisteLanguage.Hide();
                reclusLanguage.Hide();
                break;
            case LanguageType.BARDES:
                devotLanguage.Hide();
                guerrierLanguage.Hide();
                bardeLanguage.Show();
                alchimisteLanguage.Hide();
                reclusLanguage.Hide();
                break;
            case LanguageType.ALCHIMISTES:
                devotLanguage.Hide();
                guerrierLanguage.Hide();
                bardeLanguage.Hide();
                alchimisteLanguage.Show();
                reclusLanguage.Hide();
                break;
            case LanguageType.RECLUS:
                devotLanguage.Hide();
                guerrierLanguage.Hide();
                bardeLanguage.Hide();
                alchimisteLanguage.Hide();
                reclusLanguage.Show();
                break;
            default:
                devotLanguage.Show();
                guerrierLanguage.Hide();
                bardeLanguage.Hide();
                alchimisteLanguage.Hide();
                reclusLanguage.Hide();
                break;
        }
    }

    public bool IsOnAnimation()
    {
        return onAnimation;
    }

    public bool IsOpen()
    {
        return gameObject.activeSelf;
    }

    public void EndAnimation()
    {
        onAnimation = false;
    }

    /// <summary>
    /// The hide animation starts only if the keyboard is active. With newNeedOpenJournal false,
    /// isOpened is cleared so Loop will not reopen the keyboard.
    /// </summary>
    public void Hide(bool newNeedOpenJournal)
    {
        if (gameObject.activeSelf)
        {
            animator.SetTrigger("Hide");
            onAnimation = true;
        }
        if (newNeedOpenJournal)
        {
            needOpenJournal = true;
        }
        else
        {
            isOpened = false;
        }
    }

    /// <summary>
    /// Every language is hidden and input released before the object is deactivated.
    /// </summary>
    public void HideEnd()
    {
        devotLanguage.Hide();
        guerrierLanguage.Hide();
        bardeLanguage.Hide();
        alchimisteLanguage.Hide();
        reclusLanguage.Hide();

        onAnimation = false;
        gameObject.SetActive(false);
    }

    public void Loop()
    {
        // For example, after Hide(true) and HideEnd, the first Loop with the journal closed opens
        // the journal. When the journal closes again, a later Loop shows currentLanguage again.
        if (isOpened && !IsOpen() && !onAnimation && GameController.GetInstance().GetJournal().IsClosed())
        {
            if (needOpenJournal)
            {
                GameController.GetInstance().GetJournal().AutoOpenJournal();
                needOpenJournal = false;
            }
            else
            {
                Show(currentLanguage);
            }
        }
        // Each language's Loop runs every frame but returns at once unless that keyboard is
        // active.
        devotLanguage.Loop();
        guerrierLanguage.Loop();
        bardeLanguage.Loop();
        alchimisteLanguage.Loop();
        reclusLanguage.Loop();
    }

    public TerminalLanguageUI GetCurrentTerminalLanguage()
    {
        switch (currentLanguage)
        {
            case LanguageType.GUERRIERS:
                return guerrierLanguage;
            case LanguageType.BARDES:
                return bardeLanguage;
            case LanguageType.ALCHIMISTES:
                return alchimisteLanguage;
            case LanguageType.RECLUS:
                return reclusLanguage;
            default:
                return devotLanguage;
        }
    }
}
