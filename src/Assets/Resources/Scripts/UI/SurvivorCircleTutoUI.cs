/*
 * Tutorial overlay whose animation flag follows its visibility: Launch sets the flag and shows the
 * object, and Hide clears it and hides the object. Three further methods play the rune hover, snap
 * and slot sounds.
 */
using UnityEngine;

public class SurvivorCircleTutoUI : MonoBehaviour
{
	bool onAnimation;

	public void Launch()
	{
		this.onAnimation = true;
		this.gameObject.SetActive(true);
	}

	public void Hide()
	{
		this.onAnimation = false;
		this.gameObject.SetActive(false);
	}

	public bool IsOnAnimation()
	{
		return this.onAnimation;
	}

	public void PlaySoundOver()
	{
		GameController.GetInstance().PlayGlobalSound("Play_runes_hover");
	}

	public void PlaySoundDrag()
	{
		GameController.GetInstance().PlayGlobalSound("Play_runes_snap");
	}

	public void PlaySoundDrop()
	{
		GameController.GetInstance().PlayGlobalSound("Play_runes_slot");
	}
}
