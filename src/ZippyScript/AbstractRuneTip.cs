/*
 * Contract for a rune tip: id, position, rune ids, language, translation per I18nType and display
 * state.
 */
using UnityEngine;

public interface AbstractRuneTip
{
    int GetInstanceId();
    Vector3 GetPosition();
    int[] GetRunes();
    LanguageData GetLanguage();
    LanguageType GetLanguageType();
    string GetTranslation(I18nType type);
    SpeechLine GetSpeechLine();
    bool IsDisplayed();
    bool IsKeyRune();
}
