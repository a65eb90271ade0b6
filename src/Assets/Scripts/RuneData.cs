/*
 * Runtime state of one rune: its journal state, the slot it is assigned to, and the player's
 * annotation with an uppercase copy. The constructor takes sprites and the i18n entry from the
 * definition and starts at UNKNOWN. Load restores saved state, and the slot methods move the rune
 * between ASSIGNATED, ACTIVE and VALIDATED. Each change is reported through the LanguageController
 * to the owning LanguageData so its save cache is rebuilt. Once validated, a linked rune takes its
 * annotation from its target rune in another language.
 */
using System;
using System.Text;
using UnityEngine;

public class RuneData {
    private LanguageType languageType;
    private int id;

    private I18nEntry i18n;
    private Sprite smallRune;
    private Sprite largeRune;
    private Sprite assignatedRune;
    private RuneStateData state;
    private JournalSlotUI assignatedSlot;
    private RuneDefinition def;

    private string annotation;
    /// <summary>
    /// Uppercase form of annotation, rebuilt by BuildUpperAnnotation whenever annotation changes.
    /// </summary>
    private string annotationUpper;

    public RuneData(LanguageType newLanguageType, int newId, RuneDefinition newDef) {
        this.languageType = newLanguageType;
        this.id = newId;

        this.def = newDef;
        this.i18n = def.runeI18n;
        this.annotation = "";
        this.annotationUpper = "";
        this.state = RuneStateData.UNKNOWN;
        this.assignatedSlot = null;

        this.smallRune = def.smallRune;
        this.largeRune = def.largeRune;
        this.assignatedRune = def.assignatedRune;
    }

    public void Load(RuneStateData targetRuneState, int runeSlot, JournalLanguageUI journalLanguageUI, String newAnnotation) {
        this.annotation = newAnnotation;
        BuildUpperAnnotation();
        // A saved assigned or validated state needs its slot to exist in the journal UI; if
        // SearchSlot finds none, the rune falls back to ACTIVE.
        switch (targetRuneState) {
            case RuneStateData.ASSIGNATED:
                this.assignatedSlot = journalLanguageUI.SearchSlot(runeSlot, false);
                if (this.assignatedSlot == null) {
                    this.state = RuneStateData.ACTIVE;
                } else {
                    this.state = RuneStateData.ASSIGNATED;
                    this.assignatedSlot.Select(this, true);
                }
                break;
            case RuneStateData.VALIDATED:
                this.assignatedSlot = journalLanguageUI.SearchSlot(runeSlot, false);
                if (this.assignatedSlot == null) {
                    this.state = RuneStateData.ACTIVE;
                } else {
                    // Select runs while the state is still ASSIGNATED; VALIDATED is set only
                    // afterwards, before the slot's Valid and SwitchRuneType calls.
                    this.state = RuneStateData.ASSIGNATED;
                    this.assignatedSlot.Select(this, true);
                    this.state = RuneStateData.VALIDATED;
                    this.assignatedSlot.Valid();
                    this.assignatedSlot.SwitchRuneType();
                }
                break;
            default:
                this.state = targetRuneState;
                this.assignatedSlot = null;
                break;
        }
    }

    public int GetId() {
        return this.id;
    }

    public String GetTranslation(I18nType type) {
        return this.i18n.GetTranslation(type);
    }

    public String GetAnnotation(bool isUpper = false) {
        // A validated linked rune hands the request to its linked rune, which may hand it on
        // again.
        if (this.def.isLinkedRune && this.state == RuneStateData.VALIDATED) {
            return GameController.GetInstance().GetLanguageController().GetLanguageData(this.def.linkedLanguageType).GetRuneData(this.def.linkedRuneId).GetAnnotation(isUpper);
        }
        if (isUpper) {
            return annotationUpper;
        } else {
            return annotation;
        }
    }

    public void SetAnnotation(String rawAnnotation) {
        // The formatted, trimmed text is compared with the current one, so an unchanged annotation
        // flags no save.
        String newAnnotation = JournalAnnotationText.FormatAnnotationText(rawAnnotation).Trim();
        if (this.annotation == null || !this.annotation.Equals(newAnnotation)) {
            FlagNeedSave();
        }
        this.annotation = newAnnotation;
        BuildUpperAnnotation();
    }

