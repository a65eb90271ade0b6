using Rewired;
using Rewired.Integration.UnityUI;

public interface OverableUI : OverableInteractive
{

    InteractiveCursorType GetCursorType();
    bool AutoExit(bool forceExit);
    void CheckClick();
    bool IsDisplayed();
    bool ForceCusorOn();
    bool TryOpenJournal();
}
