/// <summary>
/// Les animations de base d'un humanoide, dans l'ordre de HumanoidAnimator.ANIMATION_TYPES
/// </summary>
public enum HumanoidAnimatorType
{
    DEFAULT,
    PREY,
    TORCH,
    PATROL,
    LANCE,
    BIG_BOX,
    LITTLE_BOX,
    SWORD,
    SIT,
    STEALTH,
    BOTTLE,
    BRASERO,
    LANTERN
}
