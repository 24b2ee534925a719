/*
 * Reports completed actions for pay-per-action offers. The action counted is a finished run:
 * OnPPACompleted gets the number of runs played, which MunerisController reports as app events.
 */
using System;
using UnityEngine;

public class PPAController : MonoBehaviour {
	public static event Action<string> OnPPACompleted;

	void OnEnable () {
		GameController.OnGameFinishedDistance += onGameFinished;
	}

	void OnDisable () {
		GameController.OnGameFinishedDistance -= onGameFinished;
	}

	void onGameFinished (int distance) {
		// Raised before GameController.updateStats counts this run in totalGames.
		if (OnPPACompleted != null)
			OnPPACompleted((PlayerData.totalGames + 1).ToString());
	}
}
