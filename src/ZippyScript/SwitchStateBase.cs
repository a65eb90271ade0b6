/// <summary>
/// Two-state switch value: OFF is 0 and ON is 1.
/// </summary>
public enum SwitchStateBase
{
    OFF,
    ON
}
