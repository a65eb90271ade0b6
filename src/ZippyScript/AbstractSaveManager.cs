/// <summary>
/// Contract for storing named save files as strings, with preload, a pending-operation query, a
/// loop and shutdown.
/// </summary>
public interface AbstractSaveManager
{
    void PreLoadData();
    bool IsInitialized();
    bool HasLoadDemoSave();
    string LoadFile(string fileName, out bool isCorrupted);
    bool SaveFile(string fileName, string save);
    void DeleteFile(string fileName);
    bool HasOperationInProgress();
    void Loop();
    void OnEnd();
}
