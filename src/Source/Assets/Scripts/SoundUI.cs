/*
 * Shows an on-screen sound marker over a target. LaunchSound stores the target, shows the marker
 * and fires the Sound animation. LateLoop keeps the marker at the target's sound position
 * projected to screen, and EndAnimation clears the target and hides the marker.
 */
using UnityEngine;

public class SoundUI : MonoBehaviour
{
	private TargetInteractive target;

	private Animator animator;

	public void Init()
	{
		base.gameObject.SetActive(true);
		this.animator = base.GetComponent<Animator>();
		base.gameObject.SetActive(false);
	}

	public void LaunchSound(TargetInteractive newTarget)
	{
		this.target = newTarget;
		base.gameObject.SetActive(true);
		this.animator.SetTrigger("Sound");
	}

	public void EndAnimation()
	{
		this.target = null;
		base.gameObject.SetActive(false);
	}

	public void LateLoop()
	{
		if (this.target != null && base.gameObject.activeSelf)
		{
			base.transform.position = GameController.GetInstance().GetCameraController().GetCamera().WorldToScreenPoint(this.target.GetSoundPosition());
		}
	}
}
