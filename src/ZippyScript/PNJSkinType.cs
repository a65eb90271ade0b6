/// <summary>
/// Ten skin kinds, numbered implicitly from zero in their declared order.
/// </summary>
public enum PNJSkinType
{
    DEVOT,
    ENFANT,
    GUERRIER,
    BARDE_FEMME,
    BARDE_HOMME,
    MENDIANT,
    GARDE_ELITE,
    MONSTRE,
    ALCHIMISTE,
    RECLUS
}
