/*
 * A bird driven by upRate in 0..1, which places it between its starting local position and
 * upLocalPosition. Up raises it while it is untouched, and Loop lets it sink at downSpeed. The
 * first trigger contact freezes it until StartFall makes it sink at hitSpeed. Init must run before
 * any collision, since the hit sound goes through the stored puzzle.
 */
using UnityEngine;

public class FlappiBirdPuzzle : MonoBehaviour 
{
	public Vector3		upLocalPosition;
	public float		downSpeed;
	public float		upSpeed;
	public float		hitSpeed;
	public Animator		birdAnimator;

	private Vector3		initialLocalPosition;
	private float		upRate;
	private bool		isTouched;
	private bool		forceEnd;
	private bool		fall;
	private AbstractPuzzle	puzzle;

	public void	Init(AbstractPuzzle newPuzzle)
	{
		initialLocalPosition = transform.localPosition;
		upRate = 0;
		isTouched = false;
		forceEnd = false;
		fall = false;
		puzzle = newPuzzle;
	}

	public void	Resume()
	{
		transform.localPosition = initialLocalPosition;
		upRate = 0;
		isTouched = false;
		forceEnd = false;
		fall = false;
		birdAnimator.SetTrigger("Init");
	}

	public void	Loop()
	{
		if (isTouched)
		{
			if (fall)
			{
				// Rates are per second: with hitSpeed 0.5, upRate falls from 1 to 0 in two
				// seconds, clamped at 0.
				upRate = Mathf.Clamp01(upRate - Time.deltaTime * hitSpeed);
			}
		}
		else
		{
			upRate = Mathf.Clamp01(upRate - Time.deltaTime * downSpeed);
		}
		transform.localPosition = Vector3.Lerp(initialLocalPosition, upLocalPosition, upRate);
	}

	public void	Up()
	{
		if (!isTouched)
		{
			upRate = Mathf.Clamp01(upRate + Time.deltaTime * upSpeed);
			transform.localPosition = Vector3.Lerp(initialLocalPosition, upLocalPosition, upRate);
		}
	}

	public void	OnTriggerEnter(Collider collider)
	{
		// Enter and Stay share one path, and the isTouched check makes only the first contact
		// count until Resume.
		OnTriggerStay(collider);
	}

	public void	OnTriggerStay(Collider collider)
	{
		if (!isTouched)
		{
			isTouched = true;
			birdAnimator.SetTrigger("Hit");
			puzzle.PlaySound(0);
		}
	}

	public bool		IsTouched()
	{
		return (isTouched);
	}

	public void	EndAnimation()
	{
		forceEnd = true;
	}

	public void	StartFall()
	{
		fall = true;
	}

	public bool	ForceEnd()
	{
		return (forceEnd);
	}
}
