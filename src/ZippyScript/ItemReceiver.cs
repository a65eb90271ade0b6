/// <summary>
/// Contract for a receiver of an ItemDefinition, with a readiness check and an error-sound flag.
/// </summary>
public interface ItemReceiver
{
    bool CanReceiveItem();
    void OnItem(ItemDefinition item);
    bool PlayItemErrorSound();
}
