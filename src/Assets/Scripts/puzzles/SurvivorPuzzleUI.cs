/*
 * Drives the three SurvivorCardUI cards in order with a state from 0 to 4, which it returns to
 * SurvivorPuzzle. Swap shows the card and the step marker for the current state. Loop removes the
 * hideClic blocker and adds runes once the zoom is settled. When the current card is solved, Loop
 * launches its animation, increments the state, raises the blocker, starts the swapper and queues
 * journal page 4, 5 or 6. That page is revealed once all animations stop. GetBrowser caches one
 * UIBrowser per card.
 */
using System.Collections.Generic;
using UnityEngine;

public class SurvivorPuzzleUI : MonoBehaviour, AbstractPadUI
{
    public SurvivorCardUI survivorPuzzleUI1;
    public SurvivorCardUI survivorPuzzleUI2;
    public SurvivorCardUI survivorPuzzleUI3;
    /// <summary>
    /// While active it blocks the solve checks and the adding of runes; Loop deactivates it once no
    /// animation or transition runs and the zoom is on.
    /// </summary>
    public GameObject hideClic;
    /// <summary>
    /// Only steps[state - 1] is active, so state 1 lights steps[0] and state 0 lights none.
    /// </summary>
    public GameObject[] steps;
    public GameObject stepBack;
    public SurvivorPuzzleSwapper swapper;
    public Animator fade;
    public GameObject back;
    private UIBrowser browser1;
    private UIBrowser browser2;
    private UIBrowser browser3;
    /// <summary>
    /// 0 is not started, 1 to 3 is the current card and 4 means all three are solved.
    /// </summary>
    private int state;
    /// <summary>
    /// Page to reveal; -1 means none, and only values above 0 are opened.
    /// </summary>
    private int journalToOpen;

    public void Init()
    {
        this.survivorPuzzleUI1.Init();
        this.survivorPuzzleUI2.Init();
        this.survivorPuzzleUI3.Init();
        this.swapper.Init(this);
        this.fade.gameObject.SetActive(true);
    }

    public void Resume(int newState)
    {
        this.state = newState;
        this.swapper.Resume();
        // Shows the card that matches the restored state.
        this.Swap();
        this.hideClic.SetActive(true);
        this.fade.gameObject.SetActive(false);
        this.journalToOpen = -1;
        this.back.SetActive(false);
    }

    public void TryLaunchActivaition()
    {
        this.fade.gameObject.SetActive(true);
        // The first activation moves state 0 to 1 and plays Activation; any later entry triggers
        // SkipAnimation instead.
        if (this.state == 0)
        {
            this.state = 1;
            this.Swap();
            this.fade.SetTrigger("Activation");
        }
        else
        {
            this.fade.SetTrigger("SkipAnimation");
        }
        this.back.SetActive(true);
    }

    public void Swap()
    {
        switch (this.state)
        {
            case 1:
                this.survivorPuzzleUI1.Resume();
                this.survivorPuzzleUI2.Hide();
                this.survivorPuzzleUI3.Hide();
                break;
            case 2:
                this.survivorPuzzleUI1.Hide();
                this.survivorPuzzleUI2.Resume();
                this.survivorPuzzleUI3.Hide();
                break;
            case 3:
                this.survivorPuzzleUI1.Hide();
                this.survivorPuzzleUI2.Hide();
                this.survivorPuzzleUI3.Resume();
                break;
            default:
                this.survivorPuzzleUI1.Hide();
                this.survivorPuzzleUI2.Hide();
                this.survivorPuzzleUI3.Hide();
                break;
        }
        for (int i = 0; i < this.steps.Length; i++)
        {
            this.steps[i].gameObject.SetActive(i == this.state - 1);
        }
        // The step back is shown only for states 1 to 3.
        this.stepBack.gameObject.SetActive(state > 0 && state < 4);
    }

    public void OpenJournal()
    {
        if (this.journalToOpen > 0)
        {
            // Reveals the page in the RECLUS language data, then resets to -1 so it happens once.
            GameController.GetInstance().GetLanguageController().GetLanguageData(LanguageType.RECLUS).RevelePage(this.journalToOpen, false, true, true);
            this.journalToOpen = -1;
        }
    }

