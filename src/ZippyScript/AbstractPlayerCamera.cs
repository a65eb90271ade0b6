/// <summary>
/// Zone camera contract plus initialisation from a start zone, a late loop and place change
/// handling.
/// </summary>
public interface AbstractPlayerCamera : AbstractZoneCamera
{
    void Init(ZoneCamera startZone);
    void LateLoop(Place currentPlace, bool forcePosition = false);
    void OnChangePlace(AbstractZoneCamera newZone);
}
