/*
 * Shows the visiocode picture frame. A blank trigger selects the temple frame and hides the
 * animator; any other trigger selects the standard frame and fires. The onAnimation flag covers
 * the span from StartAnger to EndAnimation.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisioCodeImageUI: MonoBehaviour
{
	public Animator animator;
	public Image cadre;

	public Sprite cadreStandard;
	public Sprite cadreTemple;

	bool onAnimation;

	public void Resume(string initialTrigger)
	{ 
		string trigger = initialTrigger.Trim();

		if(trigger.Equals(""))
		{ 
			cadre.sprite = cadreTemple;
			animator.gameObject.SetActive(false);
		} 
		else
		{ 
			cadre.sprite = cadreStandard;
			animator.gameObject.SetActive(true);
			animator.SetTrigger(initialTrigger);
		} 
		
		onAnimation = false;
	}

	public void StartAnger()
	{
		animator.SetTrigger("SimuAnger");
		onAnimation = true;
	}

	public void EndAnimation()
	{
		onAnimation = false;
	}

	public bool IsOnAnimation()
	{ 
		return onAnimation;
	}
}
