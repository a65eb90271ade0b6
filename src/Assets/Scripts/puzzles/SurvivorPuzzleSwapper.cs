/*
 * Drives the animation object shown between cards: Launch plays the glow sound, activates it and
 * sets onAnimation, and End or Resume deactivates it and clears the flag. OpenJournal and Swap
 * only forward to rootPuzzle, so Init must have set it first.
 */
using UnityEngine;

public class SurvivorPuzzleSwapper : MonoBehaviour
{
    public SurvivorPuzzleUI rootPuzzle;

    private bool onAnimation;

    public void Init(SurvivorPuzzleUI newRootPuzzle)
    {
        this.rootPuzzle = newRootPuzzle;
        gameObject.SetActive(false);
        this.onAnimation = false;
    }

    public void Resume()
    {
        gameObject.SetActive(false);
        this.onAnimation = false;
    }

    public void Launch()
    {
        GameController.GetInstance().PlayGlobalSound("Play_runes_glow", false);
        gameObject.SetActive(true);
        // IsOnAnimation stays true from here until End or Resume; SurvivorPuzzleUI checks it first
        // in its own IsOnAnimation.
        this.onAnimation = true;
    }

    public void OpenJournal()
    {
        this.rootPuzzle.OpenJournal();
    }

    public void Swap()
    {
        this.rootPuzzle.Swap();
    }

    public void End()
    {
        gameObject.SetActive(false);
        this.onAnimation = false;
    }

    public bool IsOnAnimation()
    {
        return this.onAnimation;
    }
}
