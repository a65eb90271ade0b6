/*
 * Shows a halo image whose colour and alpha follow the player's detection state. Callers set the
 * halo's target alpha with SetHaloAlpha and raise OnAlert or LaunchPNJAttack. Loop then eases the
 * shown alpha toward a target picked from the player's current spot and those flags, and tints the
 * image with the attack, alert or default colour. Loop clears onAlert after each call, so an alert
 * must be raised again before every Loop. onAttack stays set until Resume clears it. Init must run
 * first because it caches the Image that Resume and Loop write to.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DetectionHaloUI : MonoBehaviour
{
	public Color defaultColor;

	public Color alertColor;

	public Color attackColor;

	private Image img;

	private bool onAttack;

	private bool onAlert;

	/// <summary>
	/// Holds the onAlert value seen by the previous Loop, so OnAlert plays its sound only on a new
	/// alert and not on every call while the alert lasts.
	/// </summary>
	private bool previousAlert;

	private float alpha;

	private float alphaLerped;

	private bool detected;

	public void Init()
	{
		this.img = base.GetComponent<Image>();
		base.gameObject.SetActive(false);
		this.alpha = 0f;
		this.alphaLerped = 0f;
		this.Resume();
	}

	public void Resume()
	{
		PlayerController playerController = GameController.GetInstance().GetPlayerController();
		this.onAttack = false;
		this.onAlert = false;
		this.previousAlert = false;
		this.detected = false;
		// When the player resumes inside cover, the halo jumps straight to its target alpha.
		// Anywhere else it starts fully transparent and Loop fades it in.
		if (playerController != null && playerController.GetHumanoid().GetCurrentSpot().IsCover())
		{
			this.alphaLerped = this.alpha;
		}
		else
		{
			this.alphaLerped = 0f;
		}
		this.img.color = new Color(this.defaultColor.r, this.defaultColor.g, this.defaultColor.b, this.alphaLerped);
	}

	public void LaunchPNJAttack()
	{
		GameController instance = GameController.GetInstance();
		HumanoidMove humanoid = instance.GetPlayerController().GetHumanoid();
		AbstractSpot currentSpot = humanoid.GetCurrentSpot();
		// Forces the player's humanoid out of the down posture. On a WalkSpot the spot's own down
		// parameter is cleared too.
		humanoid.SetDown(false);
		if (currentSpot.GetType().Equals(typeof(WalkSpot)))
		{
			((WalkSpot)currentSpot).GetWalkSpotParameters().down = false;
		}
		// The red trigger sound plays only on the first switch into attack, and only while in a
		// cover zone.
		if (!this.onAttack && instance.IsOnCoverZone())
		{
			instance.PlayGlobalSound("Play_detection_redTrigger", false);
		}
		this.onAttack = true;
	}

	public void OnAlert()
	{
		GameController instance = GameController.GetInstance();
		if (!this.previousAlert && !this.onAlert && !this.onAttack && instance.IsOnCoverZone())
		{
			instance.PlayGlobalSound("Play_detection_yellowTrigger", false);
		}
		this.onAlert = true;
	}


	public void Loop()
	{
		GameController instance = GameController.GetInstance();
		PlayerController playerController = GameController.GetInstance().GetPlayerController();
		if (playerController != null)
		{
			AbstractSpot currentSpot = playerController.GetHumanoid().GetCurrentSpot();
			// Cover or an active alert or attack targets the alpha set by SetHaloAlpha. A
			// FollowSpot targets full opacity, and every other spot fades the halo out.
			if (currentSpot.IsCover() || this.onAttack || this.onAlert)
			{
				this.LerpAlpha(this.alpha);
			}
			else if (currentSpot.GetType().Equals(typeof(FollowSpot)))
			{
				this.LerpAlpha(1f);
			}
			else
			{
				this.LerpAlpha(0f);
			}
		}
		else
		{
			this.LerpAlpha(0f);
		}
		// The halo hides only at exactly zero. LerpAlpha snaps to its target once within one step,
		// so a fade to 0 does reach 0.
		if (this.alphaLerped == 0f)
		{
			base.gameObject.SetActive(false);
		}
		else
		{
			if (!base.gameObject.activeSelf)
			{
				base.gameObject.SetActive(true);
			}
			if (this.onAttack)
			{
				this.img.color = new Color(this.attackColor.r, this.attackColor.g, this.attackColor.b, this.alphaLerped);
			}
			else if (this.onAlert)
			{
				this.img.color = new Color(this.alertColor.r, this.alertColor.g, this.alertColor.b, this.alphaLerped);
			}
			else
			{
				this.img.color = new Color(this.defaultColor.r, this.defaultColor.g, this.defaultColor.b, this.alphaLerped);
			}
		}
		// Sampled before onAlert is reset below, so IsOnAlertOrAttack reports the state of the
		// last completed Loop.
		this.detected = (this.onAlert || this.onAttack);
		if (!this.onAttack && this.onAlert)
		{
			float num = 0f;
			foreach (DetectionUI detectionUI in instance.GetUIController().GetDetectionUIs())
			{
				if (detectionUI.IsAssigned())
				{
					num = Mathf.Max(num, detectionUI.GetDetectionLevel());
				}
			}
		}
		this.previousAlert = this.onAlert;
		// The alert is cleared every Loop, so it must be raised again through OnAlert before the
		// next Loop.
		this.onAlert = false;
	}

	private void LerpAlpha(float newAlpha)
	{
		// Moves at 2 alpha units per second, so a full fade from 0 to 1 takes about half a second.
		// At 60 fps the step is about 0.033, and alphaLerped 0.98 with a target of 1 snaps to 1.
		float num = Time.deltaTime * 2f;
		if (newAlpha > this.alphaLerped + num)
		{
			this.alphaLerped += num;
		}
		else if (newAlpha < this.alphaLerped - num)
		{
			this.alphaLerped -= num;
		}
		else
		{
			this.alphaLerped = newAlpha;
		}
	}

	public void SetHaloAlpha(float haloAlpha)
	{
		// The infiltration sound plays only when the halo alpha goes from zero to a positive
		// value.
		if (haloAlpha > 0f && this.alpha == 0f)
		{
			GameController.GetInstance().PlayGlobalSound("Play_mode_infiltration", false);
		}
		this.alpha = haloAlpha;
	}

	public bool IsOnAlertOrAttack()
	{
		return this.detected;
	}

	public bool IsOnAttack()
	{
		return this.onAttack;
	}
}
