/*
 * Base class for UI browsers. Each browser receives a fixed integer id at construction, and
 * subclasses implement position reset, selection refresh and quitting.
 */
using System.Collections.Generic;

public abstract class AbstractUIBrowser {

    public abstract void ResetPosition(int newI, int newJ);
    public abstract void RefreshSelectedUI(OverableUI previsouSelectedUI, PadStick padStick, IEnumerable<BulleTradUI> bulles, bool isCursorOff);
    public abstract void QuitBrowser();

    public AbstractUIBrowser(int newBrowserId) {
        browserId = newBrowserId;
    }

    public int GetBrowserId() {
        return browserId;
    }


    #region Private Members

    private int browserId;

    #endregion
}
