/// <summary>
/// Six spot kinds, numbered implicitly from zero in their declared order.
/// </summary>
public enum SpotType
{
    WALK,
    LOOK,
    TALK,
    TRANSITION,
    AIM,
    FOLLOW
}
