/// <summary>
/// Six level kinds, numbered implicitly from zero in their declared order.
/// </summary>
public enum LevelType
{
    ABBAYE,
    FORT,
    JARDIN,
    FABRIQUE,
    EXIL,
    SIMULATION
}
