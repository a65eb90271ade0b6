/// <summary>
/// Minimal hover contract: a callback for being hovered, plus an instance identifier.
/// </summary>
public interface OverableInteractive
{
    void OnOver();
    int GetInstanceId();
}
