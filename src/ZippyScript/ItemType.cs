/// <summary>
/// Fourteen item kinds, numbered 0 to 13 in declaration order.
/// </summary>
public enum ItemType
{
    CELLAR_KEY,
    LENS,
    CARTE,
    CARTE_X2,
    COUVERTS,
    BRIQUET,
    TORCHE,
    FRUITS_1,
    FRUITS_2,
    FRUITS_3,
    ALLIAGE,
    LINGOT_OR,
    LINGOT_ARGENT,
    LABO_KEY_EXIL
}