    public int Loop()
    {
        GameController gameController = GameController.GetInstance();
        if (this.hideClic.activeSelf && !this.IsOnAnimation())
        {
            UIController uIController = gameController.GetUIController();
            if (!uIController.cutoffUI.IsOnTransition() && uIController.closeZoomUI.IsOnZoom())
            {
                this.hideClic.SetActive(false);
                switch (this.state)
                {
                    case 1:
                        this.survivorPuzzleUI1.AddRunes();
                        break;
                    case 2:
                        this.survivorPuzzleUI2.AddRunes();
                        break;
                    case 3:
                        this.survivorPuzzleUI3.AddRunes();
                        break;
                }
            }
        }
        // The queued page waits until both the swapper and the current card stop animating.
        if (this.journalToOpen > 0 && !this.IsOnAnimation())
        {
            this.OpenJournal();
        }
        switch (this.state) {
            case 1:
                this.survivorPuzzleUI1.Loop();
                // The solve check is skipped while dragging or while the blocker is up, so a rune
                // still being dragged does not count.
                if (!this.hideClic.activeSelf && !gameController.GetInputsController().IsDragging() && this.survivorPuzzleUI1.IsSolved())
                {
                    this.survivorPuzzleUI1.LaunchSolvedAnimation();
                    // Loop returns the new state this frame; the next card appears only when Swap
                    // runs again.
                    this.state++;
                    this.hideClic.SetActive(true);
                    this.swapper.Launch();
                    // Card 1 queues page 4, card 2 page 5 and card 3 page 6.
                    this.journalToOpen = 4;
                }
                break;
            case 2:
                this.survivorPuzzleUI2.Loop();
                if (!this.hideClic.activeSelf && !gameController.GetInputsController().IsDragging() && this.survivorPuzzleUI2.IsSolved())
                {
                    this.survivorPuzzleUI2.LaunchSolvedAnimation();
                    this.state++;
                    this.hideClic.SetActive(true);
                    this.swapper.Launch();
                    this.journalToOpen = 5;
                }
                break;
            case 3:
                this.survivorPuzzleUI3.Loop();
                if (!this.hideClic.activeSelf && !gameController.GetInputsController().IsDragging() && this.survivorPuzzleUI3.IsSolved())
                {
                    this.survivorPuzzleUI3.LaunchSolvedAnimation();
                    this.state++;
                    this.hideClic.SetActive(true);
                    this.swapper.Launch();
                    this.journalToOpen = 6;
                }
                break;
        }
        return this.state;
    }

    public void Stop()
    {
        // Raising the blocker makes the next Loop add the runes again after the zoom settles.
        this.hideClic.SetActive(true);
    }

    public void Quit()
    {
        this.hideClic.SetActive(true);
        switch (this.state)
        {
            case 1:
                this.survivorPuzzleUI1.Quit();
                break;
            case 2:
                this.survivorPuzzleUI2.Quit();
                break;
            case 3:
                this.survivorPuzzleUI3.Quit();
                break;
            case 4:
                // In state 4 there is no card to quit, so the fade gets the Wait trigger instead.
                this.fade.SetTrigger("Wait");
                break;
        }
        this.fade.gameObject.SetActive(false);
        this.back.SetActive(false);
    }

    public AbstractUIBrowser GetBrowser()
    {
        switch (this.state)
        {
            case 1:
                if (this.browser1 == null)
                {
                    // Built once per card from that card's overable UIs as a single row, then
                    // reused on every later call.
                    this.browser1 = new UIBrowser(this.survivorPuzzleUI1.GetInstanceID(), new OverableUI[][] { this.survivorPuzzleUI1.GetOverableUIs() }, 0, 0);
                }
                return this.browser1;
            case 2:
                if (this.browser2 == null)
                {
                    this.browser2 = new UIBrowser(this.survivorPuzzleUI2.GetInstanceID(), new OverableUI[][] { this.survivorPuzzleUI2.GetOverableUIs() }, 0, 0);
                }
                return this.browser2;
            case 3:
                if (this.browser3 == null)
                {
                    this.browser3 = new UIBrowser(this.survivorPuzzleUI3.GetInstanceID(), new OverableUI[][] { this.survivorPuzzleUI3.GetOverableUIs() }, 0, 0);
                }
                return this.browser3;
            default:
                return null;
        }
    }

    public int GetBrowserId()
    {
        switch (this.state)
        {
            case 1:
                return this.survivorPuzzleUI1.GetInstanceID();
            case 2:
                return this.survivorPuzzleUI2.GetInstanceID();
            case 3:
                return this.survivorPuzzleUI3.GetInstanceID();
            default:
                // Outside states 1 to 3 the id is this component's own instance ID.
                return this.GetInstanceID();
        }
    }

    public IEnumerable<BulleTradUI> GetBulles()
    {
        return null;
    }

    public bool IsOnAnimation()
    {
        // The swapper's animation is checked before the current card's.
        if (this.swapper.IsOnAnimation())
        {
            return true;
        }
        switch (state)
        {
            case 1:
                return this.survivorPuzzleUI1.IsOnAnimation();
            case 2:
                return this.survivorPuzzleUI2.IsOnAnimation();
            case 3:
                return this.survivorPuzzleUI3.IsOnAnimation();
            default:
                return false;
        }
    }
}
