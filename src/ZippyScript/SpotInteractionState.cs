/// <summary>
/// Three interaction outcomes; SUCCESS is zero, so it is the default value.
/// </summary>
public enum SpotInteractionState
{
    SUCCESS,
    FAILED,
    IN_PROGRESS
}
