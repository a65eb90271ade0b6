/*
 * Represents the keyboard for one language. It binds its keys to that language's rune order and
 * builds a UIHexaBrowser over them on first request. Both Init and Show give key i the id
 * runeOrder[i], or rune id 0 past the end of the order. Init does the first binding, and Show
 * rebinds through Resume each time the keyboard appears.
 */
using UnityEngine;

public class TerminalLanguageUI : MonoBehaviour
{
    public LanguageType language;
    public TerminalKeyUI[] keys;

    public int nbRaw;
    public int nbLine;
    public bool firstRawUp;
    public bool addOnLine2;
    private UIHexaBrowser browser;

    public void Init()
    {
        LanguageData languageData = GameController.GetInstance().GetLanguageController().GetLanguageData(language);
        int[] runeOrder = languageData.GetRunesOrder(keys.Length);
        // The object is on only during key setup and off again afterwards, so the keyboard starts
        // hidden.
        gameObject.SetActive(true);
        for (int cpt = 0; cpt < keys.Length; cpt++)
        {
            if (cpt < runeOrder.Length)
            {
                keys[cpt].Init(languageData, runeOrder[cpt]);
            }
            else
            {
                keys[cpt].Init(languageData, 0);
            }
        }
        gameObject.SetActive(false);
        browser = null;
    }

    /// <summary>
    /// Resets the browser to position 0,0, but only once GetBrowser has built it.
    /// </summary>
    public void OnOpen()
    {
        if (browser != null)
        {
            browser.ResetPosition(0, 0);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        LanguageData languageData = GameController.GetInstance().GetLanguageController().GetLanguageData(language);
        int[] runeOrder = languageData.GetRunesOrder(keys.Length);
        for (int cpt = 0; cpt < keys.Length; cpt++)
        {
            if (cpt < runeOrder.Length)
            {
                keys[cpt].Resume(runeOrder[cpt]);
            }
            else
            {
                keys[cpt].Resume(0);
            }
        }
    }

    public void Loop()
    {
        if (gameObject.activeSelf)
        {
            foreach (TerminalKeyUI terminalKeyUI in keys)
            {
                terminalKeyUI.Loop();
            }
        }
    }

    public void Hide()
    {
        foreach (TerminalKeyUI terminalKeyUI in keys)
        {
            // Each key leaves its hover state before the keyboard is deactivated.
            terminalKeyUI.ForceExit();
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Keys fill the grid column by column. With addOnLine2 the grid gets one extra row, which an
    /// even column leaves null after nbLine keys. For example, with nbLine 2 the keys land at
    /// (0,0), (1,0), (0,1), (1,1), (2,1), (0,2), so even columns hold 2 keys and odd columns 3.
    /// </summary>
    public AbstractUIBrowser GetBrowser()
    {
        if (browser == null)
        {
            OverableUI[][] array = new OverableUI[nbLine + (addOnLine2 ? 1 : 0)][];
            for (int cpt2 = 0; cpt2 < array.Length; cpt2++)
            {
                array[cpt2] = new OverableUI[nbRaw];
            }
            int cpt = 0;
            int cpt3 = 0;
            foreach (TerminalKeyUI terminalKeyUI in keys)
            {
                if (addOnLine2 && cpt3 % 2 == 0 && cpt == nbLine)
                {
                    array[cpt][cpt3] = null;
                    cpt3++;
                    array[0][cpt3] = terminalKeyUI;
                    cpt = 1;
                }
                else
                {
                    array[cpt][cpt3] = terminalKeyUI;
                    cpt++;
                    if (cpt >= array.Length)
                    {
                        cpt = 0;
                        cpt3++;
                    }
                }
            }
            browser = new UIHexaBrowser(GetInstanceID(), array, false, firstRawUp, false, 0);
            // With a mouse, the browser is built but quit right away.
            if (GameController.GetInstance().GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE)
            {
                browser.QuitBrowser();
            }
        }
        return browser;
    }
}
