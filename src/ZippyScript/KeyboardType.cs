/// <summary>
/// Four keyboard layout values, QWERTY 0 through QWERTY_US 3.
/// </summary>
public enum KeyboardType
{
    QWERTY,
    AZERTY,
    QWERTS,
    QWERTY_US
}
