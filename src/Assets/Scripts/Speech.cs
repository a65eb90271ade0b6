/*
 * Dialogue asset: speech lines, talk and player action settings, a reminder type and sound event
 * names. SpeechLine pairs rune ids with an i18n entry and a language.
 */
using System;
using UnityEngine;

public class Speech : ScriptableObject {
    public SpeechLine[] speechLines;
    public Boolean noTalkAction;
    public HumanoidTalkType talkAction;
    public Boolean hasPlayerAction;
    public HumanoidActionType playerAction;
    public JournalPnjRappelType pnjRappelType;
    public String[] soundEvents;
}

[System.Serializable]
public class SpeechLine {
    public int[] runes;
    public I18nEntry i18n;
    public LanguageType language;

    public SpeechLine() {
        this.runes = new int[0];
    }

    /// <summary>
    /// A null or zero-length rune array counts as empty.
    /// </summary>
    public Boolean IsEmpty() {
        return this.runes == null || runes.Length == 0;
    }

}
