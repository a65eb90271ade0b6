/*
 * Tracks one language's runes, its unlocked journal pages and the order in which runes were found,
 * and converts all of it to and from a save string. The string has four '#'-separated sections,
 * each ';'-separated: per-rune "state$annotation" entries, per-rune assigned slot ids, available
 * page ids and the found order. Load parses leniently, using defaults for missing or unparsable
 * parts and flagging a save when it does. FlagNeedSave empties the cached string so
 * GetSerializedData rebuilds it once. Runes flag saves back here through the LanguageController.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class LanguageData {

    /// <summary>
    /// Overall state that GetState derives from the rune states and the available pages.
    /// </summary>
    public enum LanguageDataState {
        UNKNOW,
        NEW,
        ACTIVE,
        VALIDATED
    }

    private HashSet<int> availablePages;
    private RuneData[] runes;
    private LanguageType languageType;

    private bool needSave;
    /// <summary>
    /// Cached output of GetSerializedData; FlagNeedSave empties it and it is rebuilt only while
    /// needSave is set.
    /// </summary>
    private String serializedData;
    /// <summary>
    /// Rune ids in the order they were found, without duplicates; feeds GetRunesOrder and the
    /// fourth save section.
    /// </summary>
    private List<int> foundRunesOrder;

    public LanguageData(LanguageDefinition def, LanguageType newLanguageType) {
        this.runes = new RuneData[def.runes.Length];
        for (int i = 0; i < this.runes.Length; i++) {
            this.runes[i] = new RuneData(newLanguageType, i, def.runes[i]);
        }
        this.languageType = newLanguageType;
        this.foundRunesOrder = new List<int>();

        this.availablePages = new HashSet<int>();
        // A new instance starts dirty, so it is saved even if Load never runs.
        FlagNeedSave();
    }

    public void Load(String languageData, RuneStateData defaultRuneState, Journal journal) {
        String[] separators = languageData.Split('#');
        // needSave is cleared and the input cached before parsing, so fully parsed data stays
        // clean and is written back unchanged; any default taken below flags it again.
        needSave = false;
        serializedData = languageData;
        // rune state and annotation
        String[] parsedStates;
        if (separators.Length >=1) {
            parsedStates = separators[0].Split(';');
        } else {
            parsedStates = new String[0];
        }
        // affected slot
        String[] parsedSlots;
        if (separators.Length >= 2) {
            parsedSlots = separators[1].Split(';');
        } else {
            parsedSlots = new String[0];
        }

        for (int i = 0; i < this.runes.Length; i++) {
            int parsedState;
            String parsedAnnotation;
            // When the save has fewer entries than there are runes, the extra runes get the
            // default state and an empty annotation.
            if (i >= parsedStates.Length) {
                parsedAnnotation = "";
                parsedState = (int) defaultRuneState;
                FlagNeedSave();
            } else {
                String[] parse = parsedStates[i].Split('$');
                // An entry with no '$' still parses its state, but it counts as having no
                // annotation and flags a save.
                if (!Int32.TryParse(parse[0], out parsedState)) {
                    parsedState = (int) defaultRuneState;
                    FlagNeedSave();
                }
                // not empty annotation
                if (parse.Length > 1) {
                    parsedAnnotation = UnProtectAnnotation(parse[1]);
                } else {
                    parsedAnnotation = "";
                    FlagNeedSave();
                }
            }

            int parsedSlot;
            // A missing or unparsable slot depends on the default state: ASSIGNATED points rune i
            // at slot i-1, VALIDATED at slot i, and any other state leaves it unassigned (-1). For
            // example, rune 5 under VALIDATED gets slot 5.
            if (i >= parsedSlots.Length || !Int32.TryParse(parsedSlots[i], out parsedSlot)) {
                switch (defaultRuneState) {
                    case RuneStateData.ASSIGNATED:
                        parsedSlot = i - 1;
                        break;
                    case RuneStateData.VALIDATED:
                        parsedSlot = i;
                        break;
                    default:
                        parsedSlot = -1;
                        break;
                }
                FlagNeedSave();
            }
            // The rune looks up the slot id in the journal UI and falls back to ACTIVE if no slot
            // is found.
            this.runes[i].Load((RuneStateData) parsedState, parsedSlot, journal.GetJournalLanguageUI(this.languageType), parsedAnnotation);
        }

        // Pages are read from the save only when the default is UNKNOWN; any other default unlocks
        // every journal page of this language and flags a save.
        if (defaultRuneState == RuneStateData.UNKNOWN) {
            if (separators.Length > 2) {
                String[] parsedAvailablePage = separators[2].Split(';');
                int nbPages = journal.GetJournalLanguageUI(this.languageType).pages.Length;
                foreach (String availablePage in parsedAvailablePage) {
                    int availablePageId;
                    // Skips unparsable ids, duplicates and ids at or above the journal's page
                    // count.
                    if (Int32.TryParse(availablePage, out availablePageId) && !availablePages.Contains(availablePageId) && availablePageId < nbPages) {
                        availablePages.Add(availablePageId);
                    }
                }
            }
        } else {
            for (int i = 0; i< journal.GetJournalLanguageUI(this.languageType).pages.Length; i++) {
                availablePages.Add(i);
            }
            FlagNeedSave();
        }

        // The found order is replaced only when a fourth section exists; otherwise the list keeps
        // its contents.
        if (separators.Length > 3) {
            String[] parsedFoundRunesOrder = separators[3].Split(';');
            this.foundRunesOrder.Clear();
            foreach (String foundRuneOrder in parsedFoundRunesOrder) {
                int foundRuneOrderId;
                if (Int32.TryParse(foundRuneOrder, out foundRuneOrderId) && !this.foundRunesOrder.Contains(foundRuneOrderId)) {
                    this.foundRunesOrder.Add(foundRuneOrderId);
                }
            }
        }
    }

    public void AddRunes(SpeechLine line) {
        if (line != null) {
            foreach (int runeId in line.runes) {
                AddRuneIfUnknown(runeId);
            }
        }
    }

    public void AddRunes(int[] runes) {
        if (runes != null) {
            foreach (int runeId in runes) {
                AddRuneIfUnknown(runeId);
            }
        }
    }

    /// <summary>
    /// Ids at or past the rune count are ignored. Only UNKNOWN runes move to NEW, so repeating the
    /// call for the same rune flags nothing.
    /// </summary>
    public void AddRuneIfUnknown(int runeId) {
        if (runeId < this.runes.Length && this.runes[runeId].GetState() == RuneStateData.UNKNOWN) {
            this.runes[runeId].Add();
            if(!this.foundRunesOrder.Contains(runeId)) {
                this.foundRunesOrder.Add(runeId);
            }
            FlagNeedSave();
        }
    }

    /// <summary>
    /// Fills exactly nbRunes entries: found ids in the order found, then unknown ids by index, then
    /// zeros. For example, with 3 runes, only rune 2 known and found order [2], nbRunes 4 gives
    /// [2,0,1,0].
    /// </summary>
    public int[] GetRunesOrder(int nbRunes) {
        int[] lastFoundRunes = new int[nbRunes];
        int lastFoundRuneId = 0;
        Queue<int> unkownRuneIds = new Queue<int>();
        // Known runes missing from the found order are appended to foundRunesOrder here, without
        // flagging a save.
        foreach (RuneData rune in this.runes) {
            if (rune.GetState() == RuneStateData.UNKNOWN) {
                unkownRuneIds.Enqueue(rune.GetId());
            } else if (!this.foundRunesOrder.Contains(rune.GetId())) {
                // Patch - Rune should be found
                this.foundRunesOrder.Add(rune.GetId());
            }
        }

        foreach(int foundRuneId in this.foundRunesOrder) {
            if (lastFoundRuneId < nbRunes) {
                lastFoundRunes[lastFoundRuneId] = foundRuneId;
                lastFoundRuneId++;
            }
        }

        for (; lastFoundRuneId < nbRunes; lastFoundRuneId++) {
            if (unkownRuneIds.Count > 0) {
                lastFoundRunes[lastFoundRuneId] = unkownRuneIds.Dequeue();
            } else {
                lastFoundRunes[lastFoundRuneId] = 0;
            }
        }
        return lastFoundRunes;
    }

    public int GetNbRunes() {
        return this.runes.Length;
    }

    /// <summary>
    /// Returns null for ids at or above the rune count.
    /// </summary>
    public RuneData GetRuneData(int runeId) {
        if (runeId < this.runes.Length) {
            return this.runes[runeId];
        }
        return null;
    }

    public LanguageType GetLanguageType() {
        return this.languageType;
    }

    /// <summary>
    /// Any NEW rune decides at once. Otherwise the language is known if some rune is active,
    /// assigned or validated, or a page is available. It is ACTIVE when any rune is not validated
    /// (UNKNOWN counts), else VALIDATED. For example, all runes VALIDATED gives VALIDATED; all
    /// UNKNOWN with one page available gives ACTIVE.
    /// </summary>
    public LanguageDataState GetState() {
        bool hasWriten = false;
        bool hasActive = false;
        foreach (RuneData runeData in this.runes) {
            switch (runeData.GetState()) {
                case RuneStateData.NEW:
                    return LanguageDataState.NEW;
                case RuneStateData.ACTIVE:
                case RuneStateData.ASSIGNATED:
                    hasActive = true;
                    hasWriten = true;
                    break;
                case RuneStateData.VALIDATED:
                    hasWriten = true;
                    break;
                default:
                    hasActive = true;
                    break;
            }
        }

        if (hasWriten || HasAvailablePage()) {
            return hasActive ? LanguageDataState.ACTIVE : LanguageDataState.VALIDATED;
        }
        return LanguageDataState.UNKNOW;
    }

    public bool IsTranslated() {
        foreach (RuneData runeData in this.runes) {
            if (!runeData.IsTranslated()) {
                return false;
            }
        }
        return true;
    }
    
    public bool HasAvailablePage() {
        return this.availablePages.Count > 0;
    }

    public bool HasValidatedRunes() {
        foreach (RuneData runeData in this.runes) {
            if (runeData.GetState() == RuneStateData.VALIDATED) {
                return true;
            }
        }
        return false;
    }
    
    public bool HasNewRunes() {
        foreach (RuneData runeData in this.runes) {
            if (runeData.GetState() == RuneStateData.NEW) {
                return true;
            }
        }
        return false;
    }

    public bool HasValidatedLinkedRunes() {
        foreach (RuneData runeData in this.runes) {
            if (runeData.GetDefinition().isLinkedRune && runeData.GetState() == RuneStateData.VALIDATED) {
                return true;
            }
        }
        return false;
    }

    public HashSet<int> GetAvailablePages() {
        return this.availablePages;
    }

    /// <summary>
    /// Returns whether the page was new; allowSeveralWrite repeats the journal work for an already
    /// unlocked page. autoValidate marks every rune on an invalid page as found, possibly in other
    /// languages, and selects it into its slot. forceOpen opens the journal now instead of only
    /// allowing it to open automatically.
    /// </summary>
    public bool RevelePage(int pageToRevele, bool allowSeveralWrite, bool autoValidate, bool forceOpen) {
        bool isNewPage = !this.availablePages.Contains(pageToRevele);
        if (isNewPage || allowSeveralWrite) {
            GameController gameController = GameController.GetInstance();
            Journal journal = gameController.GetJournal();
            LanguageController languageController = gameController.GetLanguageController();
            gameController.GetUIController().journalOpenUI.OnAddPage();

            
            if (isNewPage) {
                // Unlock page
                this.availablePages.Add(pageToRevele);
                FlagNeedSave();
            }

            //Select page
            journal.SelectPage(this.languageType, pageToRevele);
            JournalLanguageUI.JournalPage page = journal.GetJournalLanguageUI(this.languageType).GetPage(pageToRevele);
            
            if (autoValidate && !page.IsValid()) {
                // pass all slots in
                foreach (JournalSlotUI slot in page.GetPageSlots()) {
                    // Solve runes
                    languageController.GetLanguageData(slot.language).AddRuneIfUnknown(slot.runeId);
                    slot.Select(languageController.GetLanguageData(slot.language).GetRuneData(slot.runeId), false);
                }
                FlagNeedSave();
            }

            if (forceOpen) {
                journal.OpenJournal(false);
            } else {
                journal.AuthoriseAutoOpen();
            }
        }
        return isNewPage;
    }

    /// <summary>
    /// True only for pages not yet unlocked.
    /// </summary>
    public bool CanRevelePage(int pageToRevele) {
        return !this.availablePages.Contains(pageToRevele);
    }

    /// <summary>
    /// pageId must index the journal UI's pages; a page with no slots counts as valid.
    /// </summary>
    public bool IsValidPage(int pageId) {
        foreach (JournalSlotUI slotUI in GameController.GetInstance().GetJournal().GetJournalLanguageUI(this.languageType).pages[pageId].GetPageSlots()) {
            if (this.runes[slotUI.runeId].GetState() != RuneStateData.VALIDATED) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Rebuilds the four-section string only when dirty, then clears needSave; otherwise it returns
    /// the cached string. For example, two runes with numeric states s and t, annotations "a" and
    /// "", slots 0 and -1, page 1 and found order [0,1] give "s$a;t$#0;-1#1#0;1".
    /// </summary>
    public String GetSerializedData() {
        if (needSave) {
            bool first = true;
            StringBuilder builder = new StringBuilder();
            foreach (RuneData runeData in this.runes) {
                if (first) {
                    first = false;
                } else {
                    builder.Append(";");
                }
                builder.Append(((int)runeData.GetState()).ToString());
                builder.Append("$");
                builder.Append(ProtectAnnotation(runeData.GetAnnotation(false)));
            }
            builder.Append("#");

            first = true;
            foreach (RuneData runeData in this.runes) {
                if (first) {
                    first = false;
                } else {
                    builder.Append(";");
                }
                builder.Append(runeData.GetAssignatedSlotId().ToString());
            }
            builder.Append("#");

            first = true;
            // HashSet enumeration order decides how the page ids are written; Load does not rely
            // on that order.
            foreach (int availablePage in this.availablePages) {
                if (first) {
                    first = false;
                } else {
                    builder.Append(";");
                }
                builder.Append(availablePage.ToString());
            }
            builder.Append("#");

            first = true;
            foreach (int foundRuneOrder in this.foundRunesOrder) {
                if (first) {
                    first = false;
                } else {
                    builder.Append(";");
                }
                builder.Append(foundRuneOrder.ToString());
            }

            this.serializedData = builder.ToString();
            needSave = false;
        }
        return this.serializedData;
    }

    /// <summary>
    /// Swaps the save format's separators ('#', ';', '$'), plus '@', '=' and newline, for
    /// substitute symbols so an annotation cannot split an entry; UnProtectAnnotation maps them
    /// back.
    /// </summary>
    private String ProtectAnnotation(String annotation) {
        return annotation.Replace("@", "§").Replace("\n", "½").Replace("#", "¾").Replace(";", "¼").Replace("=", "±").Replace("$", "¶");
    }

    private String UnProtectAnnotation(String annotation) {
        return annotation.Replace("§", "@").Replace("½", "\n").Replace("¾", "#").Replace("¼", ";").Replace("±", "=").Replace("¶", "$");
    }

    public void FlagNeedSave() {
        this.needSave = true;
        // Emptying the cache guarantees a stale string is never returned once a change is flagged.
        this.serializedData = "";
    }

    public Boolean NeedSave() {
        return needSave;
    }

}
