/*
 * The leaderboard service of Amazon builds (app entries with hasAmazonGameCircle). The service is
 * not part of the project, so showing the leaderboard is written to the console.
 */
using UnityEngine;

public class GameCircleController : MonoBehaviour {
	private static GameCircleController _instance;

	void Awake () {
		_instance = this;
	}

	public static GameCircleController GetInstance () {
		return _instance;
	}

	public void ShowLeaderboard () {
		Debug.Log("GameCircleController: ShowLeaderboard");
	}
}
