/*
 * A canvas that, at Init, spawns one shine effect under root and attaches itself to the game
 * camera. It chooses the long template if isLong, otherwise the speed template if isSpeed,
 * otherwise the default. Each Loop then matches the active state to needActive and turns the
 * canvas to face the camera.
 */
using UnityEngine;

public class ItemShineUI : MonoBehaviour {

    public void Init() {
		GameController controller = GameController.GetInstance();
		CameraController cameraController = controller.GetCameraController();

		GetComponent<Canvas>().worldCamera = cameraController.GetCamera();
		// isLong takes precedence when both flags are set.
		if (isLong) {
			Instantiate<GameObject>(controller.GetUIController().itemShineLongTemplate, root);
		} else if (isSpeed) {
			Instantiate<GameObject>(controller.GetUIController().itemShineSpeedTemplate, root);
		} else {
			Instantiate<GameObject>(controller.GetUIController().itemShineTemplate, root);
		}
		gameObject.SetActive(false);
	}

	public void Resume() {
		gameObject.SetActive(false);
	}

	public void Loop(bool needActive) {
		// SetActive is called only when the state actually changes.
		if (needActive != gameObject.activeSelf) {
			gameObject.SetActive(needActive);
		}

		// The canvas is turned to face the camera on every call, even one that has just
		// deactivated it.
		transform.LookAt(GameController.GetInstance().GetCameraController().GetCamera().transform.position);
	}

	#region public members

	public Transform root;
	public bool isLong;
	public bool isSpeed;

	#endregion
}
