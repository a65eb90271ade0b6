/*
 * Keeps a pickable item either at its starting pose or attached to a bone pivot of the player or a
 * given PNJ, and reports 1 while attached. Ownership is decided each LateLoop: it begins when all
 * owned conditions hold and a mesh is shown, and it lasts while a mesh stays shown. With a torch,
 * the item also centres the zoom effect. Resume drops ownership, stops and clears the particles,
 * and flags them to restart on the next LateLoop.
 */
using UnityEngine;

public class TakenItem : AbstractOperated
{
	public bool hasTorch;
	public float torchLightIntensity;

	public enum AnimatorPivot
	{
		LEFT_HAND,
		RIGHT_HAND,
		THORAX,
		HEAD,
		LEFT_ARM,
		RIGHT_ARM,
	}

	public AbstractInteractiveState.OperatedOperation[] ownedConditions;
	public Renderer[] meshRoots;
	public PNJ ownedByPnj;
	public ParticleSystem[] particles;
	public AnimatorPivot animatorPivot;
	public Transform circlePosition;

	private Vector3 initialPosition;
	private Quaternion initialRotation;
	private bool isOwned;
	/// <summary>
	/// Set by Resume so the particles, just stopped and cleared there, play again on the following
	/// LateLoop.
	/// </summary>
	private bool needStartParticles;

	#region AbstractOperated implementation

	public override int GetNbState ()
	{
		return 2;
	}

	public override int GetState ()
	{
		return this.isOwned ? 1 : 0;
	}

	public override void Init ()
	{
		this.initialPosition = transform.position;
		this.initialRotation = transform.rotation;
		this.isOwned = false;
	}

	public override bool IsCinematic ()
	{
		return false;
	}

	public override bool IsOnAction ()
	{
		return false;
	}

	public override void Loop ()
	{
	}

	public override void LateLoop ()
	{
		GameController l_gameController = GameController.GetInstance ();

		// Once the item is owned, the conditions are no longer checked; only hiding every listed
		// mesh, or a Resume, releases it.
		if (this.isOwned) {
			this.isOwned = this.IsMeshDisplayed ();
		} else {
			this.isOwned = this.IsOwned () && this.IsMeshDisplayed ();
		}
		if (this.isOwned) {
			Transform l_pivot;
			HumanoidAnimator l_animator;

			if (this.ownedByPnj == null)
				l_animator = l_gameController.GetPlayerController ().GetHumanoid ().GetAnimator ();
			else
				l_animator = this.ownedByPnj.GetHumanoid ().GetAnimator ();

			switch (this.animatorPivot) {
			case AnimatorPivot.LEFT_HAND:
				l_pivot = l_animator.leftHandPivot;
				break;
			case AnimatorPivot.RIGHT_HAND:
				l_pivot = l_animator.rightHandPivot;
				break;
			case AnimatorPivot.THORAX:
				l_pivot = l_animator.thoraxPivot;
				break;
			case AnimatorPivot.HEAD:
				l_pivot = l_animator.headPivot;
				break;
			case AnimatorPivot.LEFT_ARM:
				l_pivot = l_animator.leftArmPivot;
				break;
			case AnimatorPivot.RIGHT_ARM:
				l_pivot = l_animator.rightArmPivot;
				break;
			default:
				l_pivot = l_animator.leftHandPivot;
				break;
			}
			// A player-held item follows the pivot only while the player is shown; otherwise it is
			// parked at the world origin.
			if (this.ownedByPnj != null || l_gameController.GetPlayerController ().IsDisplayed ()) {
				this.transform.position = l_pivot.position;
				this.transform.rotation = l_pivot.rotation;
			} else {
				this.transform.position = Vector3.zero;
				this.transform.rotation = Quaternion.identity;
			}
		} else {
			this.transform.position = this.initialPosition;
			this.transform.rotation = this.initialRotation;
		}
		if (this.hasTorch) {
			CutoffUI l_cutoff = l_gameController.GetUIController ().cutoffUI;

			// A loose item with a circlePosition lights that point instead of itself. The last
			// argument is true only when neither the zoom UI nor the unzoom UI is active.
			if (this.circlePosition == null || this.isOwned)
				l_cutoff.zoomUI.GetZoomEffect ().CenterOn (this.transform.position, this.torchLightIntensity, !l_cutoff.zoomUI.IsActive () && !l_cutoff.unzoomUI.IsActive ());
			else
				l_cutoff.zoomUI.GetZoomEffect ().CenterOn (this.circlePosition.position, this.torchLightIntensity, !l_cutoff.zoomUI.IsActive () && !l_cutoff.unzoomUI.IsActive ());
		}
		if (this.needStartParticles) {
			foreach (ParticleSystem c_particle in this.particles) {
				c_particle.Play ();
			}
			this.needStartParticles = false;
		}
	}

	private bool IsMeshDisplayed ()
	{
		foreach (Renderer c_renderer in this.meshRoots) {
			if (c_renderer.gameObject.activeSelf && c_renderer.enabled) {
				return true;
			}
		}
		// An item with no renderers listed always counts as displayed.
		return meshRoots.Length == 0;
	}

	public override void PhysicLoop ()
	{
	}

	public override void Resume ()
	{
		if (this.hasTorch)
			GameController.GetInstance ().GetUIController ().cutoffUI.zoomUI.GetZoomEffect ().SetActive (true);
		this.isOwned = false;
		this.needStartParticles = false;
		this.Loop ();
		this.needStartParticles = true;

		foreach (ParticleSystem c_particle in this.particles) {
			c_particle.Stop ();
			c_particle.Clear ();
		}
	}

	#endregion

	public bool IsOwned ()
	{
		// A null or empty condition array counts as owned.
		if (this.ownedConditions != null) {
			foreach (AbstractInteractiveState.OperatedOperation c_ownedCondition in this.ownedConditions) {
				if (!c_ownedCondition.IsValid ()) {
					return false;
				}
			}
		}
		return true;
	}

	public override bool IsOnAnimation ()
	{
		return this.IsOnAction ();
	}
}
