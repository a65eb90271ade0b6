/*
 * Holds one LanguageData per language and answers questions across all of them. Init builds each
 * LanguageData from its inspector-assigned definition. Load then fills them from the five strings
 * of LoadJournalData, read by index 0 to 4 in the same fixed order (devot, guerrier, barde,
 * alchimiste, reclus) that GetSerializedData joins with newlines, so both must keep that order.
 * Saving is needed when any language is dirty or forceSave is set, and the serialization call
 * clears both. Achievements come from the count of validated runes.
 */
using System;
using System.Text;
using UnityEngine;

public class LanguageController : MonoBehaviour {
    /// <summary>
    /// Total rune count used as the all-runes achievement threshold; half of it, 93 with integer
    /// division, gates the half-runes achievement.
    /// </summary>
    public const int NB_RUNES = 186;

    public LanguageDefinition devotLanguage;
    public LanguageDefinition guerrierLanguage;
    public LanguageDefinition bardeLanguage;
    public LanguageDefinition alchimisteLanguage;
    public LanguageDefinition reclusLanguage;
    /// <summary>
    /// State given to runes missing from the save data; LanguageData.Load also uses it to choose
    /// the default slots and pages.
    /// </summary>
    public RuneStateData defaultRuneState;

    private LanguageData devotData;
    private LanguageData guerrierData;
    private LanguageData bardeData;
    private LanguageData alchimisteData;
    private LanguageData reclusData;

    private LanguageData[] allLanguages;

    /// <summary>
    /// Set by ForceNeedSave to request a save when no language changed; only GetSerializedData
    /// clears it.
    /// </summary>
    private bool forceSave;

    /// <summary>
    /// Must run before Load or any query, since every other method dereferences these data fields.
    /// </summary>
    public void Init() {
        this.devotData = new LanguageData(devotLanguage, LanguageType.DEVOTS);
        this.guerrierData = new LanguageData(this.guerrierLanguage, LanguageType.GUERRIERS);
        this.bardeData = new LanguageData(this.bardeLanguage, LanguageType.BARDES);
        this.alchimisteData = new LanguageData(this.alchimisteLanguage, LanguageType.ALCHIMISTES);
        this.reclusData = new LanguageData(this.reclusLanguage, LanguageType.RECLUS);

        this.allLanguages = new LanguageData[]{this.devotData, this.guerrierData, this.bardeData, this.alchimisteData, this.reclusData};
        forceSave = false;
    }

    public void Load(Journal journal) {
        GameController gameController = GameController.GetInstance();
        // Five entries are expected; index i feeds the language at position i of the serialization
        // order.
        String[] languagesData = gameController.GetPlaceController().GetGameSave().LoadJournalData();

        this.devotData.Load(languagesData[0], this.defaultRuneState, journal);
        this.guerrierData.Load(languagesData[1], this.defaultRuneState, journal);
        this.bardeData.Load(languagesData[2], this.defaultRuneState, journal);
        this.alchimisteData.Load(languagesData[3], this.defaultRuneState, journal);
        this.reclusData.Load(languagesData[4], this.defaultRuneState, journal);

        journal.GetJournalLanguageUI(LanguageType.DEVOTS).SelectPage(-1);
        journal.GetJournalLanguageUI(LanguageType.GUERRIERS).SelectPage(-1);
        journal.GetJournalLanguageUI(LanguageType.BARDES).SelectPage(-1);
        journal.GetJournalLanguageUI(LanguageType.ALCHIMISTES).SelectPage(-1);
        journal.GetJournalLanguageUI(LanguageType.RECLUS).SelectPage(-1);

        // Opens the tab for the current place's level, clamped to the enum range: levels above
        // RECLUS's value open RECLUS and negative levels open value 0.
        journal.SelectOnglet((LanguageType) Mathf.Clamp((int) gameController.GetPlaceController().GetGameSave().GetCurrentPlaceId().level, 0, (int)LanguageType.RECLUS));

        // There may be no player controller yet, so the tattoo is initialised only when one
        // exists.
        if (gameController.GetPlayerController() != null) {
            gameController.GetPlayerController().tatoo.InitTatoo();
        }

        // Init-mode refresh: nothing unlocks here unless every rune is validated.
        if (gameController.GetPlateformController().CanRetryUnlockAchievements()) {
            RefreshAchievements(true);
        }
    }

    public void RefreshAchievements(bool onInit) {
        AbstractPlateform plateform = GameController.GetInstance().GetPlateformController();
        int nbValidedRunes = GetNbValidedRunes();
        bool IsAllRunesValides = nbValidedRunes >= NB_RUNES;

        // With onInit true, the first-page and half-runes achievements are granted only together
        // with the all-runes one. A normal refresh grants each as soon as its threshold is met;
        // for example, 100 validated runes unlocks first page and half (100 ≥ 93) but not all.
        if (!onInit || IsAllRunesValides) {
            if (nbValidedRunes > 0) {
                plateform.UnlockAchievement(AchievementType.PROGRESS_FIRST_PAGE);
            }
            if (nbValidedRunes >= (NB_RUNES/2)) {
                plateform.UnlockAchievement(AchievementType.PROGRESS_HALF_RUNES);
            }
        }
        if (IsAllRunesValides) {
            plateform.UnlockAchievement(AchievementType.PROGRESS_ALL_RUNES);
        }
    }