    public bool HasAnnotation() {
        if (this.def.isLinkedRune && this.state == RuneStateData.VALIDATED) {
            return GameController.GetInstance().GetLanguageController().GetLanguageData(this.def.linkedLanguageType).GetRuneData(this.def.linkedRuneId).HasAnnotation();
        }
        return this.annotation != null && !this.annotation.Trim().Equals("");
    }

    public Sprite GetSmallRune() {
        return smallRune;
    }

    public Sprite GetLargeRune() {
        return largeRune;
    }

    public Sprite GetAssignatedRune() {
        return this.assignatedRune;
    }

    public RuneStateData GetState() {
        return this.state;
    }

    public RuneData GetLinkedRune() {
        if (this.def.isLinkedRune) {
            return GameController.GetInstance().GetLanguageController().GetLanguageData(this.def.linkedLanguageType).GetRuneData(this.def.linkedRuneId);
        }
        return null;
    }

    public bool IsTranslated() {
        // Translated means validated or held by a slot that reports valid; a linked rune also
        // needs its linked rune translated.
        return (this.state == RuneStateData.VALIDATED || (assignatedSlot != null && assignatedSlot.IsValid())) && (!this.def.isLinkedRune || this.GetLinkedRune().IsTranslated());
    }

    public void SetState(RuneStateData newState) {
        if (this.state != newState) {
            FlagNeedSave();
        }
        this.state = newState;
    }

    public void Add() {
        // Only moves UNKNOWN to NEW and flags nothing itself; LanguageData.AddRuneIfUnknown flags
        // the save.
        if (this.state == RuneStateData.UNKNOWN) {
            this.state = RuneStateData.NEW;
        }
    }

    public void AssignSlot(JournalSlotUI targetSlot) {
        // Moving to another slot (compared by Unity instance id) first unselects the old slot.
        // Reassigning the same slot flags a save only if the rune was not already ASSIGNATED with
        // a slot.
        if (this.assignatedSlot != null && this.assignatedSlot.GetInstanceID() != targetSlot.GetInstanceID()) {
            // Unassign previous slot
            this.assignatedSlot.Unselect(false);
            FlagNeedSave();
        } else if (this.state != RuneStateData.ASSIGNATED || this.assignatedSlot == null) {
            FlagNeedSave();
        }
        this.assignatedSlot = targetSlot;
        this.state = RuneStateData.ASSIGNATED;
    }
    public void UnAssignSlot() {
        // Flags a save only when something changes, then always leaves the rune ACTIVE with no
        // slot.
        if (this.state != RuneStateData.ACTIVE || this.assignatedSlot != null) {
            FlagNeedSave();
        }
        this.assignatedSlot = null;
        this.state = RuneStateData.ACTIVE;
    }
    public void ValidSlot() {
        if (this.state != RuneStateData.VALIDATED) {
            FlagNeedSave();
        }
        this.state = RuneStateData.VALIDATED;
    }

    /// <summary>
    /// Goes through the global controller, so the LanguageController must be initialised before any
    /// state change.
    /// </summary>
    private void FlagNeedSave() {
        GameController.GetInstance().GetLanguageController().GetLanguageData(this.languageType).FlagNeedSave();
    }

    /// <summary>
    /// The slot's runeId is the id that Load later passes to SearchSlot; -1 means no slot.
    /// </summary>
    public int GetAssignatedSlotId() {
        if (this.assignatedSlot == null) {
            return -1;
        } else {
            return this.assignatedSlot.runeId;
        }
    }

    public LanguageType GetLanguageType() {
        return this.languageType;
    }

    public RuneDefinition GetDefinition() {
        return this.def;
    }

    private void BuildUpperAnnotation() {
        // Uppercases one character at a time; the Latin dz digraph letters map to their titlecase
        // form rather than the full uppercase letter.
        if (annotation.Length > 0) {
            StringBuilder builder = new StringBuilder(annotation.Length);
            foreach (char c in annotation) {
                switch (c)
                {
                    case 'ǅ':
                    case 'ǆ':
                        builder.Append('ǅ');
                        break;
                    case 'ǲ':
                    case 'ǳ':
                        builder.Append('ǲ');
                        break;
                    default:
                        builder.Append(c.ToString().ToUpper());
                        break;
                }
            }
            annotationUpper = builder.ToString();
        } else {
            annotationUpper = "";
        }
    }
}
