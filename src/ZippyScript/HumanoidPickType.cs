/// <summary>
/// Two pick kinds: THROW is 0 and PULL_PUSH is 1.
/// </summary>
public enum HumanoidPickType
{
    THROW,
    PULL_PUSH
}
