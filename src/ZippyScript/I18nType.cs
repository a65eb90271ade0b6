/// <summary>
/// Les langues de traduction, numérotées comme dans le sélecteur de OptionsMainMenu (sauvegardées de 0 à COUNT - 1)
/// </summary>
public enum I18nType
{
    ENGLISH,
    FRENCH,
    SPANISH_EUROPEAN,
    SPANISH_LATIN_AMERICAN,
    PORTUGUESE,
    GERMAN,
    ITALIAN,
    CHINESE_SIMPLIFIED,
    CHINESE_TRADITIONAL,
    JAPANESE,
    KOREAN,
    RUSSIAN,
    CZESH,
    POLISH,
    COUNT
}
