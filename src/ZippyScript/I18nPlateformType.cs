/// <summary>
/// Four platform kinds, PC 0 through XBOX 3, in declaration order.
/// </summary>
public enum I18nPlateformType
{
    PC,
    SWITCH,
    PS,
    XBOX
}
