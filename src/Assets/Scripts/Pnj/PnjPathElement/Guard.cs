/*
 * Runs a guard character that waits hidden at its start spot until LaunchPNJAttack sends it
 * walking to a target; after that, touching the player can catch them. Init builds the skin and
 * humanoid and records the start pose, Resume puts the guard back there hidden and waiting, and
 * Loop drives movement and switches to idle on arrival. The state moves from WAIT to
 * GO_TO_POSITION to ON_POSITION, and a catch sets CAUGHT.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Guard : MonoBehaviour
{
	public enum PNJState
	{
		IDDLE,
		BEFORE_TALK,
		TALK,
		AFTER_TALK
	}

	public PNJSkinType skinType;
	public int skinVariationId;
	public int iddleId;
	public BlinkType blinkType;
	public HumanoidAnimatorType animatorType;

	private enum GuardState
	{
		WAIT,
		GO_TO_POSITION,
		ON_POSITION,
		CAUGHT,
	}

	/// <summary>
	/// Tracks whether colliders, renderers and the agent are switched off, so ShowSkin does work
	/// only after HideSkin.
	/// </summary>
	private bool isHide;
	private Collider[] colliders;
	private Renderer[] renderers;
	private Vector3 initialPosition;
	private Vector2 initialDirection;
	private HumanoidMove humanoid;
	private GuardState state;

	public void Init (Door portalDoor)
	{
		PNJSkin l_skin = GameObject.Instantiate (GameController.GetInstance ().pnjSkinLoader.GetSkin (this.skinType), this.transform);
		l_skin.transform.localPosition = Vector3.zero;
		l_skin.transform.localRotation = Quaternion.identity;
		l_skin.Init (this.skinVariationId, false);
		l_skin.gameObject.SetActive (true);

		this.humanoid = this.GetComponentInChildren<HumanoidMove> ();
		this.humanoid.canRun = true;
		// The guard starts on a walk spot at its own position, and the portal door's layer is
		// added to it.
		this.humanoid.Init (new WalkSpot (this.transform.position, this.humanoid), false, true, 2f, this.animatorType);
		this.humanoid.AddDoorLayer (portalDoor.doorLayerId);
		this.initialPosition = this.humanoid.transform.position;
		this.initialDirection = new Vector2 (humanoid.transform.forward.x, humanoid.transform.forward.z);
		this.colliders = GetComponentsInChildren<Collider> ();
		this.renderers = l_skin.GetComponentsInChildren<Renderer> ();
		this.isHide = false;
	}

	public void Resume ()
	{
		// Shows the guard before moving it, so the agent is enabled during ChangePosition, then
		// hides it again; the guard always ends Resume hidden and in WAIT.
		this.ShowSkin ();
		this.humanoid.ChangePosition (this.initialPosition, this.initialDirection, true);
		this.state = GuardState.WAIT;
		this.HideSkin ();
	}

	public void Loop ()
	{
		this.humanoid.Loop (true, false, false, this.animatorType);
		// Arrival is detected by the humanoid no longer moving while in GO_TO_POSITION.
		if (this.state == GuardState.GO_TO_POSITION && !this.humanoid.IsMoving ())
		{
			this.humanoid.Stop ();
			this.humanoid.StartIddle (this.iddleId, true);
			this.state = GuardState.ON_POSITION;
		}
	}

	private void ShowSkin ()
	{
		if (this.isHide) {

			foreach (Collider c_component in this.colliders) {
				c_component.enabled = true;
			}
			foreach (Renderer c_renderer in this.renderers) {
				c_renderer.enabled = true;
			}
			this.humanoid.EnableAgent (true);
			this.humanoid.SetObtacleCarving (true);
			this.humanoid.SetObtacle (true);
			this.humanoid.GetAnimator ().Restart (humanoid);
			this.isHide = false;
		}
	}

	private void HideSkin ()
	{
		foreach (Collider c_component in this.colliders) {
			c_component.enabled = false;
		}
		foreach (Renderer c_renderer in this.renderers) {
			c_renderer.enabled = false;
		}
		this.humanoid.SetObtacleCarving (false);
		this.humanoid.SetObtacle (false);
		this.humanoid.EnableAgent (false);
		isHide = true;
	}

  public void LaunchPNJAttack(Vector3 targetPosition){
    // Only a waiting guard accepts an attack; later calls are ignored until Resume resets the
    // state.
    if (state == GuardState.WAIT)
    {
      this.humanoid.ChangeSpot (new WalkSpot (targetPosition, humanoid));
      this.ShowSkin ();
      this.state = GuardState.GO_TO_POSITION;
    }
  }

	public void OnPlayerCollision ()
	{
		GameController l_gameController = GameController.GetInstance ();
		HumanoidMove l_player = GameController.GetInstance ().GetPlayerController ().GetHumanoid ();
		Place l_place = l_gameController.GetPlaceController ().GetCurrentPlace ();

		// A catch needs the guard to be heading to or standing at its target and the place to
		// allow it. The player is then moved to a caught spot at its agent position, and the place
		// is told.
		if (this.state == GuardState.GO_TO_POSITION || this.state == GuardState.ON_POSITION)
		{
			if (l_gameController.GetPlaceController().GetCurrentPlace().CanCatchPlayer())
			{
				l_player.ChangeSpot (new CaughtSpot (l_player.GetAgentPosition (), this.blinkType));
				this.humanoid.Stop ();
				this.state = GuardState.CAUGHT;
				l_place.SetOnCatch ();
			}
		}
	}
}
