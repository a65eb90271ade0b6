/*
 * Shows a link graphic between circle previousCircle and the next circle at rotation step step.
 * Loop switches it on only when both walks succeed: walking outward from that boundary, and then
 * inward, through consecutively snapped circles, each side must meet a visible rune at that step.
 * A circle between snaps ends a walk.
 */
using UnityEngine;

public class SurvivorCircleLinkUI : MonoBehaviour
{
	/// <summary>
	/// the index of the first circle
	/// </summary>
	[Range(0, 2)]
	public int previousCircle;
	/// <summary>
	/// the number of steps between the circle
	/// </summary>
	[Range(0, 5)]
	public int step;


	private SurvivorCircleUI[] circles;

	public void Init(SurvivorCircleUI[] newCircles)
	{
		this.circles = newCircles;
		this.gameObject.SetActive(false);
	}

    public void Resume()
    {
        this.Loop();
    }

    public void Loop()
	{
		bool isOn = false;

		for(int i = this.previousCircle + 1; i < this.circles.Length; i ++)
		{
			SurvivorCircleRuneUI rune = this.circles[i].GetSnappedRune(this.step);
			if(rune == null)
			{
				break;
			}

			if(!rune.hideRune)
			{
				isOn = true;
			}
		}

		// The inward side is checked only when the outward side already found a visible rune. It
		// starts at previousCircle itself and goes down to circle 0.
		if (isOn)
		{
			isOn = false;
			for (int i = this.previousCircle; i >= 0; i--)
			{
				SurvivorCircleRuneUI rune = this.circles[i].GetSnappedRune(this.step);
				if (rune == null)
				{
					break;
				}

				if (!rune.hideRune)
				{
					isOn = true;
				}
			}
		}

		this.gameObject.SetActive(isOn);
    }

    public void Quit()
    {
        this.Loop();
    }
}
