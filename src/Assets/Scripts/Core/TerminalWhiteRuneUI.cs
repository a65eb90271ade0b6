/*
 * Shows a rune's small sprite at its native size; it starts hidden after Init and is toggled by
 * Show and Hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class TerminalWhiteRuneUI : MonoBehaviour
{
    public Image runeImg;

    public void Init()
    {
        gameObject.SetActive(false);
    }

    public void Show(RuneDefinition runeDef)
    {
        runeImg.sprite = runeDef.smallRune;
        runeImg.SetNativeSize();
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

}
