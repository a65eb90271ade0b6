/*
 * Coordinates a terminal screen made of navigation, status, travel, link and transition panels. It
 * forwards Init, Resume, Loop and LateLoop to those panels and switches tabs between travel,
 * status and link. Init must run first to wire the canvas camera and the end-of-link browser.
 * Resume then binds a terminal and hides the backdrop and effects, while Open and Close toggle the
 * backdrop, effects and camera colour effect only while the terminal is displayed. A solved link
 * is queued through SolveLink and played by Loop once no panel animates. Achievements are derived
 * from the travel buttons' target definitions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TerminalUI : MonoBehaviour, AbstractPadUI
{
    public enum TerminalOngletType
    {
        TRAVEL,
        STATUS,
        LINK
    }

    public TerminalNavigationUI terminalNavigationUI;
    public TerminalStatusUI terminalStatusUI;
    public TerminalTravelUI terminalTravelUI;
    public TerminalLinkUI terminalLinkUI;
    public TerminalTransitionUI terminalTransitionUI;

    public GameObject fond;
    public GameObject fx;
    public Animator fade;

    public Canvas canvas;

    /// <summary>
    /// When false, Loop, LateLoop, Open, Close and tab switching do nothing and IsOnAnimation
    /// reports false; only Resume sets it.
    /// </summary>
    private bool displayTerminal;

    private TerminalInteractive terminalInteractive;

    private UIHexaBrowser endLinkBrowser;

    /// <summary>
    /// Terminal whose link animation waits in Loop until the link and status panels stop animating;
    /// while non-null it counts as an animation.
    /// </summary>
    private TerminalDefinition terminalToSolve;

    /// <summary>
    /// True from a displayed Open until the next Close or Resume.
    /// </summary>
    private bool isOpened;

    public void Init()
    {
        CameraController cameraController = GameController.GetInstance().GetCameraController();

        terminalNavigationUI.Init();
        terminalStatusUI.Init();
        terminalTravelUI.Init();
        terminalLinkUI.Init();
        terminalTransitionUI.Init();

        fond.gameObject.SetActive(false);
        fx.gameObject.SetActive(false);
        fade.gameObject.SetActive(true);
        fade.enabled = true;

        canvas.worldCamera = cameraController.GetCamera();
        // Browser over an empty grid, returned by GetBrowser while the link panel is in its end
        // state.
        endLinkBrowser = new UIHexaBrowser(GetInstanceID(), new OverableUI[0][], false, false, false, 0);

        terminalToSolve = null;
    }
    
    public void Resume(bool newDisplayTerminal, TerminalInteractive terminal = null)
    {
        GameController gameController = GameController.GetInstance();

        terminalInteractive = terminal;
        
        // Without a terminal, index 0 is used for every panel and for the definition lookup.
        int terminalNumero = terminal == null ? 0 : terminal.terminalNumero;
        displayTerminal = newDisplayTerminal;
        // Reaches GetTerminalDefinition below through the controller, so terminalNumero must be a
        // valid index into the travel buttons.
        TerminalDefinition terminalDefinition = gameController.GetUIController().GetTerminalUI().GetTerminalDefinition(terminalNumero);
        
        terminalNavigationUI.Resume(terminalNumero);
        terminalStatusUI.Resume();
        terminalTravelUI.Resume(terminalNumero);
        terminalLinkUI.Resume(terminalDefinition, terminal);

        // The object is enabled only when the terminal is to be displayed; the backdrop and
        // effects stay off until Open.
        gameObject.SetActive(displayTerminal);
        fond.gameObject.SetActive(false);
        fx.gameObject.SetActive(false);
        gameController.GetCameraController().GetColorEffect().SetTerminal(false);

        terminalToSolve = null;

        isOpened = false;
    }

    public void Loop()
    {
        if (displayTerminal)
        {
            terminalNavigationUI.Loop();
            terminalStatusUI.Loop();
            terminalTravelUI.Loop();
            terminalLinkUI.Loop();

            // Waiting for both panel animations to end lets the STATUS switch below pass
            // SelectOnglet's animation checks; clearing the field afterwards stops the animation
            // from restarting every frame.
            if (!terminalLinkUI.IsOnAnimation() && !terminalStatusUI.IsOnAnimation() && terminalToSolve != null)
            {
                SelectOnglet(TerminalOngletType.STATUS);
                terminalStatusUI.LaunchLinkAnimation(terminalToSolve);
                terminalToSolve = null;
            }
        }
    }

    public void Open(bool activation)
    {
        if (displayTerminal)
        {
            GameController gameController = GameController.GetInstance();

            // Opening starts on the status tab, with the travel and link panels hidden.
            terminalNavigationUI.Display(true);
            terminalStatusUI.Display(true);
            terminalTravelUI.Display(false);
            terminalLinkUI.RefreshState();
            terminalLinkUI.Display(false, true);
            terminalLinkUI.OnOpen();
            terminalTransitionUI.Hide();
            gameController.GetCameraController().GetColorEffect().SetTerminal(true);
            gameController.GetUIController().terminalBandes.SetActive(true);
            fond.gameObject.SetActive(true);
            fx.gameObject.SetActive(true);

            // Only an activation plays the fade trigger.
            if (activation) fade.SetTrigger("Activation");

            endLinkBrowser.ResetPosition(0, 0);

            // When the platform allows retries, both achievement checks run on every open;
            // otherwise only the terminal check runs, and only for an activation.
            if (gameController.GetPlateformController().CanRetryUnlockAchievements())
            {
                RefreshLinkAchivements();
                RefreshActivationlAchivements();
            }
            else if (activation)
            {
                RefreshActivationlAchivements();
            }

            isOpened = true;
        }
    }

    public void RefreshLinkAchivements()
    {
        AbstractPlateform plateformController = GameController.GetInstance().GetPlateformController();

        int numberSolved = GetNbSolvedLinks();

        if (numberSolved >= 1) plateformController.UnlockAchievement(AchievementType.META_FIRST_LINK);
        // Integer division: with 7 links, 7 / 2 = 3, so 3 solved links unlock the half
        // achievement.
        if (numberSolved >= GetNbLinks() / 2) plateformController.UnlockAchievement(AchievementType.META_HALF_LINK);
        // The three checks are independent, so one call can unlock all three achievements once
        // every link is solved.
        if (numberSolved >= GetNbLinks()) plateformController.UnlockAchievement(AchievementType.META_ALL_LINK);
    }

    public void RefreshActivationlAchivements()
    {
        AbstractPlateform plateformController = GameController.GetInstance().GetPlateformController();

        bool allActivated = true;

        // Any target not yet found blocks the achievement; with no travel buttons it unlocks.
        foreach (TerminalTravelButtonUI button in terminalTravelUI.travelButtons)
        {
            if (!button.terminalTarget.IsFound()) allActivated = false;
        }

        if (allActivated) plateformController.UnlockAchievement(AchievementType.META_ALL_TERMINAL);
    }

    public int GetNbLinks()
    {
        // Each travel button stands for one link, so the button count is the link total.
        return terminalTravelUI.travelButtons.Length;
    }

    public int GetNbSolvedLinks()
    {
        int number = 0;

        foreach (TerminalTravelButtonUI button in terminalTravelUI.travelButtons)
        {
            // A link counts as solved when its target definition reports IsEnd.
            if (button.terminalTarget.IsEnd()) number++;
        }

        return number;
    }

    public void Close()
    {
        if (displayTerminal)
        {
            GameController gameController = GameController.GetInstance();

            terminalNavigationUI.Display(false);
            terminalStatusUI.Display(false);
            terminalTravelUI.Display(false);
            terminalLinkUI.Display(false, false);
            terminalTransitionUI.Hide();
            gameController.GetCameraController().GetColorEffect().SetTerminal(false);
            gameController.GetUIController().terminalBandes.SetActive(false);
            fond.gameObject.SetActive(false);
            fx.gameObject.SetActive(false);

            isOpened = false;
        }
    }

    public bool SelectOnglet(TerminalOngletType newType)
    {
        // Switching is refused while hidden, while either panel animates, or when the tab is
        // already selected; the return value tells the caller whether it happened.
        if (displayTerminal && !terminalLinkUI.IsOnAnimation() && !terminalStatusUI.IsOnAnimation() && GetSelectedOnglet() != newType)
        {
            GameController.GetInstance().PlayGlobalSound("Play_screen_switch", false);

            terminalNavigationUI.SelectOnglet(newType);
            // Exactly one of the three panels ends up displayed, the one matching newType.
            terminalStatusUI.Display(newType == TerminalOngletType.STATUS);
            terminalTravelUI.Display(newType == TerminalOngletType.TRAVEL);
            terminalLinkUI.Display(newType == TerminalOngletType.LINK, true);
            terminalTransitionUI.Launch();
            return true;
        }
        return false;
    }

    public void SolveLink(TerminalDefinition newTerminalToSolve)
    {
        // Only queues the terminal; Loop later switches to the status tab and launches the
        // animation.
        terminalToSolve = newTerminalToSolve;
    }

    public TerminalOngletType GetSelectedOnglet()
    {
        // TRAVEL wins if both panels report selected; STATUS is the fallback when neither does.
        if (terminalTravelUI.IsSelected()) return TerminalOngletType.TRAVEL;
        if (terminalLinkUI.IsSelected()) return TerminalOngletType.LINK;
        return TerminalOngletType.STATUS;
    }

    public TerminalDefinition GetTerminalDefinition(int terminalNumero)
    {
        // Indexes the travel buttons directly, so an index outside the array throws.
        return terminalTravelUI.travelButtons[terminalNumero].terminalTarget;
    }

    public TerminalInteractive GetTerminalInteractive()
    {
        return terminalInteractive;
    }

    public void LateLoop()
    {
        if (displayTerminal) terminalLinkUI.LateLoop();
    }

    public bool IsOnAnimation()
    {
        // A queued link counts as an animation even before Loop starts it.
        return displayTerminal && (terminalLinkUI.IsOnAnimation() || terminalStatusUI.IsOnAnimation() || terminalToSolve != null);
    }

    public bool IsDisplayed()
    {
        return displayTerminal;
    }

    public bool IsOpened()
    {
        return isOpened;
    }

    public AbstractUIBrowser GetBrowser()
    {
        // On the link tab the end state takes priority; otherwise a missing or inactive language
        // panel yields no browser.
        if (terminalLinkUI.IsSelected())
        {
            TerminalLanguageUI terminalLanguageUI = terminalLinkUI.GetCurentTerminalLanguageUI();

            if (terminalLinkUI.IsEnd())
            {
                return endLinkBrowser;
            }
            else if (terminalLanguageUI == null || !terminalLanguageUI.gameObject.activeSelf)
            {
                return null;
            }
            return terminalLanguageUI.GetBrowser();
        }
        else if (terminalTravelUI.IsSelected())
        {
            return terminalTravelUI.GetBrowser();
        }

        return null;
    }

    public int GetBrowserId()
    {
        // Mirrors the branches of GetBrowser and returns an instance id for each case, falling
        // back to this component's own id.
        if (terminalLinkUI.IsSelected())
        {
            TerminalLanguageUI terminalLanguageUI = terminalLinkUI.GetCurentTerminalLanguageUI();

            if (terminalLinkUI.IsEnd())
            {
                return terminalLinkUI.GetInstanceID();
            }
            else if (terminalLanguageUI == null || !terminalLanguageUI.gameObject.activeSelf)
            {
                return GetInstanceID();
            }
            return terminalLanguageUI.GetInstanceID();
        }
        else if (terminalTravelUI.IsSelected())
        {
            return terminalTravelUI.GetInstanceID();
        }

        return GetInstanceID();
    }

    public IEnumerable<BulleTradUI> GetBulles()
    {
        // The link panel is itself the enumerable of bubbles.
        return terminalLinkUI;
    }
}
