/// <summary>
/// Contract for a cutoff: play, transition launch, loop, stop and an active query.
/// </summary>
public interface AbstractCutoff
{
    void Play();
    void LaunchTransition();
    void Loop();
    void Stop();
    bool IsActive();
}