    /// <summary>
    /// Any type not listed, DEVOTS included, returns the devot data.
    /// </summary>
    public LanguageData GetLanguageData(LanguageType type) {
        switch(type) {
            case LanguageType.GUERRIERS:
                return this.guerrierData;
            case LanguageType.BARDES:
                return this.bardeData;
            case LanguageType.ALCHIMISTES:
                return this.alchimisteData;
            case LanguageType.RECLUS:
                return this.reclusData;
            default:
                return this.devotData;
        }
    }

    /// <summary>
    /// Checks languages in fixed order and returns DEVOTS when none is known, so the result cannot
    /// tell "devot known" from "nothing known"; HasKnownLanguage answers that.
    /// </summary>
    public LanguageType GetFirstKnownLanguage() {
        if (devotData.GetState() != LanguageData.LanguageDataState.UNKNOW) {
            return LanguageType.DEVOTS;
        } else if (guerrierData.GetState() != LanguageData.LanguageDataState.UNKNOW) {
            return LanguageType.GUERRIERS;
        } else if (bardeData.GetState() != LanguageData.LanguageDataState.UNKNOW) {
            return LanguageType.BARDES;
        } else if (alchimisteData.GetState() != LanguageData.LanguageDataState.UNKNOW) {
            return LanguageType.ALCHIMISTES;
        } else if (reclusData.GetState() != LanguageData.LanguageDataState.UNKNOW) {
            return LanguageType.RECLUS;
        } else {
            return LanguageType.DEVOTS;
        }
    }

    public Boolean HasNewRunes() {
        return this.devotData.GetState() == LanguageData.LanguageDataState.NEW
            || this.guerrierData.GetState() == LanguageData.LanguageDataState.NEW
            || this.bardeData.GetState() == LanguageData.LanguageDataState.NEW
            || this.alchimisteData.GetState() == LanguageData.LanguageDataState.NEW
            || this.reclusData.GetState() == LanguageData.LanguageDataState.NEW;
    }

    public Boolean HasKnownLanguage() {
        return this.devotData.GetState() != LanguageData.LanguageDataState.UNKNOW
            || this.guerrierData.GetState() != LanguageData.LanguageDataState.UNKNOW
            || this.bardeData.GetState() != LanguageData.LanguageDataState.UNKNOW
            || this.alchimisteData.GetState() != LanguageData.LanguageDataState.UNKNOW
            || this.reclusData.GetState() != LanguageData.LanguageDataState.UNKNOW;
    }

    public Boolean HasSeveralLanguages() {
        int languageFound = 0;
        // Returns as soon as a second known language is counted.
        foreach (LanguageData languageData in this.allLanguages) {
            if (languageData.GetState() != LanguageData.LanguageDataState.UNKNOW) {
                languageFound++;
            }
            if (languageFound >= 2) {
                return true;
            }
        }
        return false;
    }

    public Boolean HasAvailablePage() {
        return this.devotData.HasAvailablePage() || this.guerrierData.HasAvailablePage() || this.bardeData.HasAvailablePage() || this.alchimisteData.HasAvailablePage() || this.reclusData.HasAvailablePage();
    }

    public Boolean HasValidatedRunes() {
        return this.devotData.HasValidatedRunes()
            || this.guerrierData.HasValidatedRunes()
            || this.bardeData.HasValidatedRunes()
            || this.alchimisteData.HasValidatedRunes()
            || this.reclusData.HasValidatedRunes();
    }
    
    public Boolean HasValidatedLinkedRunes() {
        return this.devotData.HasValidatedLinkedRunes()
            || this.guerrierData.HasValidatedLinkedRunes()
            || this.bardeData.HasValidatedLinkedRunes()
            || this.alchimisteData.HasValidatedLinkedRunes()
            || this.reclusData.HasValidatedLinkedRunes();
    }

    public Boolean NeedSave() {
        // True when forced or when any language holds unsaved changes.
        return this.forceSave || this.devotData.NeedSave() || this.guerrierData.NeedSave() || this.bardeData.NeedSave() || this.alchimisteData.NeedSave() || this.reclusData.NeedSave();
    }

    public void ForceNeedSave() {
        forceSave = true;
    }

    /// <summary>
    /// Each LanguageData clears its own needSave while building its part, and forceSave is cleared
    /// here, so call this only when the result will actually be written.
    /// </summary>
    public String GetSerializedData() {
        StringBuilder builder = new StringBuilder();
        builder.Append(this.devotData.GetSerializedData());
        builder.Append("\n");
        builder.Append(this.guerrierData.GetSerializedData());
        builder.Append("\n");
        builder.Append(this.bardeData.GetSerializedData());
        builder.Append("\n");
        builder.Append(this.alchimisteData.GetSerializedData());
        builder.Append("\n");
        builder.Append(this.reclusData.GetSerializedData());
        forceSave = false;
        return builder.ToString();
    }

    /// <summary>
    /// Counts VALIDATED runes across every rune of every language; GetRuneData never returns null
    /// here because i stays below GetNbRunes.
    /// </summary>
    public int GetNbValidedRunes() {
        int nbValided = 0;
        foreach (LanguageData languageData in new LanguageData[]{this.devotData, this.guerrierData, this.bardeData, this.alchimisteData, this.reclusData}) {
            for (int i = 0; i < languageData.GetNbRunes(); i++) {
                if (languageData.GetRuneData(i).GetState() == RuneStateData.VALIDATED) {
                    nbValided++;
                }
            }
        }
        return nbValided;
    }

}
