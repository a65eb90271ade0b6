/*
 * Runs the pad's on-screen puzzle: a state counter (0 inactive, 1 circles turnable, 2 solved) plus
 * the hideClic input blocker, the fade animator, the tutorial and the back control. The owning
 * puzzle calls Init once, Resume with the saved state, TryLaunchActivaition on zoom-in, Loop every
 * frame and Quit on zoom-out. Loop returns the state so the caller can persist changes. While
 * hideClic is active, input is blocked, and Loop releases it only after animations end and the
 * zoom has settled. GetBrowser builds a gamepad browser over every visible rune plus the slogan
 * rune.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

public class SurvivorPadPuzzleUI : MonoBehaviour, AbstractPadUI
{
	public SurvivorCirclesUI survivorCircleUI;
	public GameObject hideClic;
	public Animator fade;
	public SurvivorCircleTutoUI tuto;
	public GameObject back;

	private SurvivorCircleBrowser browser;
	private int state;
	private LookRune sloganRunes;

	public void Init(AbstractPuzzle puzzle, LookRune newSloganRune)
	{
		this.sloganRunes = newSloganRune;
		this.survivorCircleUI.Init(puzzle);
		this.sloganRunes.Init();
        this.fade.gameObject.SetActive(true);
	}

	public void Resume(int newState)
	{
		this.state = newState;
		this.ResumeCircles();
		this.hideClic.SetActive(true);
		this.fade.gameObject.SetActive(false);
		this.tuto.Hide();
		this.back.SetActive(false);
	}

	private void ResumeCircles()
	{
		if (this.state >= 1)
		{
			this.survivorCircleUI.Resume();
		}
		else
		{
			this.survivorCircleUI.Hide();
		}
	}

	public void TryLaunchActivaition(bool launchTutorial)
	{
		this.fade.gameObject.SetActive(true);
		// Only the first activation moves state 0 to 1 and plays the Activation animation. Later
		// zoom-ins trigger SkipAnimation instead.
		if (this.state == 0)
		{
			this.state = 1;
			this.fade.SetTrigger("Activation");

		}
		else
		{
			this.fade.SetTrigger("SkipAnimation");
		}

		// Runs after the state change, so the circles appear on the very first activation too.
		this.ResumeCircles();
		if (launchTutorial)
		{
			this.tuto.Launch();
		}
		else
		{
			this.tuto.Hide();
		}
		this.back.SetActive(true);
	}

	public int Loop()
	{
		GameController gameController = GameController.GetInstance();

		// Input stays blocked until no tutorial or rune animation runs, no cutoff transition is
		// running and the zoom is complete. At that moment, in state 1, the circles' visible runes
		// are registered as known.
		if (this.hideClic.activeSelf)
		{
            if (!this.IsOnAnimation())
            {
                UIController uIController = gameController.GetUIController();
                if (!uIController.cutoffUI.IsOnTransition() && uIController.closeZoomUI.IsOnZoom())
                {
                    this.hideClic.SetActive(false);
					if(this.state == 1)
					{
						this.survivorCircleUI.AddRunes();
					}
                }
            }
        }

		switch (this.state)
		{
			case 1:
                this.survivorCircleUI.Loop();
				// Solving is checked only with input unblocked and no drag in progress, so a
				// circle held on its zero snap mid-drag counts only after release. The blocker is
				// raised again for the solve animation.
				if (!this.hideClic.activeSelf && !gameController.GetInputsController().IsDragging() && this.survivorCircleUI.IsSolved())
                {
                    GameController.GetInstance().PlayGlobalSound("Play_runes_glow");
                    this.survivorCircleUI.LaunchSolvedAnimation();
                    this.state++;
					this.hideClic.SetActive(true);
                }
                break;
			case 2:
                this.survivorCircleUI.Loop();
                break;
        }
		return this.state;
	}

	public void Stop()
	{
		this.hideClic.SetActive(true);
	}

	public void Quit()
	{
		this.hideClic.SetActive(true);
		this.tuto.Hide();
		// Circles are first reset to their initial snaps, then ResumeCircles re-applies the saved
		// layout, or hides them while the state is 0.
		switch (this.state)
		{
			case 1:
			case 2:
				this.survivorCircleUI.Quit();
				break;
		}
		this.ResumeCircles();
        this.fade.gameObject.SetActive(false);
        this.back.SetActive(false);
    }

	public AbstractUIBrowser GetBrowser()
	{
		switch (this.state)
		{
			case 1:
			case 2:
				// Built on the first request in state 1 or 2 and reused afterwards. It lists the
				// visible runes of every circle followed by the slogan rune, and its id is the
				// circles object's instance id, so GetBrowserId matches it.
				if (this.browser == null)
				{
					List<ScreenPositionUI> slots = new List<ScreenPositionUI>();

                    foreach (SurvivorCircleUI circle in survivorCircleUI.circles)
                    {
                        foreach(SurvivorCircleRuneUI rune in circle.runes)
                        {
                            if (!rune.hideRune)
                            {
                                slots.Add(rune);
                            }
                        }
                    }

                    slots.Add(this.sloganRunes);

					this.browser = new SurvivorCircleBrowser(slots.ToArray(), this.survivorCircleUI.GetInstanceID());
				}
				return this.browser;
			default:
				return null;
		}
	}

	public int GetBrowserId()
	{
		switch (this.state)
		{
			case 1:
			case 2:
				// In states 1 and 2 this matches the id given to the cached browser; otherwise
				// this object's own id is returned.
				return this.survivorCircleUI.GetInstanceID();
			default:
				return this.GetInstanceID();
		}
	}

	public IEnumerable<BulleTradUI> GetBulles()
	{
		return null;
	}

	public void RefreshBrowser()
	{
		if (this.state == 1)
		{
			// Only forgets the browser's current selection, so its next refresh re-enters the slot
			// it last pointed to.
			this.browser.ClearUI();
		}
	}

    public bool IsOnAnimation()
    {
        // The tutorial counts as an animation from Launch until Hide, so it holds back both the
        // input release and the pad browser.
        return this.tuto.IsOnAnimation() || this.survivorCircleUI.IsOnAnimation();
    }
}
