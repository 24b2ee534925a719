/*
 * On-screen test harness. A button in the top-left corner calls ShowAd with an empty key. On
 * regaining focus, a pending ad reward stored in PlayerPrefs is cleared and announced with a
 * dialog.
 */
using UnityEngine;

public class HardcodeAdDemo : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnApplicationFocus(bool isFocus) {

		if (isFocus) {

			if (HardcodeAdController.isPendingAdReward) {

				Debug.Log("Get Reward");

				// Cleared before the dialog is shown, so one pending reward produces only one
				// dialog.
				HardcodeAdController.isPendingAdReward = false;

				DialogManager.Instance.ShowSubmitDialog("Get Reward!!", (bool result) => { });
			}

		}
	}

	static System.Action<bool> mf;

	void OnGUI() {
	
		if (GUI.Button (new Rect (0, 0, Screen.width * 0.15f, Screen.height * 0.1f), "Show Ad")) {

			HardcodeAdController.ShowAd(string.Empty);

		}

	}

}
