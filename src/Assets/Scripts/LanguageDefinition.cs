/*
 * Asset that describes a language's runes. CheckLanguage resizes the runes array to nbRunes, keeps
 * the existing entries, fills new slots with empty definitions and reports whether it changed
 * anything. GetRuneNames returns each rune's translation for an i18n type and expects the array to
 * already match nbRunes.
 */
using System;
using UnityEngine;

public class LanguageDefinition : ScriptableObject {
    
    public String i18nPrefix;
    public int nbRunes;
    public RuneDefinition[] runes;

    public Boolean CheckLanguage() {
        bool hasUpdate = false;
        if (runes == null || runes.Length != nbRunes) {
            RuneDefinition[] newRunes = new RuneDefinition[nbRunes];
            for (int i = 0; i < nbRunes; i++) {
                if (runes != null && i < runes.Length) {
                    newRunes[i] = runes[i];
                } else {
                    newRunes[i] = new RuneDefinition();
                }
            }
            runes = newRunes;
            hasUpdate = true;
        }
        return hasUpdate;
    }

    public String[] GetRuneNames(I18nType i18n) {
        String[] names = new String[nbRunes];
        for (int i = 0; i < nbRunes; i++) {
            names[i] = runes[i].runeI18n.GetTranslation(i18n);
        }
        return names;
    }
}

/// <summary>
/// Per-rune definition data; when isLinkedRune is set, linkedLanguageType and linkedRuneId name the
/// rune whose annotation a validated copy shows.
/// </summary>
[System.Serializable]
public class RuneDefinition {
    public I18nEntry runeI18n;
    public Sprite smallRune;
    public Sprite largeRune;
    public Sprite assignatedRune;
    public bool isLinkedRune;
    public LanguageType linkedLanguageType;
    public int linkedRuneId;
}
