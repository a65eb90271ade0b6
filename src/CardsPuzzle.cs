/*
 * Plays a card duel against a non-player character, won by the first side to reach three points. A
 * state machine run from LoopInteraction cycles through SORT, PLAYER_TURN, PNJ_TURN and RESULT.
 * Each step runs only after a start delay counted down from startTime, and only while the
 * character and both hands are idle. The player picks a card through ClicOnElement, which
 * reshuffles the faces first. The opponent then picks a different card, the higher face wins, and
 * a bille moves to the winner's score row. Three points on either side solves the puzzle and lets
 * it end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class CardsPuzzle : AbstractPuzzle
{
    /// <summary>
    /// SORT gathers the cards, PLAYER_TURN waits for a click, PNJ_TURN plays the opponent's card
    /// and RESULT scores the round.
    /// </summary>
    private enum CardsPuzzleState
    {
        PLAYER_TURN,
        PNJ_TURN,
        RESULT,
        SORT
    }
    public HandPuzzle pnjHand;
    public HandPuzzle playerHand;
    public float startTime;

    [Header("BILLES")]
    public Transform[] billes;
    public Transform[] billesSpots;
    public Transform[] billePNJSpots;
    public Transform[] billePlayerSpots;

    [Header("CARDS")]
    public CardPuzzle[] cards;
    public SortCardPuzzle sortCards;

    private CardsPuzzleState state;
    private PNJ pnj;

    /// <summary>
    /// Each score stops at 3. Their sum is the number of rounds played and indexes the next bille.
    /// </summary>
    private int pnjScore;
    private int playerScore;

    /// <summary>
    /// Stays false until OnZoomCut. While false, the loop does nothing and OnAction reports busy.
    /// </summary>
    private bool started;

    private int playerCard;
    private int pnjCard;

    private float startTimeLeft;

    /// <summary>
    /// result must be the PNJ that owns the game; the cast throws for any other interactive.
    /// </summary>
    public override void Init(AbstractInteractive result)
    {
        SetState(0);
        pnj = (PNJ)result;
        pnjHand.Init();
        playerHand.Init();

        foreach (CardPuzzle card in cards)
            card.Init(this);

        started = false;
    }

    public override void Resume()
    {
        
    }

    /// <summary>
    /// Sets up a new game. Scores go to zero, and each bille returns to the billesSpots entry at
    /// its own index, so billesSpots needs at least as many entries. Every card gets the face equal
    /// to its index and is unturned, and the start timer is rearmed.
    /// </summary>
    public override void StartInteraction(HumanoidMove humanoid)
    {
        pnjScore = 0;
        playerScore = 0;

        for (int cpt = 0; cpt < billes.Length; cpt++)
        {
            billes[cpt].parent = billesSpots[cpt];
            billes[cpt].localPosition = Vector3.zero;
            billes[cpt].localRotation = Quaternion.identity;
        }

        started = false;
        pnjHand.Restart();
        playerHand.Restart();
        sortCards.Resume(true);
        for (int cpt = 0; cpt < cards.Length; cpt++)
        {
            cards[cpt].SetFaces(cpt);
            cards[cpt].ForceUnTurn();
        }

        startTimeLeft = startTime;
    }

    protected override void ResumePuzzleElementRunes()
    {

    }

    public override void StopInteraction(HumanoidMove humanoid)
    {
        pnjScore = 0;
        playerScore = 0;
        started = false;
    }

    public override void LoopInteraction(HumanoidMove humanoid)
    {
        if (started)
        {

            pnjHand.Loop();
            playerHand.Loop();

            if (startTimeLeft <= 0)
            {

                // A step runs only when nobody is animating and neither side has three points.
                // PLAYER_TURN has no case, so the machine waits there for ClicOnElement.
                if (!pnj.GetHumanoid().IsOnAction() && !pnjHand.IsOnAction() && !playerHand.IsOnAction() && pnjScore < 3 && playerScore < 3)
                {
                    switch (state)
                    {

                        case CardsPuzzleState.PNJ_TURN:
                            // Random.Range with ints excludes 3, giving 0 to 2. If the roll
                            // matches the player's card, the opponent takes card 3, so the two
                            // sides never play the same card. For example, a player on card 1 and
                            // a roll of 1 gives card 3.
                            pnjCard = UnityEngine.Random.Range(0, 3);
                            if (pnjCard == playerCard)
                                pnjCard = 3;
                            pnjHand.Launch(cards[pnjCard].GetAnimator(), 1);
                            state = CardsPuzzleState.RESULT;
                            break;
                        case CardsPuzzleState.RESULT:
                            // A higher opponent face scores for the opponent, and an equal or
                            // lower one scores for the player. The bille for round n (n = total
                            // points so far, 0 to 4) moves to the winner's next spot. So billes
                            // needs five entries, and each score row needs three spots.
                            if (cards[pnjCard].GetFace() > cards[playerCard].GetFace())
                            {
                                pnjHand.Launch(billes[pnjScore + playerScore], billesSpots[pnjScore + playerScore], billePNJSpots[pnjScore], 0);
                                pnjScore++;
                            }
                            else
                            {
                                pnjHand.Launch(billes[pnjScore + playerScore], billesSpots[pnjScore + playerScore], billePlayerSpots[playerScore], 0);
                                playerScore++;
                            }

                            state = CardsPuzzleState.SORT;
                            break;
                        case CardsPuzzleState.SORT:
                            // Passes true to the sort display when either side played card 0.
                            sortCards.Resume(pnjCard == 0 || playerCard == 0);
                            pnjHand.Launch(cards[0].transform, 2);

                            state = CardsPuzzleState.PLAYER_TURN;
                            break;
                    }
                }
            }
            else
            {
                startTimeLeft -= Time.deltaTime;
            }

            // Solves on the first frame either side reaches three, whichever side wins.
            if (!IsSolved() && (pnjScore >= 3 || playerScore >= 3))
            {
                SetSolved(true);
            }
        }
    }

    public override void PhysicLoop()
    {
        
    }

    /// <summary>
    /// Faces are reshuffled before the player's choice is recorded, so the chosen card's face comes
    /// from the new shuffle. Sort also zeroes both card indices.
    /// </summary>
    public override void ClicOnElement(int elementId)
    {
        Sort();
        playerCard = elementId;
        playerHand.Launch(cards[playerCard].GetAnimator(), 0);
        state = CardsPuzzleState.PNJ_TURN;
    }

    public override void ForceElementState(int elementId, int newState)
    {
        ClicOnElement(elementId);
    }

    /// <summary>
    /// Cards are clickable only while OnAction is false, which means only during an idle
    /// PLAYER_TURN.
    /// </summary>
    public override bool ElementIsDisplayed(int elementId)
    {
        return !OnAction();
    }

    private void Sort()
    {
        ShuffleInt shuffle = new ShuffleInt(4);
        foreach (CardPuzzle card in cards)
            card.SetFaces(shuffle.Next());
        playerCard = 0;
        pnjCard = 0;
    }

    public override bool OnAction()
    {
        return !started ||  state != CardsPuzzleState.PLAYER_TURN || pnj.GetHumanoid().IsOnAction() || pnjHand.IsOnAction() || playerHand.IsOnAction();
    }

    /// <summary>
    /// Entering the zoom starts play with a sort round.
    /// </summary>
    public override void OnZoomCut(HumanoidMove humanoid)
    {
        started = true;
        state = CardsPuzzleState.SORT;
    }

    public override void OnUnZoomCut(HumanoidMove humanoid)
    {
        
    }

    public override void OnUnZoomEnd(HumanoidMove humanoid)
    {
        pnj.GetHumanoid().StartTalk(HumanoidTalkType.HEY, false, null);
    }

    /// <summary>
    /// Ends only after one side has three points and every animation has settled.
    /// </summary>
    public override bool IsEnd()
    {
        return (pnjScore >= 3 || playerScore >= 3) && !pnj.GetHumanoid().IsOnAction() && !pnjHand.IsOnAction() && !playerHand.IsOnAction();
    }

    public bool IsSolved()
    {
        return GetState() > 0;
    }

    public void SetSolved(bool isSolved)
    {
        if (isSolved)
            SetState(1);
        else
            SetState(0);
    }

    public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        if (previousBrowser != null)
        {
            if (previousBrowser.GetBrowserId().Equals(GetInstanceID().ToString()))
                return previousBrowser;
        }

        return new ZoomInteractiveBrowser(cards[0], new AbstractPadInteractive[][] { cards }, GetInstanceID());
    }

    public override int GetNbState()
    {
        return 2;
    }

    public override AbstractPadInteractive[] GetRadarInteractives()
    {
        return ZoomInteractiveBrowser.GetDefaultRadarInteractives(cards);
    }

    /// <summary>
    /// Collects runes whose face object is active and whose world z rotation is below one degree.
    /// </summary>
    protected override AbstractRuneTip[] GetRuneTips()
    {
        List<AbstractRuneTip> runesTip = new List<AbstractRuneTip>();

        foreach (CardPuzzle card in cards)
        {
            foreach (LookRune rune in card.runes)
            {
                if (rune.transform.parent.gameObject.activeSelf && rune.transform.eulerAngles.z < 1)
                    runesTip.Add(rune);
            }
        }
        return runesTip.ToArray();
    }

    public override AbstractPadUI GetUIBrowser()
    {
        return null;
    }
}
