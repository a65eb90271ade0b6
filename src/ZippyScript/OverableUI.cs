/*
 * Extends the hover contract with a cursor type, click checking, display state, exit handling and
 * journal queries.
 */
using Rewired;

public interface OverableUI : OverableInteractive
{

    InteractiveCursorType GetCursorType();
    bool AutoExit(bool forceExit);
    void CheckClick();
    bool IsDisplayed();
    bool ForceCusorOn();
    bool TryOpenJournal();
}
