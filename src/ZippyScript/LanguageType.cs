/// <summary>
/// Les langues, dans l'ordre des niveaux (LevelType) et des tatouages
/// </summary>
public enum LanguageType
{
    DEVOTS,
    GUERRIERS,
    BARDES,
    ALCHIMISTES,
    RECLUS
}
