/*
 * Drives the link tab of a terminal. A dialogue between two speakers is shown as speech bubbles in
 * left and right slots, and the player enters runes into the current bubble to translate it.
 * Resume binds a terminal definition and its interactive, RefreshState turns the saved state into
 * the index of the current speech, and Display lays out the bubbles, keyboard and speaker
 * animation from that index. OnValidEnd advances the index, saves it, redraws and, once the
 * terminal reports its end, starts the solve sequence. Loop and LateLoop tick the keyboard,
 * speaker link, bubbles and solve timer, but only while the tab is selected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TerminalLinkUI : MonoBehaviour, IEnumerable<BulleTradUI>
{
  public TerminalBulleUI[] bullesLeft;
  public TerminalBulleUI[] bullesRight;
  public TerminalLinkPnjsUI[] pnjsLinks;
  public GameObject parasites;

  private bool selected;
  private TerminalDefinition terminalDef;
  private TerminalInteractive terminalInteractive;
  private TerminalBulleUI overedBulle;
  /// <summary>
  /// Index of the speech the player is translating. It is kept equal to the interactive's state
  /// minus one, so state 3 means speech 2.
  /// </summary>
  private int overed;
  private TerminalLinkPnjsUI currentPnjLink;
  private LanguageType language;
  /// <summary>
  /// Seconds left of the solve pause. While it is above zero, IsOnAnimation reports true.
  /// </summary>
  private float needSolveLinkTimeLeft;

  public void Init()
  {
    this.selected = false;
    // The object is activated only while its children initialise, then hidden again until Display
    // selects it.
    this.gameObject.SetActive(true);
    foreach (var bulle in this.bullesLeft)
    {
      bulle.Init();
    }
    foreach (var bulle in this.bullesRight)
    {
      bulle.Init();
    }
    foreach (var link in this.pnjsLinks)
    {
      if (link != null)
      {
        link.Init();
      }
    }
    this.gameObject.SetActive(false);

    this.currentPnjLink = null;
    this.overedBulle = null;
    this.overed = 0;

    this.language = LanguageType.DEVOTS;
  }

  public void Resume(TerminalDefinition newTerminalDef, TerminalInteractive newTerminalInteractive)
  {
    this.terminalDef = newTerminalDef;
    this.terminalInteractive = newTerminalInteractive;
    // The noise overlay shows only for a terminal that has no speech lines and is not yet solved.
    this.parasites.SetActive(terminalDef.GetSpeechLines().Length == 0 && !terminalDef.IsEnd());
    this.RefreshState();
    this.Display(false, false);
  }

  public void OnOpen()
  {
    GameController.GetInstance().GetUIController().terminalKeyboardsUI.OnOpen();
  }

  public void RefreshState()
  {
    if (terminalInteractive == null)
    {
      this.overed = 0;
    } else
    {
      // State and overed are offset by one. OnValidEnd writes overed + 1 back, so the two stay in
      // step.
      this.overed = terminalInteractive.GetState() - 1;
    }
  }

  public void Display(bool newSelected, bool onResume)
  {
    TerminalKeyboardsUI terminalKeyboardsUI = GameController.GetInstance().GetUIController().terminalKeyboardsUI;
    
    this.selected = newSelected;
    // Every redraw cancels any pending solve pause, which is why OnValidEnd sets the timer after
    // calling Display.
    this.needSolveLinkTimeLeft = 0;
    this.gameObject.SetActive(this.selected);
    if (this.selected && terminalInteractive != null)
    {
      bool validateurAnimatorNeedStart = true;
      bool loopAnimatorNeedStart = true;
      int showBulleLeftIndex = -1;
      int showBulleRightIndex = -1;

      // Walks forward from the current speech to the last speech in the same speaker's run. With
      // sides left, left, right and overed 0, speeches 0 and 1 match and 1 and 2 differ, so
      // numLastBulle is 1.
      int numLastBulle = Mathf.Clamp(this.overed, 0, this.terminalDef.speechs.Length - 1);
      for (; numLastBulle < (this.terminalDef.speechs.Length - 1); numLastBulle++)
      {
        if (this.terminalDef.speechs[numLastBulle].rightSpeaking != this.terminalDef.speechs[numLastBulle + 1].rightSpeaking)
        {
          break;
        }
      }
      this.overedBulle = null;

      // Slot i on each side is offered speech numLastBulle - i, so slot 0 holds the newest speech
      // and higher slots go further back. Resume returns whether the slot accepted that speech for
      // its side, and only the first accepted slot starts its animator.
      for (int i = 0; i < this.bullesLeft.Length; i++)
      {
        TerminalBulleUI bulleLeft = this.bullesLeft[i];
        int numBulle = numLastBulle - i;

        if (numBulle >= 0)
        {
          if (bulleLeft.Resume(terminalDef, numBulle, false, validateurAnimatorNeedStart, numBulle == overed, numBulle < overed, numLastBulle))
          {
            validateurAnimatorNeedStart = false;
            showBulleLeftIndex = i;

            if (numBulle == overed)
            {
              overedBulle = bulleLeft;
            }
          }
        } else
        {
          bulleLeft.Hide();
        }
      }
      // showBulleLeftIndex ends at the highest accepted slot, which holds the oldest speech shown,
      // and only that slot gets its connector line.
      for (int i = 0; i < this.bullesLeft.Length; i++)
      {
        this.bullesLeft[i].trait.gameObject.SetActive(showBulleLeftIndex == i);
      }

      for (int i = 0; i < this.bullesRight.Length; i++)
      {
        TerminalBulleUI bulleRight = this.bullesRight[i];
        int numBulle = numLastBulle - i;
        if (numBulle >= 0)
        {
          if (bulleRight.Resume(terminalDef, numBulle, true, loopAnimatorNeedStart, numBulle == overed, numBulle < overed, numLastBulle))
          {
            loopAnimatorNeedStart = false;
            showBulleRightIndex = i;

            if (numBulle == overed)
            {
              overedBulle = bulleRight;
            }
          }
        } else
        {
          bulleRight.Hide();
        }
      }
      for (int i = 0; i < this.bullesRight.Length; i++)
      {
        this.bullesRight[i].trait.gameObject.SetActive(showBulleRightIndex == i);
      }

      // Past the last speech there is nothing to type, so the keyboard is hidden. Otherwise the
      // keyboard language follows the side of the current speech.
      if (overed >= terminalDef.speechs.Length)
      {
        terminalKeyboardsUI.Hide(false);
      } else {
        if (terminalDef.speechs[overed].rightSpeaking)
        {
          language = this.terminalDef.languageA;
        }
        else
        {
          language = this.terminalDef.languageB;
        }
        terminalKeyboardsUI.Show(language, true);
      }

      this.currentPnjLink = null;
      // Only the speaker link whose index equals the terminal number is shown and kept as
      // currentPnjLink. All others are hidden, and null entries are skipped.
      for (int i = 0; i < pnjsLinks.Length; i++)
      {
        if (pnjsLinks[i] != null)
        {
          if (currentPnjLink == null && i == terminalInteractive.terminalNumero)
          {
            // An empty or finished dialogue passes no speech to the speaker link.
            if (terminalDef.speechs.Length != 0 && overed < terminalDef.speechs.Length)
            {
              pnjsLinks[i].Show(this.terminalDef, this.terminalDef.speechs[overed], this.IsEnd(), onResume);
            } else
            {
              pnjsLinks[i].Show(this.terminalDef, null, this.IsEnd(), onResume);
            }
            this.currentPnjLink = pnjsLinks[i];
          } else
          {
            pnjsLinks[i].Hide();
          }
        }
      }
    } else
    {
      foreach (var bulle in this.bullesLeft)
      {
        bulle.Hide();
      }
      foreach (var bulle in this.bullesRight)
      {
        bulle.Hide();
      }
      terminalKeyboardsUI.Hide(false);
      foreach (var link in this.pnjsLinks)
      {
        if (link != null)
        {
          link.Hide();
        }
      }
    }
  }

  public bool IsSelected()
  {
    return this.selected;
  }

  public void EnterRune(RuneData runeData)
  {
    // Runes are only accepted when Display found a bubble for the current speech; otherwise they
    // are dropped.
    if (this.overedBulle != null)
    {
      this.overedBulle.EnterRune(runeData);
    }
  }

  public bool CanEnterRune()
  {
    return this.overedBulle != null;
  }

  public void Loop()
  {
    if (this.selected)
    {
      GameController.GetInstance().GetUIController().terminalKeyboardsUI.Loop();
      if (this.currentPnjLink != null)
      {
        this.currentPnjLink.Loop();
      }
      if (this.needSolveLinkTimeLeft > 0)
      {
        this.needSolveLinkTimeLeft -= Time.deltaTime;
      }
    }
  }

  public void LateLoop()
  {
    if (this.selected)
    {
      foreach (var bulle in this.bullesLeft)
      {
        bulle.LateLoop();
      }
      foreach (var bulle in this.bullesRight)
      {
        bulle.LateLoop();
      }
    }
  }

  public void OnValidEnd()
  {
    if (overedBulle != null)
    {
      overedBulle.OnValidEnd();
      // The order matters: advance the index, persist it as state overed + 1, redraw with the new
      // index, then check for the end.
      overed++;

      if (this.terminalInteractive != null)
      {
        this.terminalInteractive.ForceState(this.overed + 1, false);
        this.terminalInteractive.Save();
      }

      this.Display(true, false);
      
      if (this.IsEnd())
      {
        GameController gameController = GameController.GetInstance();

        gameController.GetUIController().GetTerminalUI().RefreshLinkAchivements();

        gameController.GetPlaceController().PlayStringer("Lien");
        // This is set after Display, which would otherwise zero it, so the solve pause keeps
        // IsOnAnimation true for solveLinkTime.
        this.needSolveLinkTimeLeft = this.terminalDef.solveLinkTime;
        gameController.GetUIController().GetTerminalUI().SolveLink(this.terminalDef);
      }
    }
  }

  public void OnUnvalidEnd()
  {
    if (overedBulle != null)
    {
      overedBulle.OnUnvalidEnd();
    }
  }

  public bool IsOnAnimation()
  {
    // && binds before ||, so this is true when the current bubble animates, the keyboard animates
    // or the solve pause is running.
    return this.overedBulle != null && this.overedBulle.IsOnAnimation() || GameController.GetInstance().GetUIController().terminalKeyboardsUI.IsOnAnimation() || this.needSolveLinkTimeLeft > 0;
  }

  public void TryTrigger()
  {
    if (currentPnjLink != null)
    {
      currentPnjLink.TryTrigger();
    }
  }

  public TerminalLanguageUI GetCurentTerminalLanguageUI()
  {
    return GameController.GetInstance().GetUIController().terminalKeyboardsUI.GetCurrentTerminalLanguage();
  }

  public IEnumerator<BulleTradUI> GetEnumerator()
  {
    // Yields at most one translation per slot index, preferring the left bubble when both are
    // active. Inactive indices yield nothing.
    for (int i = 0; i < Mathf.Max(bullesLeft.Length, bullesRight.Length); i++)
    {
      if (i < bullesLeft.Length && bullesLeft[i].gameObject.activeSelf)
      {
        yield return bullesLeft[i].trad;
      }
      else if (i < bullesRight.Length && bullesRight[i].gameObject.activeSelf)
      {
        yield return bullesRight[i].trad;
      }
    }
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }

  public bool IsEnd()
  {
    return terminalDef.IsEnd();
  }

  public TerminalBulleUI GetCurrentBulle()
  {
    // Assumes bullesRight has at least as many slots as bullesLeft. A slot whose validation
    // animator is active wins. At the first index where neither side is active, the method returns
    // the bubble just before it, left first, or left slot 0 when nothing is active.
    for (int candidat = 0; candidat < bullesLeft.Length; candidat++)
    {
      if (!bullesLeft[candidat].gameObject.activeSelf && !bullesRight[candidat].gameObject.activeSelf)
      {
        if (candidat == 0)
        {
          return bullesLeft[0];
        }
        else
        {
          if (bullesLeft[candidat - 1].gameObject.activeSelf)
          {
            return bullesLeft[candidat - 1];
          }
          else
          {
            return bullesRight[candidat - 1];
          }
        }
      }
      else
      {
        if (bullesLeft[candidat].validateurAnimator.gameObject.activeSelf)
        {
          return bullesLeft[candidat];
        }
        else if (bullesRight[candidat].validateurAnimator.gameObject.activeSelf)
        {
          return bullesRight[candidat];
        }
      }
    }
    // Reached when every index has an active bubble and none is validating. It falls back to the
    // left slot at the current speech index, if that slot exists.
    if (overed >= 0 && overed < bullesLeft.Length)
    {
      return bullesLeft[overed];
    }
    return null;
  }

  public int GetBulleToSelect()
  {
    // Counts slot indices with any active bubble and subtracts that count from the current speech
    // index. With overed 5 and three indices showing, the result is 2.
    int nbBullesOn = 0;
    for (int i = 0; i < bullesLeft.Length; i++)
    {
      if (bullesLeft[i].gameObject.activeSelf || bullesRight[i].gameObject.activeSelf)
      {
        nbBullesOn++;
      }
    }

    return this.overed - nbBullesOn;
  }
}
