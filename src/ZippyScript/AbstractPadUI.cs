/*
 * Contract exposing a UI browser, its integer id and its translation bubbles.
 */
using System.Collections.Generic;

public interface AbstractPadUI
{
    AbstractUIBrowser GetBrowser();
    int GetBrowserId();
    IEnumerable<BulleTradUI> GetBulles();
}
