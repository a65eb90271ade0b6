/*
 * Shows a bubble that spells out a rune sequence as translations, annotations or a fallback text,
 * placed near the rune on screen. EnterRune and ExitRune record which rune the pointer is over.
 * Loop then picks what to show and switches the GameObject on or off; while DisplayRappelToolTip
 * reports true, a journal or terminal bubble can take over from the hovered rune. LateLoop runs
 * after Loop and fills one text line per rune only when the rune key or resolution changes or the
 * journal is open; otherwise it just refreshes alpha and position. Init must run first, since it
 * builds the line pool and reads the base font size.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;

public class ToolTipUI : MonoBehaviour
{
    public string notFoundRuneText;
    public RectTransform anchor;
    public RectTransform bulle;
    public RectTransform center;
    public ToolTipTextUI textTemplate;
    public int asiaticSize;
    public Image borderLeft;
    public Image borderRight;
    public Image borderPivot;
    public RectTransform borderRightRoot;
    public RectTransform borderRightAnchor;

    /// <summary>
    /// Pool of line widgets. The template is entry 0, and LateLoop adds clones as longer sequences
    /// appear; clones are never removed, only hidden.
    /// </summary>
    private List<ToolTipTextUI> texts;
    /// <summary>
    /// Rune under the pointer, set by EnterRune and cleared by ExitRune or ForceExitRune.
    /// </summary>
    private AbstractRuneTip currentRune;
    /// <summary>
    /// What is actually shown. Loop resets it to currentRune on each call and replaces it with a
    /// bubble's translation while forced.
    /// </summary>
    private AbstractRuneTip runeToDisplay;
    private Animator animator;
    /// <summary>
    /// True while the last Loop chose a bubble. EnterRune ignores hovers then, and the next Loop
    /// clears the flag before deciding again.
    /// </summary>
    private bool forced;
    private int initialSize;
    /// <summary>
    /// Key of the last sequence whose lines were built, in the form language;rune;rune;. It is
    /// cleared whenever the tooltip is hidden.
    /// </summary>
    private string previousRuneId;

    public void Init()
    {
        gameObject.SetActive(true);

        // The template itself serves as the first line, so a one-rune sequence needs no clone.
        texts = new List<ToolTipTextUI>();
        texts.Add(textTemplate);
        animator = GetComponent<Animator>();

        gameObject.SetActive(false);
        currentRune = null;
        runeToDisplay = null;

        forced = false;
        // Font size used for languages outside the four Asian ones, which use asiaticSize instead.
        initialSize = textTemplate.text.fontSize;

        previousRuneId = "";
    }

    public void EnterRune(AbstractRuneTip rune)
    {
        // A forced bubble wins over pointer hovers until Loop releases it.
        if (forced)
        {
            return;
        }

        currentRune = rune;
        runeToDisplay = currentRune;
        animator.speed = 1.0f;
    }

    /// <summary>
    /// Returns true only when the tooltip GameObject ends up active.
    /// </summary>
    public bool Loop()
    {
        GameController gameController = GameController.GetInstance();

        runeToDisplay = currentRune;
        forced = false;
        // The bubble comes from the open journal first. Otherwise it comes from the terminal link
        // when that is shown, not ended and selected. Any other case gives no bubble.
        if (gameController.GetInputsController().DisplayRappelToolTip())
        {
            TerminalUI terminalUI = gameController.GetUIController().GetTerminalUI();

            BulleTradUI rune;
            if (gameController.GetJournal().IsOpened())
            {
                rune = gameController.GetJournal().GetBulleTrad();
            }
            else if (terminalUI.IsDisplayed() && !terminalUI.terminalLinkUI.IsEnd() && terminalUI.terminalLinkUI.IsSelected())
            {
                if (terminalUI.terminalLinkUI.GetCurrentBulle() == null)
                {
                    rune = null;
                }
                else
                {
                    rune = terminalUI.terminalLinkUI.GetCurrentBulle().trad;
                }

            }
            else
            {
                rune = null;
            }

            if (rune != null)
            {
                UIController uIController = gameController.GetUIController();
                // No bubble is forced while the main menu or the annotation panel is open, so the
                // hovered rune stays in effect.
                if (!uIController.mainMenu.IsOpen() && !uIController.annotationUI.IsOpen())
                {
                    runeToDisplay = rune;
                    forced = true;
                }
            }
        }

        if (runeToDisplay != null)
        {
            // Shown only if the rune is displayed, the game allows tooltips and the rune list is
            // non-empty; an empty list hides it.
            if (runeToDisplay.IsDisplayed() && gameController.CanDisplayToolTip() && runeToDisplay.GetRunes().Length != 0)
            {
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }
            }
            else
            {
                if (gameObject.activeSelf)
                {
                    gameObject.SetActive(false);
                }
            }

            return gameObject.activeSelf;
        }
        else
        {
            // With nothing to show, this returns false without hiding the object; LateLoop hides
            // it when it finds runeToDisplay null.
            return false;
        }
    }

    public void ExitRune(AbstractRuneTip rune)
    {
        // Only an exit from the very rune that was entered clears state, so a late exit from an
        // earlier rune cannot wipe a newer hover.
        if (rune == null || currentRune == null || rune.GetInstanceId() != currentRune.GetInstanceId())
        {
            return;
        }

        currentRune = null;
        runeToDisplay = null;
    }

    public void ForceExitRune()
    {
        currentRune = null;
        runeToDisplay = null;
        // Unlike ExitRune, this hides the tooltip at once instead of leaving it to LateLoop.
        gameObject.SetActive(false);
    }

    public void LateLoop(bool hasResolutionChanged)
    {
        if (gameObject.activeSelf)
        {
            if (runeToDisplay == null)
            {
                if (gameObject.activeSelf)
                {
                    gameObject.SetActive(false);
                }

                previousRuneId = "";
                return;
            }

            GameController gameController = GameController.GetInstance();

            // Builds the cache key from the language type and each rune id; for example, type 2
            // with runes 5 and 12 gives "2;5;12;".
            StringBuilder str = new StringBuilder();
            str.Append((int)runeToDisplay.GetLanguageType());
            str.Append(";");
            foreach (int runeId in runeToDisplay.GetRunes())
            {
                str.Append(runeId);
                str.Append(";");
            }
            string currentRuneId = str.ToString();

            // Lines are rebuilt when the key differs, after a resolution change, or on every frame
            // while the journal is open; otherwise only alpha and position are refreshed below.
            if (currentRuneId.Equals(previousRuneId) == false || hasResolutionChanged == true || gameController.GetJournal().IsOpened())
            {
                bool allTranslate = true;
                I18nType currentCharPage = gameController.GetPlateformController().GetOptions().i18n;
                int count = runeToDisplay.GetRunes().Length;
                int i = 0;
                int size;
                switch (currentCharPage)
                {
                    case I18nType.CHINESE_SIMPLIFIED:
                    case I18nType.CHINESE_TRADITIONAL:
                    case I18nType.JAPANESE:
                    case I18nType.KOREAN:
                        size = asiaticSize;
                        break;
                    default:
                        size = initialSize;
                        break;
                }

                // Grows the pool to one line per rune. Clones share the template's parent, so they
                // join the same layout.
                while (texts.Count < count)
                {
                    texts.Add(Instantiate(textTemplate, textTemplate.transform.parent));
                }

                foreach (ToolTipTextUI text in texts)
                {
                    if (i < count)
                    {
                        RuneData runeData = runeToDisplay.GetLanguage().GetRuneData(runeToDisplay.GetRunes()[i]);


                        if (text.gameObject.activeSelf == false)
                        {
                            text.gameObject.SetActive(true);
                        }

                        string trad;
                        // A translated rune shows its translation in upper case, or an empty
                        // string if none exists for this language, in the normal font. Any other
                        // rune shows its annotation (with " ?" added on key runes) or else
                        // notFoundRuneText, in the alternate font, and marks the sequence as not
                        // fully translated.
                        if (runeData.IsTranslated())
                        {
                            string buffer = runeData.GetTranslation(currentCharPage);
                            trad = buffer == null ? "" : buffer.ToUpper();
                            text.UpdateFont(false, textTemplate.text.color.a, currentCharPage);
                        }
                        else
                        {
                            if (runeData.HasAnnotation())
                            {
                                trad = runeData.GetAnnotation(true);
                                if (runeToDisplay.IsKeyRune())
                                {
                                    trad += " ?";
                                }
                            }
                            else
                            {
                                trad = notFoundRuneText;
                            }
                            text.UpdateFont(true, textTemplate.text.color.a, currentCharPage);
                            allTranslate = false;
                        }

                        // Words are separated by spaces, with no trailing space after the last
                        // one.
                        if (i < count - 1)
                        {
                            trad += " ";
                        }

                        text.text.text = trad;
                        text.text.fontSize = size;
                    }
                    else
                    {
                        // Lines beyond the current count are hidden, not destroyed, so they can be
                        // reused.
                        if (text.gameObject.activeSelf == true)
                        {
                            text.gameObject.SetActive(false);
                        }
                    }

                    i++;
                }

                // When every rune is translated, the per-rune lines give way to a single line
                // holding the translation of the whole sequence, and all other lines are hidden.
                // The font size set above stays on that first line.
                if (allTranslate)
                {
                    bool firstLoop = true;
                    foreach (ToolTipTextUI text in texts)
                    {
                        if (firstLoop)
                        {
                            if (text.gameObject.activeSelf == false)
                            {
                                text.gameObject.SetActive(true);
                            }

                            text.text.text = runeToDisplay.GetTranslation(currentCharPage).ToUpper();
                            text.UpdateFont(false, textTemplate.text.color.a, currentCharPage);
                            firstLoop = false;
                        }
                        else
                        {
                            if (text.gameObject.activeSelf == true)
                            {
                                text.gameObject.SetActive(false);
                            }

                        }
                    }
                }

                if (anchor.gameObject.activeSelf == false)
                {
                    anchor.gameObject.SetActive(true);
                }

                // The position is clamped before the layouts below are rebuilt, so the clamp reads
                // the bubble width from the previous layout.
                transform.position = ToolTipClampPosition(runeToDisplay.GetPosition());

                // Layouts are forced from the text lines outward to center, bulle and anchor, so
                // each container is sized around children already updated in this frame.
                foreach (ToolTipTextUI text in texts)
                {
                    LayoutRebuilder.ForceRebuildLayoutImmediate(text.textRect);
                }

                LayoutRebuilder.ForceRebuildLayoutImmediate(center);
                LayoutRebuilder.ForceRebuildLayoutImmediate(bulle);
                LayoutRebuilder.ForceRebuildLayoutImmediate(anchor);
            }
            else
            {
                foreach (ToolTipTextUI text in texts)
                {
                    // Line alphas follow the template's alpha, which this method does not change.
                    text.RefreshAlpha(textTemplate.text.color.a);
                }

                transform.position = ToolTipClampPosition(runeToDisplay.GetPosition());
            }

            // Borders are fully shown only at full template alpha; any fade hides them completely
            // rather than partially.
            if (textTemplate.text.color.a >= 1.0f)
            {
                borderLeft.color = Color.white;
                borderRight.color = Color.white;
                borderPivot.color = Color.black;
            }
            else
            {
                borderLeft.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                borderRight.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                borderPivot.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            }

            // The right border root is moved to its anchor's world position on every frame the
            // tooltip is active.
            borderRightRoot.position = borderRightAnchor.position;

            previousRuneId = currentRuneId;
        }
        else
        {
            // The key stays empty while the tooltip is hidden, so showing the same rune again
            // triggers a rebuild.
            previousRuneId = "";
        }
    }

    public Animator GetAnimator()
    {
        return animator;
    }

    /// <summary>
    /// Keeps the bubble on screen. The horizontal margin is half of the bubble width plus 10 and
    /// the vertical margin is 140, both scaled from 3840x2160. At 1920x1080 with a width of 590, x
    /// is clamped to [150, 1770] and y to [70, 1010]; z is unchanged.
    /// </summary>
    private Vector3 ToolTipClampPosition(Vector3 rawPosition)
    {
        Vector2 sizeRadius = new Vector2((bulle.rect.width + 10.0f) * 0.5f * Screen.width / 3840, 140.0f * Screen.height / 2160); //integrer les données 4k
        return new Vector3(Mathf.Clamp(rawPosition.x, sizeRadius.x, Screen.width - sizeRadius.x), Mathf.Clamp(rawPosition.y, sizeRadius.y, Screen.height - sizeRadius.y), rawPosition.z);
    }
}
