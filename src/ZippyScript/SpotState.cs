/// <summary>
/// IN_PROGRESS is zero here, so casting from SpotInteractionState does not keep same-named states.
/// </summary>
public enum SpotState
{
    IN_PROGRESS,
    SUCCESS,
    FAILLED
}
