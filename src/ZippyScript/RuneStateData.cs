/// <summary>
/// Five rune states with implicit values, so UNKNOWN is zero and the default.
/// </summary>
public enum RuneStateData
{
    UNKNOWN,
    NEW,
    ACTIVE,
    ASSIGNATED,
    VALIDATED
}
