/// <summary>
/// Les paroles d'un humanoide, dans l'ordre de HumanoidAnimator.TALK_TYPES
/// </summary>
public enum HumanoidTalkType
{
    RANDOM,
    NEGATIVE,
    HEY,
    THANKS,
    SHOW,
    COME,
    ME,
    GIVE,
    STOP,
    READ,
    TAKE,
    HEY2,
    GIVE2,
    COME2,
    NEGATIVE2,
    SHOW2,
    LAUGH,
    SING,
    ANGRY
}
