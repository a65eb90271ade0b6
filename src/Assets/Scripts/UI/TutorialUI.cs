/*
 * Picks and shows at most one of six overlay tutorial elements from a state machine. Init
 * translates every element, starts in NO_JOURNAL and hides them all. Resume recomputes the state
 * from journal and language progress or, without a journal, from the inventory. Loop hides
 * everything while the annotation UI or virtual keyboard is up; otherwise it shows the element for
 * the current state when none is open, then ticks all six elements. OnPageValid advances the
 * waiting step, and the AFTER_FIRST_VALID and LINKED states show once and then move to END.
 */
using System;
using UnityEngine;

/**
 * Tutorial affichés en overlay sur l'écran
 */
[Serializable]
public class TutorialUI
{

    private TutorialState state;
    public TutorialElementUI noJournalTuto;
    public TutorialElementUI waitFirstValidTuto;
    public TutorialElementUI afterFirstValidTuto;
    public TutorialElementUI linkedTuto;
    public TutorialElementUI inventoryTuto;
    public TutorialElementUI combineTuto;
    public Sprite[] buttonsAction;
    public Sprite[] buttonsCancel;
    public Sprite[] buttonsJournal;
    public Sprite[] buttonsInventory;
    public Sprite[] buttonsClues;
    /// <summary>
    /// Set when Loop hides tutorials because of the annotation UI or virtual keyboard; PlaySound
    /// consumes it to skip exactly one sound.
    /// </summary>
    private bool skipNextSound;

    public enum TutorialState
    {
        NO_JOURNAL,
        HAS_ANNOTATION,
        WAIT_FIRST_VALID,
        AFTER_FIRST_VALID,
        INVENTORY,
        COMBINE,
        LINKED,
        END
    }

    /**
     * Initialise les tutoriels mais pas encore affiché
     */
    public void Init()
    {
        AbstractPlateform plateformController = GameController.GetInstance().GetPlateformController();
        I18nType newI18n = plateformController.GetOptions().i18n;
        I18nPlateformType i18nPlateformType = plateformController.GetI18nPlateformType();

        noJournalTuto.Init(newI18n, i18nPlateformType);
        waitFirstValidTuto.Init(newI18n, i18nPlateformType);
        afterFirstValidTuto.Init(newI18n, i18nPlateformType);
        linkedTuto.Init(newI18n, i18nPlateformType);
        inventoryTuto.Init(newI18n, i18nPlateformType);
        combineTuto.Init(newI18n, i18nPlateformType);
        state = TutorialState.NO_JOURNAL;
        skipNextSound = false;
        // All elements start hidden; Loop shows the first one on a later frame.
        Hide();
    }

	public void Resume(Journal journal)
	{
        GameController gameController = GameController.GetInstance();
        AbstractPlateform plateformController = gameController.GetPlateformController();
        skipNextSound = false;
		if(journal != null)
		{
            LanguageController languageController = gameController.GetLanguageController();
            // Branches are checked in order and the first match wins, so an unvalidated linked
            // page takes priority over a fully validated journal.
            if (journal.IsOnLinkedPage() && !languageController.HasValidatedLinkedRunes()) // Si le journal n'est pas encore validé  ET qu'il est sur page validée
            {
                state = TutorialState.LINKED;
            }
			else if(languageController.HasValidatedRunes()) // Si le journal est entièrement validé
			{
				state = TutorialState.END;
			}
			else if(languageController.HasAvailablePage() && (state == TutorialState.NO_JOURNAL || state == TutorialState.HAS_ANNOTATION)) // S'il y a une page disponible
			{
				state = TutorialState.WAIT_FIRST_VALID;
			}
			else if(state == TutorialState.INVENTORY) // Si l'inventory à fait perdre le tutoriel
			{
				state = TutorialState.END;
			}
		}
		else
        {
            UIController uIController = gameController.GetUIController();
            // Without a journal the previous state is overridden. If the cellar key would show for
            // the current place, the state is COMBINE when an item receiver exists and INVENTORY
            // otherwise; if not, it is END.
            if (uIController.inventoryUI.GetItem(ItemType.CELLAR_KEY).DisplayOnInventory(gameController.GetPlaceController().GetCurrentPlace()))
            {
                if (gameController.GetInventory().HasItemReceiver())
                {
                    state = TutorialState.COMBINE;
                }
                else
                {
                    state = TutorialState.INVENTORY;
                }
            }
            else
            {
                state = TutorialState.END;
            }
        }
        // END shows nothing, so translation is skipped in that case.
        if (state != TutorialState.END)
        {
            Translate(plateformController.GetOptions().i18n, plateformController.GetI18nPlateformType());   // On ne met à jour que le message actuel
        }
        // Always hidden here, whatever the new state; Loop shows the matching element later.
        Hide();
    }

	/**
	 * Change la langue
	 */
	public void Translate(I18nType i18n, I18nPlateformType i18nPlateformType)
	{
		noJournalTuto.Translate(i18n, i18nPlateformType);
		waitFirstValidTuto.Translate(i18n, i18nPlateformType);
		afterFirstValidTuto.Translate(i18n, i18nPlateformType);
        inventoryTuto.Translate(i18n, i18nPlateformType);
        combineTuto.Translate(i18n, i18nPlateformType);
        linkedTuto.Translate(i18n, i18nPlateformType);
    }

