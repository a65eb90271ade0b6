/*
 * Runs a timed reaction game on five buttons. After a random delay it shows one of the configured
 * combinations, and clicks raise or lower a score that the cursor displays between scoreLoose and
 * scoreWin. LoopInteraction alternates between showing a combination and hiding it, and its timer
 * runs only while no button, and no cursor outside a shown combination, is busy. A click ends the
 * shown combination at once. A combination that times out while any button reports IsIdiot costs a
 * point. IsEnd stops the game at either bound, and OnUnZoomEnd answers through pnj or a NOPE
 * action.
 */
using System.Collections.Generic;
using UnityEngine;

public class TapTapPuzzle : AbstractPuzzle
{
    public enum TapTapButtonType
    {
        EMPTY = 0,
        IDIOT = 1,
        BARDE1 = 2,
        BARDE2 = 3,
        BARDE3 = 4
    }

    /// <summary>
    /// One entry per combination; the five values go to buttons[0] through buttons[4] in order.
    /// </summary>
    [System.Serializable]
    public class TapTapCombinaison
    {
        public TapTapButtonType button1;
        public TapTapButtonType button2;
        public TapTapButtonType button3;
        public TapTapButtonType button4;
        public TapTapButtonType button5;
    }

    public Animator rouesAnimator;
    public TapTapButtonPuzzle[] buttons;
    public TapTapCombinaison[] combinaisons;
    public TapTapHandPuzzle hand;
    public TapTapCursorPuzzle cursor;
    /// <summary>
    /// Score bounds: new combinations appear only while the score is strictly between them, and
    /// reaching scoreWin solves the puzzle.
    /// </summary>
    public int scoreLoose;
    public int scoreWin;
    /// <summary>
    /// Points taken for a click on element 0; a click on any other element gains one point.
    /// </summary>
    public int bardeLoosePoints;
    public Transform center;
    public FlappiPuzzle otherPuzzle;
    public PNJ pnj;

    /// <summary>
    /// Captured when the zoom starts and read when it ends to choose pnj state 2 over state 1.
    /// </summary>
    private bool canHaveJeton;
    public LookRune rune;

    public override void Init(AbstractInteractive result)
    {
        rouesAnimator.enabled = false;
        foreach (TapTapButtonPuzzle item in buttons)
        {
            item.Init(this);
        }
        hand.Init();
        // The cursor receives the bounds; every score passed to it later is clamped to them.
        cursor.Init(scoreLoose, scoreWin);
        // The shuffle list is created only here; Resume keeps its remaining entries, so the
        // no-repeat cycle continues across Resume calls.
        shuffle = new List<int>();
        idiotDisplayed = false;
        timeLeft = 1f;
        score = 0;
        // isOnAction starts true, so IsEnd cannot report an end before the first LoopInteraction
        // frame recomputes it.
        isOnAction = true;
    }

    public override void Resume()
    {
        rouesAnimator.enabled = false;
        foreach (TapTapButtonPuzzle item in buttons)
        {
            item.Resume();
        }
        hand.Resume();
        cursor.Resume();
        idiotDisplayed = false;
        timeLeft = 1f;
        score = 0;
        isOnAction = true;
    }

    public override void StartInteraction(HumanoidMove humanoid)
    {
        Resume();
    }

    protected override void ResumePuzzleElementRunes()
    {
    }

    public override void StopInteraction(HumanoidMove humanoid)
    {
    }

