using UnityEngine;

/// <summary>
/// Slides every child animator along local z by a growing offset while its display conditions hold,
/// showing or hiding this object to match. In loop mode the offset wraps; otherwise it stops at
/// translationSize and the object turns off. Initial child positions are captured in Init, and the
/// z shift is applied on top of them each Loop.
/// </summary>
public class TranslationAnimator : AbstractOperated
{
	public float translationSpeed;
	public float animationSpeed;
	public float animationSpeedRandomOffset;
	public float translationSize;
	public bool loop;

	public AbstractInteractiveState.OperatedOperation[] displayConditions;
	private Animator[] animators;
	private Vector3[] initialOffsets;
	private float offset;
	/// <summary>
	/// Set once a non-looping run reaches the end; only Init clears it, so GetState reads 0 from
	/// then on.
	/// </summary>
	private bool isEnd;

	#region AbstractOperated implementation

	public override void Init ()
	{
		this.animators = this.GetComponentsInChildren<Animator> ();
		this.offset = 0f;
		this.initialOffsets = new Vector3[this.animators.Length];
		for (int i = 0; i < this.animators.Length; i++) {
			this.initialOffsets [i] = this.animators [i].transform.localPosition;
		}
		this.isEnd = false;
	}

	public override void Resume ()
	{
		this.Display (this.GetState () > 0, true);
	}

	private void Display (bool newDisplay, bool forceAnimationSpeed)
	{
		// Speeds are set on Resume or when the object goes from hidden to shown, so each showing
		// can get a fresh random offset.
		if (forceAnimationSpeed || (!this.gameObject.activeSelf && newDisplay)) {
			for (int i = 0; i < this.animators.Length; i++) {
				if (this.animationSpeedRandomOffset == 0f) {
					this.animators [i].speed = this.animationSpeed;
				} else {
					this.animators [i].speed = this.animationSpeed + Random.Range (-this.animationSpeedRandomOffset, this.animationSpeedRandomOffset);
				}
			}
		}
		this.gameObject.SetActive (newDisplay);
	}

	public override void Loop ()
	{
		this.Display (this.GetState () > 0, false);
		if (this.gameObject.activeSelf) {
			this.offset = this.offset + Time.deltaTime * this.translationSpeed;
			if (this.offset > this.translationSize) {
				if (this.loop) {
					// Example with size 10: an offset of 10.4 wraps to 0.4.
					this.offset %= this.translationSize;
				} else {
					this.offset = this.translationSize;
					this.isEnd = true;
				}
			}
			for (int i = 0; i < this.animators.Length; i++) {
				Vector3 l_initalOffset = this.initialOffsets [i];

				// Wraps each child within the track: initial z 3 plus offset 8 with size 10 gives
				// 1.
				this.animators [i].transform.localPosition = new Vector3 (l_initalOffset.x, l_initalOffset.y, (l_initalOffset.z + this.offset) % this.translationSize);
			}
		}
	}

	public override void LateLoop ()
	{
	}

	public override void PhysicLoop ()
	{
	}

	public override bool IsOnAction ()
	{
		return false;
	}

	public override bool IsCinematic ()
	{
		return false;
	}

	public void ForceState (int newState)
	{
	}

	public override int GetState ()
	{
		if (this.isEnd)
			return 0;
		foreach (AbstractInteractiveState.OperatedOperation c_condition in this.displayConditions) {
			if (!c_condition.IsValid ()) {
				return 0;
			}
		}
		return 1;
	}


	public override int GetNbState ()
	{
		return 2;
	}

	public void FootStep ()
	{
	}

	public override bool IsOnAnimation ()
	{
		return this.IsOnAction ();
	}

	#endregion
}
