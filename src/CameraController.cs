/*
 * Moves the camera. It follows targetTransform (the character shop points it at a character's
 * focus point) and keeps the mode it was set to. gameCameraMode is the run camera the ChangeCamera
 * button toggles between its two views.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
	public enum GameCameraMode {
		Near,
		Far
	}

	public enum cameraMode {
		game,
		characterStore,
		characterStore_upgrade
	}

	public static GameCameraMode gameCameraMode = GameCameraMode.Near;

	public cameraMode camMode = cameraMode.game;
	public Transform targetTransform;

	void Update () {
		if (targetTransform == null)
			return;
		transform.position = targetTransform.position;
		transform.rotation = targetTransform.rotation;
	}
}
