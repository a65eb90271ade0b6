/*
 * Drives up to two optional TerminalPnj characters for a terminal link, checking each for null
 * before every call. For each character, Show picks the final triggers when isEnd is set, a
 * placeholder pair when there is no speech, or the speech's own triggers. The speaking side is
 * flipped when invertSpeakingOrder is set.
 */
using UnityEngine;

public class TerminalLinkPnjsUI : MonoBehaviour
{
    public TerminalPnj pnjA;
    public TerminalPnj pnjB;

    /// <summary>
    /// The object is on only while the characters initialise and is deactivated afterwards.
    /// </summary>
    public void Init()
    {
        gameObject.SetActive(true);
        if (pnjA != null)
        {
            pnjA.Init();
        }
        if (pnjB != null)
        {
            pnjB.Init();
        }
        gameObject.SetActive(false);
    }

    public void Show(TerminalDefinition terminalDef, TerminalDefinition.TerminalSpeech terminalSpeech, bool isEnd, bool onResume)
    {
        gameObject.SetActive(true);
        ShowPNJ(pnjA, terminalDef, terminalSpeech, isEnd, onResume);
        ShowPNJ(pnjB, terminalDef, terminalSpeech, isEnd, onResume);
    }

    public void Loop()
    {
        if (pnjA != null)
        {
            pnjA.TryForceEndAction();
        }
        if (pnjB != null)
        {
            pnjB.TryForceEndAction();
        }
    }

    public void ShowPNJ(TerminalPnj pnj, TerminalDefinition terminalDef, TerminalDefinition.TerminalSpeech terminalSpeech, bool isEnd, bool onResume)
    {
        if (pnj != null)
        {
            if (isEnd)
            {
                pnj.Show(terminalDef.finalTriggerA, terminalDef.finalTriggerB, terminalDef.finalRightSpeaking, true, onResume);
            }
            else if (terminalSpeech == null)
            {
                // Without a speech, both triggers are the literal "Nope", with side false and the
                // object flag false.
                pnj.Show("Nope", "Nope", false, false, onResume);
            }
            else
            {
                // invertSpeakingOrder flips only the side flag. The triggers are still passed A
                // then B.
                if (terminalSpeech.invertSpeakingOrder)
                {
                    pnj.Show(terminalSpeech.triggerA, terminalSpeech.triggerB, !terminalSpeech.rightSpeaking, terminalSpeech.showObject, onResume);
                }
                else
                {
                    pnj.Show(terminalSpeech.triggerA, terminalSpeech.triggerB, terminalSpeech.rightSpeaking, terminalSpeech.showObject, onResume);
                }
            }
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        if (pnjA != null)
        {
            pnjA.Hide();
        }
        if (pnjB != null)
        {
            pnjB.Hide();
        }
    }

    public void TryTrigger()
    {
        if (pnjA != null)
        {
            pnjA.TryTrigger();
        }
        if (pnjB != null)
        {
            pnjB.TryTrigger();
        }
    }

    /// <summary>
    /// True while either present character reports an animation.
    /// </summary>
    public bool IsOnAnimation()
    {
        return (pnjA != null && pnjA.IsOnAnimation()) || (pnjB != null && pnjB.IsOnAnimation());
    }
}
