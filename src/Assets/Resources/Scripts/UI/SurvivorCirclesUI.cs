/*
 * Groups every circle and link of one pad and passes each call on to them, circles first and links
 * second, because links read the circles' current snaps. The owning puzzle is kept as saveSwitch.
 * Its state decides whether circles open solved and whether the solve animation may start. The pad
 * counts as solved when every circle sits on step 0.
 */
using UnityEngine;

public class SurvivorCirclesUI : MonoBehaviour
{
    public SurvivorCircleUI[] circles;
	public SurvivorCircleLinkUI[] cicleLinks;

	private AbstractPuzzle saveSwitch;

	public void Init(AbstractPuzzle newSaveSwitch)
    {
		this.saveSwitch = newSaveSwitch;
		foreach (SurvivorCircleUI circle in this.circles)
        {
			circle.Init(this.saveSwitch);
        }
		foreach(SurvivorCircleLinkUI circleLink in this.cicleLinks)
		{
			circleLink.Init(this.circles);
		}

		// Init leaves the whole group inactive, and only Resume shows it again.
		this.gameObject.SetActive(false);
    }

    public void Resume()
    {
        // A state of 2 or more means solved, so every circle opens at step 0.
        bool solved = this.saveSwitch.GetState() >= 2;
        this.gameObject.SetActive(true);
        foreach (SurvivorCircleUI circle in this.circles)
        {
            circle.Resume(solved);
        }
		foreach (SurvivorCircleLinkUI circleLink in this.cicleLinks)
		{
			circleLink.Resume();
		}
	}

    public void Hide()
    {
        // Circles and links are reset before the object is deactivated.
        this.Quit();
        this.gameObject.SetActive(false);
    }

    public void Loop()
    {
        foreach (SurvivorCircleUI circle in this.circles)
        {
            circle.Loop();
        }
		foreach (SurvivorCircleLinkUI circleLink in this.cicleLinks)
		{
			circleLink.Loop();
		}
	}

    public void Quit()
    {
        foreach (SurvivorCircleUI circle in this.circles)
        {
            circle.Quit();
        }
		foreach (SurvivorCircleLinkUI circleLink in this.cicleLinks)
		{
			circleLink.Quit();
		}
	}

    public bool IsSolved()
    {
        foreach (SurvivorCircleUI circle in this.circles)
        {
            if (!circle.IsSolved())
            {
                return false;
            }
        }
        // With no circles this returns true.
        return true;
    }

    public bool LaunchSolvedAnimation()
    {
        // Returns false without animating once the puzzle state is above 1.
        if(this.saveSwitch.GetState() <= 1)
        {
            foreach (SurvivorCircleUI circle in this.circles)
            {
                circle.LaunchSolvedAnimation();
            }
            return true;
        }
        return false;
    }

    public void AddRunes()
    {
        LanguageController languageController = GameController.GetInstance().GetLanguageController();
        foreach(SurvivorCircleUI circle in this.circles)
        {
            foreach(SurvivorCircleRuneUI rune in circle.runes)
            {
                if (!rune.hideRune)
                {
                    // Only visible runes are registered, and only when their language doesn't know
                    // them yet.
                    languageController.GetLanguageData(rune.languageType).AddRuneIfUnknown(rune.runeId);
                }
            }
        }
    }
	
	public bool IsOnAnimation()
	{
		foreach (SurvivorCircleUI circle in this.circles)
		{
			if(circle.IsOnAnimation())
			{
				return true;
			}
		}
		return false;
	}
}
