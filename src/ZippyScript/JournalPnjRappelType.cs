/// <summary>
/// Two values in declaration order: PNJ is 0 and EXIL is 1.
/// </summary>
public enum JournalPnjRappelType
{
    PNJ,
    EXIL
}
