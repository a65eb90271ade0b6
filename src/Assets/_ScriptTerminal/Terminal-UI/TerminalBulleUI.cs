/*
 * Shows one speech bubble of a terminal conversation. The white row shows the rune definitions of
 * the line in one language, and the black row holds slots where runes are entered in the other
 * language. Resume fills both rows from a TerminalDefinition speech, growing pools of widgets
 * cloned from the two templates and hiding the surplus. EnterRune then walks a cursor through the
 * displayed black slots. When no displayed slot is left, it fires the validator animator.
 * onAnimation blocks input until OnValidEnd or OnUnvalidEnd clears it. Init must run before
 * Resume, since Init creates the pools.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TerminalBulleUI : MonoBehaviour
{
    public TerminalWhiteRuneUI whiteRuneTemplate;
    public TerminalBlackRuneUI blackRuneTemplate;
    public RectTransform whiteRuneLayoutRect;
    public RectTransform whiteLayoutRect;
    public RectTransform blackBlackLayoutRect;
    public RectTransform blackLayoutRect;
    public RectTransform layoutRect;
    public Image pointe;
    public Image trait;
    public Image leftBarde;
    public Image rightBarde;
    public BulleTradUI trad;
    public Animator validateurAnimator;
    public Image validateurImg;

    /// <summary>
    /// Pools of rune widgets. Index 0 is always the scene template. Clones are appended and kept
    /// for reuse by later Resume calls.
    /// </summary>
    private List<TerminalWhiteRuneUI> whiteRunes;
    private List<TerminalBlackRuneUI> blackRunes;
    /// <summary>
    /// Index of the black slot the next EnterRune writes into. Resume and OnUnvalidEnd reset it to
    /// 0.
    /// </summary>
    private int cursorPosition;
    /// <summary>
    /// True from the moment validation is triggered until an animation end callback clears it.
    /// While it is set, EnterRune does nothing.
    /// </summary>
    private bool onAnimation;

    /// <summary>
    /// Each template becomes the first widget of its pool. The bubble then stays inactive until
    /// Resume shows it.
    /// </summary>
    public void Init()
    {
        whiteRuneTemplate.Init();
        whiteRunes = new List<TerminalWhiteRuneUI>();
        whiteRunes.Add(whiteRuneTemplate);

        blackRuneTemplate.Init();
        blackRunes = new List<TerminalBlackRuneUI>();
        blackRunes.Add(blackRuneTemplate);

        cursorPosition = 0;
        onAnimation = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The bubble is shown and true returned only when the speech's rightSpeaking matches
    /// alignOnRight. Otherwise the bubble is hidden and false returned, so a left and a right
    /// bubble can both be given the same line and only one appears.
    /// </summary>
    public bool Resume(TerminalDefinition terminalDefinition, int lineId, bool alignOnRight, bool displayPointe, bool isOver, bool isValided, int lineMax)
    {
        TerminalDefinition.TerminalSpeech terminalSpeech = terminalDefinition.speechs[lineId];
        if (terminalSpeech.rightSpeaking == alignOnRight)
        {
            LanguageController languageController = GameController.GetInstance().GetLanguageController();
            LanguageData languageW;
            LanguageData languageB;
            int[] arrayW, arrayB;
            // A right-aligned bubble puts language B and runesB in the white row and language A in
            // the black row; a left-aligned one does the reverse. For example, with alignOnRight
            // false the white row shows runesA read in languageA.
            if (alignOnRight)
            {
                languageW = languageController.GetLanguageData(terminalDefinition.languageB);
                languageB = languageController.GetLanguageData(terminalDefinition.languageA);
                arrayW = terminalSpeech.runesB;
                arrayB = terminalSpeech.runesA;
            }
            else
            {
                languageW = languageController.GetLanguageData(terminalDefinition.languageA);
                languageB = languageController.GetLanguageData(terminalDefinition.languageB);
                arrayW = terminalSpeech.runesA;
                arrayB = terminalSpeech.runesB;
            }
            // Both barde images appear only when the white row's language is BARDES.
            leftBarde.gameObject.SetActive(languageW.GetLanguageType() == LanguageType.BARDES);
            rightBarde.gameObject.SetActive(languageW.GetLanguageType() == LanguageType.BARDES);
            gameObject.SetActive(true);

            int cpt = 0;
            // Pools only grow. A 5-rune line after a 3-rune line clones two more widgets, and a
            // later 2-rune line hides the extra three instead of destroying them.
            while (whiteRunes.Count < arrayW.Length)
            {
                TerminalWhiteRuneUI rune = Instantiate(whiteRuneTemplate, whiteRuneTemplate.transform.parent);
                rune.Init();
                whiteRunes.Add(rune);
            }
            foreach (TerminalWhiteRuneUI whiteRune in whiteRunes)
            {
                if (cpt < arrayW.Length)
                {
                    whiteRune.Show(languageW.GetRuneData(arrayW[cpt]).GetDefinition());
                }
                else
                {
                    whiteRune.Hide();
                }
                cpt++;
            }
            while (blackRunes.Count < arrayB.Length)
            {
                TerminalBlackRuneUI rune = Instantiate(blackRuneTemplate, blackRuneTemplate.transform.parent);
                rune.Init();
                blackRunes.Add(rune);
            }
            cpt = 0;
            foreach (TerminalBlackRuneUI blackRune in blackRunes)
            {
                if (cpt < arrayB.Length)
                {
                    // The second argument is true for the last slot of a left bubble and the first
                    // slot of a right bubble. The last argument is true only for slot 0. For
                    // example, a left bubble with 4 runes passes true as the second argument only
                    // at cpt 3.
                    blackRune.Show(languageB.GetRuneData(arrayB[cpt]), (!alignOnRight && cpt == arrayB.Length - 1) || (alignOnRight && cpt == 0), isOver, isValided, cpt == 0);
                }
                else
                {
                    blackRune.Hide();
                }
                cpt++;
            }

            pointe.gameObject.SetActive(displayPointe);

            // The rects are rebuilt immediately, in this order, before trad.InitTerminal gets the
            // pointe transform, so sizes are current in this frame rather than at the next layout
            // pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(whiteRuneLayoutRect);
            LayoutRebuilder.ForceRebuildLayoutImmediate(whiteLayoutRect);
            LayoutRebuilder.ForceRebuildLayoutImmediate(blackBlackLayoutRect);
            LayoutRebuilder.ForceRebuildLayoutImmediate(blackLayoutRect);
            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutRect);
            trad.InitTerminal(terminalDefinition.GetSpeechLines(), lineId, lineMax, pointe.transform);

            // The validator is visible only when isOver is set. LateLoop depends on that
            // visibility.
            validateurAnimator.gameObject.SetActive(isOver);
            cursorPosition = 0;
            onAnimation = false;

            return true;
        }
        else
        {
            Hide();
            return false;
        }
    }

    public void Hide()
    {
        trad.Desactivate();
        validateurAnimator.gameObject.SetActive(false);
        onAnimation = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// While the validator is active, its Image colour is copied every frame to each pooled black
    /// rune, hidden ones included.
    /// </summary>
    public void LateLoop()
    {
        if (validateurAnimator.gameObject.activeSelf)
        {
            foreach (TerminalBlackRuneUI blackRuneUI in blackRunes)
            {
                blackRuneUI.ChangeValidateurColor(validateurImg.color);
            }
        }
    }

    /// <summary>
    /// If the current slot is displayed, runeData is written into it and the cursor moves on. If
    /// the next slot is also displayed, it is selected with a snap sound. Otherwise every pooled
    /// black rune is checked with IsValid, and the validator gets "Valid" or "Unvalid". For
    /// example, with 3 displayed slots the third entry moves the cursor to 3, so validation starts.
    /// </summary>
    public void EnterRune(RuneData runeData)
    {
        if (!onAnimation)
        {
            // The list is copied to an array only to index it by cursorPosition.
            TerminalBlackRuneUI[] array = blackRunes.ToArray();
            if (cursorPosition < array.Length && array[cursorPosition].IsDisplayed())
            {
                array[cursorPosition].SetRune(runeData);
                cursorPosition++;
            }

            // The line counts as complete both at the end of the pool and at a hidden pooled slot.
            if (cursorPosition < array.Length && array[cursorPosition].IsDisplayed())
            {
                GameController.GetInstance().PlayGlobalSound("Play_runes_snap", false);
                array[cursorPosition].Select();
            }
            else
            {
                bool isValid = true;
                foreach (TerminalBlackRuneUI terminalBlackRuneUI in blackRunes)
                {
                    if (!terminalBlackRuneUI.IsValid())
                    {
                        isValid = false;
                        break;
                    }
                }
                if (isValid)
                {
                    GameController.GetInstance().PlayGlobalSound("Play_runes_glow", false);
                    validateurAnimator.SetTrigger("Valid");
                }
                else
                {
                    GameController.GetInstance().PlayGlobalSound("Play_runes_incorrect", false);
                    validateurAnimator.SetTrigger("Unvalid");
                }
                onAnimation = true;
            }
        }
    }

    /// <summary>
    /// Only input is re-enabled here. The cursor stays past the last displayed slot, so any further
    /// EnterRune skips writing and goes straight back to validation.
    /// </summary>
    public void OnValidEnd()
    {
        onAnimation = false;
    }

    /// <summary>
    /// The cursor returns to 0. The first displayed black slot is selected and every other
    /// displayed slot is cleaned, so the whole line must be entered again. Hidden slots are left as
    /// they are.
    /// </summary>
    public void OnUnvalidEnd()
    {
        bool isFirst = true;
        onAnimation = false;
        cursorPosition = 0;
        foreach (TerminalBlackRuneUI terminalBlackRuneUI in blackRunes)
        {
            if (terminalBlackRuneUI.IsDisplayed())
            {
                if (isFirst)
                {
                    terminalBlackRuneUI.Select();
                    isFirst = false;
                }
                else
                {
                    terminalBlackRuneUI.Clean();
                }
            }
        }
    }

    public bool IsOnAnimation()
    {
        return onAnimation;
    }

    /// <summary>
    /// Returns the live pool, including hidden widgets beyond the current line.
    /// </summary>
    public List<TerminalBlackRuneUI> GetRunes()
    {
        return blackRunes;
    }
}
