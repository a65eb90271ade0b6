/*
 * Drives one detection gauge that floats over an assigned PNJ. UpdateState stores the level and
 * runs a state machine. HIDE shows the gauge and starts the animator once the level is above zero,
 * and EndDisplayAnimation moves it to ALERT. ALERT updates the gauge sprite or fires the Stop or
 * Pursuit trigger, and EndHideAnimation returns it to HIDE. LateLoop places the gauge at the PNJ's
 * speech anchor on screen and points the arrow.
 */
using UnityEngine;
using UnityEngine.UI;

public class DetectionUI : MonoBehaviour
{
	public Image detectionJauge;

	public Sprite[] jaugeImgs;

	public Image arrow;

	private PNJ pnj;

	private DetectionUI.DetectionState state;

	private Animator animator;

	private float detectionLevel;

	public void Init()
	{
		base.gameObject.SetActive(true);
		this.pnj = null;
		// Init leaves the gauge inactive, in HIDE, with its animator disabled and its level at
		// zero.
		this.state = DetectionUI.DetectionState.HIDE;
		this.animator = base.GetComponent<Animator>();
		this.animator.enabled = false;
		base.gameObject.SetActive(false);
		this.detectionLevel = 0f;
	}

	public void Assign(PNJ newPnj)
	{
		this.pnj = newPnj;
		this.state = DetectionUI.DetectionState.HIDE;
		this.detectionLevel = 0f;
	}

	public void UnAssign()
	{
		this.pnj = null;
		this.detectionLevel = 0f;
	}

	public bool IsAssigned()
	{
		return this.pnj != null;
	}

	public void UpdateState(float newDetectionLevel)
	{
		this.detectionLevel = newDetectionLevel;
		// In DISPLAYING, HIDDING and PURSUIT the new level is only stored, and the state does not
		// change.
		switch (this.state)
		{
		case DetectionUI.DetectionState.HIDE:
			if (this.detectionLevel > 0f)
			{
				base.gameObject.SetActive(true);
				this.animator.enabled = true;
				this.detectionJauge.sprite = this.jaugeImgs[0];
				this.state = DetectionUI.DetectionState.DISPLAYING;
			}
			break;
		case DetectionUI.DetectionState.ALERT:
			if (this.detectionLevel <= 0f)
			{
				this.state = DetectionUI.DetectionState.HIDDING;
				this.animator.SetTrigger("Stop");
			}
			else if (this.detectionLevel >= 1f)
			{
				this.state = DetectionUI.DetectionState.PURSUIT;
				this.animator.SetTrigger("Pursuit");
			}
			else
			{
				// Maps the level to a sprite. With 5 sprites, level 0.5 gives index 2 and level
				// 0.99 gives index 4. The clamp keeps the index inside the array.
				this.detectionJauge.sprite = this.jaugeImgs[Mathf.Clamp((int)(this.jaugeImgs.Length * this.detectionLevel), 0, this.jaugeImgs.Length - 1)];
			}
			break;
		}
	}

	public void ForceQuitAttack()
	{
		this.detectionLevel = 0f;
		this.state = DetectionUI.DetectionState.HIDDING;
		this.animator.SetTrigger("Stop");
	}

	public void EndDisplayAnimation()
	{
		this.state = DetectionUI.DetectionState.ALERT;
	}

	public void EndHideAnimation()
	{
		base.gameObject.SetActive(false);
		this.detectionJauge.sprite = this.jaugeImgs[0];
		this.animator.enabled = false;
		this.state = DetectionUI.DetectionState.HIDE;
	}

	public void LateLoop()
	{
		if (this.pnj != null && base.gameObject.activeSelf)
		{
			Vector3 anchorScreenPosition = GameController.GetInstance().GetCameraController().GetCamera().WorldToScreenPoint(this.pnj.GetHumanoid().GetSpeechAnchor());
			// The margins are scaled from a 3840x2160 reference. At 1920x1080 they are 25 px
			// horizontally and 75 px vertically.
			Vector2 screenMargin = new Vector2(50f * Screen.width / 3840f, 150f * Screen.height / 2160f);
			// X is kept between both side margins. Y is only limited to between 0 and the height
			// minus the top margin.
			base.transform.position = new Vector3(Mathf.Clamp(anchorScreenPosition.x, screenMargin.x, Screen.width - screenMargin.x), Mathf.Clamp(anchorScreenPosition.y, 0f, Screen.height - screenMargin.y), anchorScreenPosition.z);
			// Points from the real anchor to the clamped position. It is near zero when the anchor
			// is on screen, and the threshold then gives angle 0 instead of an undefined
			// direction.
			Vector2 arrowDirection = new Vector2(base.transform.position.x - anchorScreenPosition.x, base.transform.position.y - anchorScreenPosition.y);
			float z;
			if (arrowDirection.magnitude < 0.01f)
			{
				z = 0f;
			}
			else
			{
				z = Vector2.SignedAngle(Vector2.up, arrowDirection);
			}
			this.arrow.transform.eulerAngles = new Vector3(0f, 0f, z);
		}
	}

	public float GetDetectionLevel()
	{
		return this.detectionLevel;
	}

	private enum DetectionState
	{

		HIDE,

		HIDDING,

		DISPLAYING,

		ALERT,

		PURSUIT
	}
}