    /**
	 * Boucle du tuto
	 */
    public void Loop(Journal journal)
    {
        GameController gameController = GameController.GetInstance();
        // Hidden on every frame while either condition holds, so the element reappears once both
        // clear.
        if (gameController.GetUIController().annotationUI.IsOpen() ||  gameController.GetPlateformController().IsOnVirtualKeyboard()) // Interdit si le post it est ouvert ou si le clavier est à l'écran
        {
            skipNextSound = true;
            Hide();
        }
        else
        {
            // Pour le tuto des annotations, on vérifie que l'on sorte pas d'une annotation avant l'ouverture du journal
            if (state == TutorialState.NO_JOURNAL && journal != null) {
                // Only leaves NO_JOURNAL when a journal exists and any of these three DEVOTS runes
                // has a non-blank annotation. HAS_ANNOTATION has no case in the switch below, so
                // nothing is shown until Resume or OnPageValid changes the state.
                LanguageData annotationLanguageData = gameController.GetLanguageController().GetLanguageData(LanguageType.DEVOTS);
                if (!annotationLanguageData.GetRuneData(9).GetAnnotation().Trim().Equals("")
                    || ! annotationLanguageData.GetRuneData(10).GetAnnotation().Trim().Equals("")
                    || !annotationLanguageData.GetRuneData(18).GetAnnotation().Trim().Equals(""))
                {
                    state = TutorialState.HAS_ANNOTATION;
                }
            }
            if (state == TutorialState.END)
            {
                // After LINKED moves to END, the linked element stays up until the journal closes,
                // leaves the linked page or the linked runes are validated.
                if (linkedTuto.gameObject.activeSelf) { // Si on est déjà sur le SwitchController
                    if (journal == null || !journal.IsOnLinkedPage() || gameController.GetLanguageController().HasValidatedLinkedRunes()) {
                        linkedTuto.gameObject.SetActive(false);
                    }
                }
                else if (journal != null && journal.IsOnLinkedPage() && !gameController.GetLanguageController().HasValidatedLinkedRunes()) { // Si on est pas sur le SwitchController
                    AbstractPlateform plateformController = gameController.GetPlateformController();
                    // Re-enters LINKED; the switch shows the linked element on a later frame once
                    // nothing is open.
                    state = TutorialState.LINKED;
                    Translate(plateformController.GetOptions().i18n, plateformController.GetI18nPlateformType());
                }
            }
            else if (!HasOpen())
            {
                switch (state)
                {
                    case TutorialState.NO_JOURNAL:
                        noJournalTuto.gameObject.SetActive(true);
                        break;
                    case TutorialState.WAIT_FIRST_VALID:
                        waitFirstValidTuto.gameObject.SetActive(true);
                        break;
                    case TutorialState.AFTER_FIRST_VALID:
                        afterFirstValidTuto.gameObject.SetActive(true);
                        // Moves straight to END, but the END branch only hides the linked element,
                        // so this one stays up until some Hide call.
                        state = TutorialState.END;
                        break;
                    case TutorialState.INVENTORY:
                        inventoryTuto.gameObject.SetActive(true);
                        break;
                    case TutorialState.COMBINE:
                        combineTuto.gameObject.SetActive(true);
                        break;
                    case TutorialState.LINKED:
                        linkedTuto.gameObject.SetActive(true);
                        state = TutorialState.END;
                        break;
                }
            }
        }
        // Every element is ticked each frame, including hidden ones.
        noJournalTuto.Loop();
        waitFirstValidTuto.Loop();
        afterFirstValidTuto.Loop();
        inventoryTuto.Loop();
        combineTuto.Loop();
        linkedTuto.Loop();
    }

	/**
	 * Après avoir construit une rune
	 */
	public void OnPageValid()
	{
		// Only acts while waiting for the first validation. Hiding lets the next Loop, with
		// nothing open, show the after-validation element.
		if(state == TutorialState.WAIT_FIRST_VALID)
		{
			Hide();
			state = TutorialState.AFTER_FIRST_VALID;
		}
	}

	/**
	 * On cache les tuto
	 */
	public void Hide()
	{
		noJournalTuto.gameObject.SetActive(false);
		waitFirstValidTuto.gameObject.SetActive(false);
		afterFirstValidTuto.gameObject.SetActive(false);
        inventoryTuto.gameObject.SetActive(false);
        combineTuto.gameObject.SetActive(false);
        linkedTuto.gameObject.SetActive(false);
    }

	private bool HasOpen()
	{
		// True when any of the six elements is active; Loop uses it to decide whether a new
		// element may be shown.
		return noJournalTuto.gameObject.activeSelf
			|| waitFirstValidTuto.gameObject.activeSelf
            || afterFirstValidTuto.gameObject.activeSelf
            || inventoryTuto.gameObject.activeSelf
            || combineTuto.gameObject.activeSelf
            || linkedTuto.gameObject.activeSelf;
    }

    public void PlaySound()
    {
        // Skips this one sound and clears the flag, so the following call plays normally.
        if (skipNextSound)
        {
            skipNextSound = false;
            return;
        }
        GameController.GetInstance().PlayGlobalSound("Play_help_tooltip");
    }

}