    /// <summary>
    /// True while a button or the cursor is busy or a click was just made; gates both the timer and
    /// IsEnd.
    /// </summary>
    private bool isOnAction = true;
    /// <summary>
    /// Indices of combinations not yet shown in the current cycle.
    /// </summary>
    private List<int> shuffle;
    /// <summary>
    /// True while a combination is on the buttons; the next timeout hides it instead of showing a
    /// new one.
    /// </summary>
    private bool idiotDisplayed;
    /// <summary>
    /// Seconds until the next show or hide; counts down only while nothing is on action.
    /// </summary>
    private float timeLeft;
    /// <summary>
    /// Raw score; it can pass the bounds, for example after bardeLoosePoints, and is clamped only
    /// when handed to the cursor.
    /// </summary>
    private int score;
    public override void LoopInteraction(HumanoidMove humanoid)
    {
        GameController controller = GameController.GetInstance();
        UIController ui = controller.GetUIController();
        // Nothing advances while the zoom is off or a cutoff transition runs, and the cursor is
        // not ticked either.
        if (ui.closeZoomUI.IsOnZoom() && !ui.cutoffUI.IsOnTransition())
        {
            isOnAction = false;
            // While a combination is shown, cursor movement does not pause the timer; only button
            // actions do then.
            if (cursor.IsOnAction(Mathf.Clamp(score, scoreLoose, scoreWin)) && !idiotDisplayed)
            {
                isOnAction = true;
            }
            else
            {
                foreach (TapTapButtonPuzzle item in buttons)
                {
                    if (item.IsOnAction())
                    {
                        isOnAction = true;
                        break;
                    }
                }
            }

            if (!isOnAction)
            {
                timeLeft -= Time.deltaTime;
                if (timeLeft <= 0)
                {
                    if (idiotDisplayed)
                    {
                        // Hide pass: every button is hidden, and if any still reports IsIdiot the
                        // score drops by one before the cursor is updated.
                        bool idiot = false;
                        foreach (TapTapButtonPuzzle item in buttons)
                        {
                            if (item.IsIdiot())
                            {
                                idiot = true;
                            }
                            item.Hide();
                        }
                        PlaySound(0);
                        if (idiot)
                        {
                            score--;
                        }
                        cursor.UpdateScore(Mathf.Clamp(score, scoreLoose, scoreWin));
                        idiotDisplayed = false;
                        // Random.Range(int, int) excludes the top value, so this gives 1 to 3 and
                        // a pause of 0.5, 1.0 or 1.5 s; non-mouse controllers get 0.2 s more.
                        timeLeft = Random.Range(1, 4) * 0.5f;
                        if (controller.GetInputsController().GetControllerType() != InputsController.ControllerType.MOUSE)
                        {
                            timeLeft += 0.2f;
                        }
                    }
                    else
                    {
                        // A new combination appears only while the score is strictly inside the
                        // bounds, so at either bound the loop idles until IsEnd ends the game.
                        if (score < scoreWin && score > scoreLoose)
                        {
                            if (shuffle.Count == 0)
                            {
                                // Each refill puts every index back once, so each combination is
                                // shown once before any repeats; combinaisons needs at least one
                                // entry.
                                for (int i = 0; i < combinaisons.Length; i++)
                                {
                                    shuffle.Add(i);
                                }
                            }
                            // Picks a random remaining index and removes it by value; the indices
                            // are unique, so exactly one entry goes.
                            int rand = shuffle.ToArray()[Random.Range(0, shuffle.Count)];
                            shuffle.Remove(rand);
                            TapTapCombinaison comb = combinaisons[rand];
                            // buttons needs at least five entries.
                            buttons[0].Launch(comb.button1);
                            buttons[1].Launch(comb.button2);
                            buttons[2].Launch(comb.button3);
                            buttons[3].Launch(comb.button4);
                            buttons[4].Launch(comb.button5);
                            PlaySound(0);
                            idiotDisplayed = true;
                            // Random.Range(1, 5) gives 1 to 4, so a combination stays up 0.3 to
                            // 1.2 s, plus 0.2 s on non-mouse controllers.
                            timeLeft = Random.Range(1, 5) * 0.3f;
                            if (controller.GetInputsController().GetControllerType() != InputsController.ControllerType.MOUSE)
                            {
                                timeLeft += 0.2f;
                            }
                        }
                    }
                }
            }
            cursor.Loop();
        }
    }

    public override void PhysicLoop()
    {
    }

    public override bool OnAction()
    {
        return false;
    }

    public override void OnZoomCut(HumanoidMove humanoid)
    {
        rouesAnimator.enabled = true;
        hand.Show();
        cursor.Show();
        score = 0;
        timeLeft = 1f;
        // True only if both this puzzle and otherPuzzle were still in state 0 when the zoom
        // started, even if a win sets state 1 during the session.
        canHaveJeton = GetState() == 0 && otherPuzzle.GetState() == 0;
    }

    public override void OnUnZoomCut(HumanoidMove humanoid)
    {
        rouesAnimator.enabled = false;
        hand.Hide();
        cursor.Hide();
        timeLeft = 1f;
    }

    public override void OnUnZoomEnd(HumanoidMove humanoid)
    {
        // OnUnZoomCut leaves score untouched, so the result of the session is still readable here
        // before the reset below.
        if (score < scoreWin)
        {
            humanoid.StartAction(HumanoidActionType.NOPE, null, true);
        }
        else if(canHaveJeton)
        {
            pnj.ChangeState(2, false, false);
        }
        else
        {
            pnj.ChangeState(1, false, false);
        }
        score = 0;
    }

    public override bool IsEnd()
    {
        // Ends only when nothing is busy and the cursor has settled on the clamped score. With
        // scoreWin 5 and score 5 it sets state 1 and returns true; with scoreLoose -3 and score -4
        // it returns true and leaves the state unchanged.
        if (!isOnAction && !cursor.IsOnAction(Mathf.Clamp(score, scoreLoose, scoreWin)))
        {
            if (score >= scoreWin)
            {
                SetState(1);
                return true;
            }
            else if(score <= scoreLoose)
            {
                return true;
            }
        }
        return false;
    }

    public override void ClicOnElement(int elementId)
    {
        timeLeft = 1f;
        foreach (TapTapButtonPuzzle item in buttons)
        {
            // Buttons keep what they display; timeLeft 0 below then makes the next idle frame run
            // the hide pass at once.
            item.LockDisplayed();
        }
        if (elementId == 0)
        {
            // With score 2 and bardeLoosePoints 3, element 0 gives -1; any other element gives 3.
            score -= bardeLoosePoints;
        }
        else
        {
            score++;
        }
        timeLeft = 0;
        isOnAction = true;
    }

    public override void ForceElementState(int elementId, int newState)
    {
        // Only negative ids force the solved state; others are ignored.
        if(elementId < 0)
        {
            SetState(1);
        }
    }

    public override bool ElementIsDisplayed(int elementId)
    {
        return true;
    }

    public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        // A new browser is built on every call; the previous one is never reused.
        return new PuzzleTapTapBrowser(buttons, center, GetInstanceID());
    }

    public override int GetNbState()
    {
        return 2;
    }

    public override AbstractPadInteractive[] GetRadarInteractives()
    {
        return ZoomInteractiveBrowser.GetDefaultRadarInteractives(buttons);
    }

    protected override AbstractRuneTip[] GetRuneTips()
    {
        return new AbstractRuneTip[] { rune };
    }
    public override AbstractPadUI GetUIBrowser()
    {
        return null;
    }
}
