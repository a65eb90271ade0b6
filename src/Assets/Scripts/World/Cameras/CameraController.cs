/*
 * Moves the camera between zone camera definitions, either at once or by an eased transition
 * advanced each frame by LateLoop. When the target has an animation trigger, control passes to an
 * Animator instead. Init must run first, because it caches the effect components and the Animator
 * that the other methods use, then snaps to the first zone. LookToCameraDefinition takes the
 * current pose, field of view and shadow distance as the transition start and the new definition
 * as its target. StartCamZone runs once the target is reached to apply the animation and player
 * display rules. StartInteraction and StopInteraction switch to an interaction camera and back to
 * the one before it.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class CameraController : MonoBehaviour {
	public AnimationCurve transitionCurve;
	public float transitionStandardSpeed;
	public float transitionInteractionSpeed;
	public float transitionPositionDiffWeight;
	public float transitionRotationDiffWeight;
	public float transitionFovDiffWeight;
	public Camera cam;
	public OpaqueHatchingEffect opaqueHatchingEffect;
	public HatchingEffect hatchingEffect;
	public float shadowDistance;
	
	private Animator cameraAnimator;
	/// <summary>
	/// Target before the latest LookToCameraDefinition call; StopInteraction returns to it.
	/// </summary>
	private AbstractZoneCamera previousCamera;
	private Vector3 previousPosition;
	private Quaternion previousRotation;
	private float previousFov;
	private float previousShadowDistance;
	private AbstractZoneCamera targetCamera;
	/// <summary>
	/// Remaining transition amount, reduced each LateLoop by scaled delta time; zero or less means
	/// the camera sits on its target.
	/// </summary>
	private float transitionTimeLeft;
	/// <summary>
	/// Reciprocal of the starting transitionTimeLeft, so transitionTimeLeft * transitionTimeRate
	/// runs from 1 down to 0 and feeds the curve.
	/// </summary>
	private float transitionTimeRate;
	private bool interaction;
	private BlurEffect blur;
	private EdgeDetect edgeDetectEffect;
	private ColorEffect colorEffect;
	private BloomEffect bloomEffect;
	private PostProcessLayer postProcessLayer;
	private JournalScreenShooter journalScreenShooter;

	public void Init (AbstractZoneCamera cameraZone) {
		blur = GetComponent<BlurEffect>();
		edgeDetectEffect = GetComponent<EdgeDetect>();
		colorEffect = GetComponent<ColorEffect>();
		bloomEffect = GetComponent<BloomEffect>();
		postProcessLayer = GetComponent<PostProcessLayer>();
		journalScreenShooter = GetComponent<JournalScreenShooter>();
		journalScreenShooter.Init();
		blur.SetIntensity(0);

		cameraAnimator = GetComponent<Animator>();
		cameraAnimator.enabled = false;

		LookToCameraDefinition(cameraZone, true);
	}
	
	public void LookToCameraDefinition (AbstractZoneCamera cameraDefinition, bool forcePosition) {
		// Order matters: the old target becomes previousCamera before targetCamera is replaced.
		previousCamera = targetCamera;

		previousPosition = transform.position;
		previousRotation = transform.rotation;
		previousFov = cam.fieldOfView;
		previousShadowDistance = QualitySettings.shadowDistance;

		targetCamera = cameraDefinition;
		
		if (forcePosition) {
			transitionTimeLeft = 0;
			transitionTimeRate = 1;
			transform.position = targetCamera.GetCameraPosition();
			transform.rotation = targetCamera.GetCameraRotation();
			cam.fieldOfView = targetCamera.GetCameraFov();
			QualitySettings.shadowDistance = targetCamera.GetShadowDistance();
		}
		else {
			// The duration is the largest of three weighted differences. For example, distance 4
			// with weight 0.5 gives 2, a rotation difference of 90 with weight 0.01 gives 0.9, and
			// a fov difference of 10 with weight 0.1 gives 1. The duration is therefore 2 and the
			// rate 0.5. Euler angles are subtracted per axis without wrapping, so 350 and 10
			// degrees count as 340 apart.
			transitionTimeLeft = Mathf.Max(Mathf.Max(
				(transform.position - targetCamera.GetCameraPosition()).magnitude * transitionPositionDiffWeight, 
				(transform.eulerAngles - targetCamera.GetCameraRotation().eulerAngles).magnitude * transitionRotationDiffWeight,
				Mathf.Abs(cam.fieldOfView - targetCamera.GetCameraFov()) * transitionFovDiffWeight
				));
			// A zero duration keeps the rate at 1 instead of dividing by zero.
			if (transitionTimeLeft > 0) {
				transitionTimeRate = 1/transitionTimeLeft;
			}
			else {
				transitionTimeRate = 1;
			}
		}
		interaction = false;

		// A snap or a zero-length transition applies the zone rules at once; otherwise LateLoop
		// calls StartCamZone when the countdown ends.
		if (forcePosition || transitionTimeLeft <= 0) {
			StartCamZone();
		}

		GameController.GetInstance().GetPlaceController().GetCurrentPlace().OnChangeCamera(cameraDefinition);
	}

	private void StartCamZone () {
		PlayerController playerController = GameController.GetInstance().GetPlayerController();
		// An empty trigger means the zone has no camera animation; GetAnimationTrigger must not
		// return null, as Equals is called on it.
		bool camAnim = !targetCamera.GetAnimationTrigger().Equals("");
		
		if (camAnim) {
			cameraAnimator.enabled = true;
			cameraAnimator.SetTrigger(targetCamera.GetAnimationTrigger());
		}
		else {
			cameraAnimator.enabled = false;
		}
		
		if (playerController != null) {
			playerController.DisplayPlayer(!targetCamera.IsHidePlayer());
			// Colliders stay off while the player is hidden or the camera is animated;
			// StopAnimation turns them back on.
			playerController.DisplayPlayerColliders(!targetCamera.IsHidePlayer() && !camAnim);
			playerController.PausePlayerAnimator(targetCamera.IsPausePlayer());
		}
	}
	
	public void LateLoop () {
		GameController gameController = GameController.GetInstance();
		
		// When BeforeScreenshot is false, the camera is left as is and only the opaque hatching
		// effect is shown.
		if (gameController.GetJournal().BeforeScreenshot()) {
			if (gameController.GetJournal().IsClosed() && gameController.GetInventory().IsClosed()) {
				// While the Animator drives the camera, only the shadow distance is set, to the
				// inspector value.
				if (cameraAnimator.enabled) {
					QualitySettings.shadowDistance = shadowDistance;
				}
				else {
					if (transitionTimeLeft > 0) {
						if (interaction) {
							transitionTimeLeft -= Time.deltaTime*transitionInteractionSpeed;
						}
						else {
							transitionTimeLeft -= Time.deltaTime*transitionStandardSpeed;
						}
						// coef eases from 0 toward 1 as time runs out. With an identity curve and
						// rate 0.5, one unit left gives input 0.5 and coef 0.5. The countdown can
						// pass below zero on its last frame, giving a negative curve input.
						float coef = 1 - transitionCurve.Evaluate(transitionTimeLeft*transitionTimeRate);
						// Vector3.Slerp treats both positions as vectors from the world origin, so
						// the path bends around the origin rather than running straight.
						transform.position = Vector3.Slerp (previousPosition, targetCamera.GetCameraPosition(), coef);
						transform.rotation = Quaternion.Slerp (previousRotation, targetCamera.GetCameraRotation(), coef);
						cam.fieldOfView = Mathf.Lerp(previousFov, targetCamera.GetCameraFov(), coef);
						QualitySettings.shadowDistance = Mathf.Lerp(previousShadowDistance, targetCamera.GetShadowDistance(), coef);

						// Zone rules are applied once, on the frame the countdown reaches zero.
						if (transitionTimeLeft <= 0) {
							StartCamZone();
						}
					}
					else {
						// At rest the camera is pinned to the target every frame, so changes to
						// the target definition are followed.
						transform.position = targetCamera.GetCameraPosition();
						transform.rotation = targetCamera.GetCameraRotation();
						cam.fieldOfView = targetCamera.GetCameraFov();
						QualitySettings.shadowDistance = targetCamera.GetShadowDistance();
					}
				}
			}
			// With no target, hatching stays on.
			hatchingEffect.enabled = targetCamera == null || !targetCamera.DisableHatchingEffect();
			opaqueHatchingEffect.enabled = false;
		}
		else {
			hatchingEffect.enabled = false;
			opaqueHatchingEffect.enabled = true;
		}
	}

	public void StartInteraction (AbstractZoneCamera newCameraDefinition) {
		LookToCameraDefinition(newCameraDefinition, false);
		// Set after the call because LookToCameraDefinition clears interaction.
		interaction = true;
	}
	
	public void StopInteraction () {
		// Returning uses an eased transition to previousCamera, which also clears interaction, so
		// a second call does nothing.
		if (interaction) {
			LookToCameraDefinition(previousCamera, false);
		}
	}

	public bool IsMoving () {
		return transitionTimeLeft > 0;
	}
	
	public Camera GetCamera () {
		return cam;
	}
	
	public AbstractZoneCamera GetTargetZone () {
		return targetCamera;
	}
	
	public bool IsInInteraction () {
		return interaction;
	}
	
	public void StopAnimation () {
		GameController gameController = GameController.GetInstance();
		PlayerController playerController = gameController.GetPlayerController();
		cameraAnimator.enabled = false;
		// Speed is reset to 1 so a later animation starts at normal pace.
		cameraAnimator.speed = 1;
		if (playerController != null) {
			playerController.DisplayPlayerColliders(true);
		}
		gameController.ForcePlayerCamera();
	}
	
	public bool IsOnAnimation () {
		return cameraAnimator.enabled;
	}

	public void SetCameraTrigger(string trigger) {
		// Enables the Animator without StartCamZone, so player display and collider rules are not
		// changed here.
		if (!cameraAnimator.enabled) {
			cameraAnimator.enabled = true;
		}
		cameraAnimator.SetTrigger(trigger);
	}

	public BlurEffect GetBlur () {
		return blur;
	}

	public EdgeDetect GetEdgeDetectEffect () {
		return edgeDetectEffect;
	}
	
	public ColorEffect GetColorEffect () {
		return colorEffect;
	}
	
	public BloomEffect GetBloom() {
		return bloomEffect;
	}

	public PostProcessLayer GetPostProcessLayer () {
		return postProcessLayer;
	}

	public JournalScreenShooter GetJournalScreenShooter () {
		return journalScreenShooter;
	}

	public bool PlayerCanRun() {
		// With no target, running is allowed, and PlayerForceRun returns false.
		if (targetCamera == null) {
			return true;
		}
		return !targetCamera.ForcePlayerWalk();
	}

	public bool PlayerForceRun() {
		if (targetCamera == null) {
			return false;
		}
		return targetCamera.ForcePlayerRun();
	}
}
