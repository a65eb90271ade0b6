/*
 * Runs the Flappi minigame. Init makes four pillars (the template plus three clones).
 * LoopInteraction scrolls them and counts down the timer while the bird is untouched, and the
 * cursor slides to show elapsed time. GetShufflePillarId chooses each pillar's variant and counts
 * pillars down to -1. The game ends when the timer expires, which sets state 1, or when the bird
 * forces an end. On unzoom the result sets the NPC state, or the humanoid plays NOPE if time was
 * left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FlappiPuzzle : AbstractPuzzle
{
	public float pillarSpeed;
	public int nbPillarMax;
	public float puzzleTimeMax;
	public FlappiButtonPuzzle button;
	public FlappiPillarPuzzle pillarTemplate;
	public GameObject cursor;
	public Animator rouesAnimator;
	public TapTapPuzzle otherPuzzle;
	public PNJ pnj;

	private FlappiPillarPuzzle[] pillars;
	private List<int> shuffle;
	private int nbPillarLeft;
	private float puzzleTimeLeft;
	private Vector3 initialCursorPosition;
	private int previousValue;
	private bool canHaveJeton;
	public LookRune buttonRune;

	//========================================================================
	public override void Init(AbstractInteractive result)
	{
		List<FlappiPillarPuzzle> list = new List<FlappiPillarPuzzle>();
		
		list.Add(pillarTemplate);
		for (int i = 0; i < 3; i++)
		{
			// Clones share the template's parent, and the template itself serves as pillar 0.
			list.Add(Instantiate(pillarTemplate, pillarTemplate.transform.parent));
		}
		pillars = list.ToArray();
		shuffle = new List<int>();

		button.Init(this);

		for (int i = 0; i < pillars.Length; i++)
		{
			pillars[i].Init(i);
		}

		nbPillarLeft = nbPillarMax;
		puzzleTimeLeft = puzzleTimeMax;

		initialCursorPosition = cursor.transform.position;
		// Starting at -1 means the first draw can't be -1, because draws equal to previousValue
		// are rejected.
		previousValue = -1;
		rouesAnimator.enabled = false;
	}

	public override void Resume()
	{
		nbPillarLeft = nbPillarMax;
		puzzleTimeLeft = puzzleTimeMax;

		previousValue = -1;
		cursor.transform.position = initialCursorPosition;

		button.Resume();
		for (int i = 0; i < pillars.Length; i++)
		{
			pillars[i].Resume(i, this);
		}

		rouesAnimator.enabled = false;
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

	public override void LoopInteraction(HumanoidMove humanoid)
	{
		UIController uiController = GameController.GetInstance().GetUIController();
		// Nothing advances until the zoom is in and no cutoff transition is running.
		if (!uiController.closeZoomUI.IsOnZoom() || uiController.cutoffUI.IsOnTransition())
		{
			return;
		}

		button.Loop();
		
		// A touched bird freezes both the pillars and the timer.
		if (!button.bird.IsTouched())
		{
			float deltaTime = Time.deltaTime * pillarSpeed;
			foreach (FlappiPillarPuzzle pillar in pillars)
				pillar.Loop(deltaTime, this);

			if (puzzleTimeLeft > 0)
				puzzleTimeLeft -= Time.deltaTime;

			// The cursor moves by the elapsed fraction along its right axis. For example, with
			// puzzleTimeMax 30 and puzzleTimeLeft 15 it is 0.5 units from the start, and the clamp
			// stops it at 1 unit.
			cursor.transform.position = initialCursorPosition - cursor.transform.right * Mathf.Clamp01(1 -puzzleTimeLeft / puzzleTimeMax);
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
		// The jeton is earned only if both this puzzle and otherPuzzle were still in state 0 when
		// the zoom began.
		canHaveJeton = GetState() == 0 && otherPuzzle.GetState() == 0;
	}

	public override void OnUnZoomCut(HumanoidMove humanoid)
	{
		rouesAnimator.enabled = false;
		// Passing null hides the variants without drawing from the shuffle bag or consuming
		// pillars.
		for (int i = 0; i < pillars.Length; i++)
			pillars[i].Resume(i, null);
	}

	public override void OnUnZoomEnd(HumanoidMove humanoid)
	{
		// Leaving before the timer runs out makes the humanoid play NOPE and leaves the NPC
		// unchanged.
		if (puzzleTimeLeft > 0)
		{
			humanoid.StartAction(HumanoidActionType.NOPE, null, true);
			return;
		}

		if (canHaveJeton)
		{
			pnj.ChangeState(2, false, false);
		}
		else
		{
			pnj.ChangeState(1, false, false);
		}
	}

	public override bool IsEnd()
	{
		if (puzzleTimeLeft <= 0)
        {
			// Running out the timer is the success path, and it records state 1.
			SetState(1);
			return true;
		}
		return button.bird.ForceEnd();
	}

	public override void ClicOnElement(int elementId)
	{
		
	}

	public override void ForceElementState(int elementId, int newState)
	{
		// A negative element id forces the solved state.
		if (elementId < 0)
			SetState(1);
	}

	public override bool ElementIsDisplayed(int elementId)
	{
		return GameController.GetInstance().uiController.closeZoomUI.IsOnZoom();
	}

	public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
	{
		return new ZoomInteractiveBrowser(button, new AbstractPadInteractive[][] {
			new AbstractPadInteractive[] { button },
		}, GetInstanceID());
	}

	public override int GetNbState()
	{
		return 2;
	}

	public int GetShufflePillarId()
	{
		// Every call uses up one pillar, including the four calls from Resume. With nbPillarMax
		// 10, Resume leaves 6, and the tenth call overall returns -1, so that pillar shows no
		// variant.
		nbPillarLeft--;
		if (nbPillarLeft <= 0)
			return -1;

		int id;
		while (true)
		{
			if (shuffle.Count == 0)
			{
				// The bag holds 11 entries: -1 three times and 0, 1, 2, 3 twice each. It refills
				// when empty, so the loop can't run dry.
				shuffle.Add(-1);

				for (int i = -1; i < 4; i++)
				{
					shuffle.Add(i);
					shuffle.Add(i);
				}
			}

			// Remove deletes only one occurrence. A rejected draw is still removed from the bag.
			id = shuffle.ToArray()[UnityEngine.Random.Range(0, shuffle.Count)];
			shuffle.Remove(id);

			// This rejects a repeat of the previous id and rejects 0 and 3 directly after each
			// other.
			if (id != previousValue
				&& (id != 0 || previousValue != 3) 
				&& (id != 3 || previousValue != 0))
				break;
		}

		previousValue = id;

		return id;
	}

	public override AbstractPadInteractive[] GetRadarInteractives()
	{
		return ZoomInteractiveBrowser.GetDefaultRadarInteractives(new AbstractPadInteractive[] { button });
	}

	protected override AbstractRuneTip[] GetRuneTips()
	{
		return new AbstractRuneTip[] { buttonRune };
	}

    public override AbstractPadUI GetUIBrowser()
    {
        return null;
    }
}
