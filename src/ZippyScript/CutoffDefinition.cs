/// <summary>
/// Contract giving a cutoff's target place, transition delay, camera switch flag and end callback.
/// </summary>
public interface CutoffDefinition
{
    PlaceId GetTargetPlaceId();
    float GetTransitionDelay();
    bool SwitchCamera();
    void OnCutoffEnd();
}
