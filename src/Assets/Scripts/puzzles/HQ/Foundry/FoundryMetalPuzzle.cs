/*
 * Wraps the molten metal animator with a busy flag. Launch sets the flag and Stop clears it, each
 * firing its trigger; StopAnimation clears the flag without a trigger. FoundryPuzzle.OnAction
 * reads this flag.
 */
using UnityEngine;


public class FoundryMetalPuzzle : MonoBehaviour
{
	public Animator animator;
	private bool onAction;

	//========================================================================
	public void Launch()
	{
		animator.SetTrigger("LaunchMetal");
		onAction = true;
	}

	public void Stop()
	{
		animator.SetTrigger("Off");
		onAction = false;
	}

	public void StopAnimation()
	{
		onAction = false;
	}

	//========================================================================
	public bool OnAction()
	{
		return onAction;
	}
}
