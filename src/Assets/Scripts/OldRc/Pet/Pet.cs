/*
 * Spawns the pet's skin as a child on Init and feeds its animator the idle and move types. Because
 * those values are only set while the animator is active, LateLoop watches for it turning active
 * and sets them again. Move fires the move trigger on demand.
 */
using UnityEngine;

public class Pet : AbstractOperated
{
	public PetType petType;
	public int iddleAnimationId;
	public int moveAnimationId;
	public bool disableShadows;

	private PetSkin petSkin;
	/// <summary>
	/// True when the animator parameters were set while the animator was active; compared with the
	/// animator's live state to spot changes.
	/// </summary>
	private bool onAnimation = false;

	#region AbstractOperated implementation

	public override void Init ()
	{
		this.petSkin = GameObject.Instantiate (GameController.GetInstance ().GetPetSkinLoader ().GetPetSkin (this.petType), this.transform);
		this.petSkin.transform.localPosition = Vector3.zero;
		this.petSkin.transform.localRotation = Quaternion.identity;
		// The skin is reset to sit exactly on this object's transform, whatever its prefab offset.
		this.petSkin.transform.localScale = Vector3.one;

		if (this.disableShadows)
			foreach (SkinnedMeshRenderer c_mesh in this.petSkin.meshes) {
				c_mesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			}
	}

	public override void Resume ()
	{
		if (this.petSkin.animator.isActiveAndEnabled) {
			this.petSkin.animator.SetFloat ("IddleType", this.iddleAnimationId);
			this.petSkin.animator.SetFloat ("MoveType", this.moveAnimationId);
			this.onAnimation = true;
		} else {
			this.onAnimation = false;
		}
	}


	public void Move ()
	{
		this.petSkin.animator.SetTrigger ("Move");
	}

	public override void Loop ()
	{

	}

	public override void LateLoop ()
	{
		if (this.petSkin.animator.isActiveAndEnabled != this.onAnimation) {
			// Only the change from inactive to active sets the parameters again; the other change
			// just clears the flag.
			if (!this.onAnimation) {
				this.petSkin.animator.SetFloat ("IddleType", this.iddleAnimationId);
				this.petSkin.animator.SetFloat ("MoveType", this.moveAnimationId);
			}
			this.onAnimation = !this.onAnimation;
		}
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
		return 0;
	}

	public override int GetNbState ()
	{
		return 1;
	}

	public override bool IsOnAnimation ()
	{
		return this.IsOnAction ();
	}

	#endregion
}
