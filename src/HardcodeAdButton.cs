/*
 * Shows the menu's ad button only while an ad can be shown and the device is online. Visibility is
 * rechecked on Start, whenever the game enters startMenu, on regaining focus in startMenu, and
 * right after a click.
 */
using UnityEngine;

public class HardcodeAdButton : MonoBehaviour {

	// Use this for initialization
	void Awake () {
	
		// Subscribing in Awake rather than OnEnable keeps the handler attached while the button is
		// deactivated, so a return to startMenu can show it again.
		if (GameController.GetInstance ()) {
			GameController.OnGameStateChanged += onGameStateChanged;
		}

	}

	void OnDestroy() {
		if (GameController.GetInstance ()) {		
			GameController.OnGameStateChanged -= onGameStateChanged;
		}
	}

	void OnApplicationFocus(bool focus) {

		if (focus) {

			Debug.Log("hardcodeadbutton: on focus: is start menu" + (GameController.GetCurrentGameState () == GameController.gameState.startMenu));

			if (GameController.GetCurrentGameState () == GameController.gameState.startMenu) {
				UpdateButton ();
			}

		}


	}

	void onGameStateChanged(GameController.gameState lastGameState, GameController.gameState gameState) {

		Debug.Log ("hardcodeadbutton: ongamestatechanged: " + gameState.ToString ());

		// Only the second state argument is checked; other state changes leave the button as it
		// is.
		if (gameState == GameController.gameState.startMenu) {
			UpdateButton ();
		}
	}



	// Use this for initialization
	void Start () {

		UpdateButton ();

	}

	void UpdateButton() {
		
		Debug.Log ("hardcodeadbutton: updatebutton: " + CheckIfAvailable());

		gameObject.SetActive(CheckIfAvailable ());
	}

	bool CheckIfAvailable() {

		Debug.Log ("check if avail: is null: " + string.IsNullOrEmpty (HardcodeAdController.GetAvailableAD ()) + " whole: " + (!string.IsNullOrEmpty (HardcodeAdController.GetAvailableAD ()) && Application.internetReachability != NetworkReachability.NotReachable));

		// GetAvailableAD picks randomly on each call, so this check and OnClick may pick different
		// ads; only whether some ad qualifies matters here.
		return !string.IsNullOrEmpty (HardcodeAdController.GetAvailableAD ()) && Application.internetReachability != NetworkReachability.NotReachable;
	}

	public void OnClick() {

		Debug.Log ("HardcodeAdButton OnClicked");

		// Showing the ad raises its display count, so the following UpdateButton can hide the
		// button once no ad is left under its cap.
		HardcodeAdController.ShowAd (HardcodeAdController.GetAvailableAD ());
		FlurryController.LogEvent ("Hard Code Ad Shown");

		UpdateButton ();
	}

}
