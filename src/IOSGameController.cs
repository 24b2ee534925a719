/*
 * Sets up a persistent game-service controller for iOS, Android and Web builds that reacts to
 * sign-in results and score events. On any other platform Awake removes the object, so GetInstance
 * returns null there. The success handler stores a signed-in flag in PlayerPrefs and logs the best
 * score. clickedBtn maps the shared button types to login, leaderboard and achievement actions.
 */
using UnityEngine;

public class IOSGameController : MonoBehaviour {
	private static IOSGameController _instance;
	private bool _pendingLeaderBoard = false;
    private bool _isLoggingIn = false;
    private float logInTimeOut = 5f;

	private static string d_msg = string.Empty;
	
	public static IOSGameController GetInstance () {
		return _instance;
	}
	
	void Awake () {
		// Example: a config whose platform is none of iOS, Android or Web destroys this object on
		// wake and never sets _instance.
		if (AppConfigController.GetCurrentAppConfig().platform != Platform.iOS &&
            AppConfigController.GetCurrentAppConfig().platform != Platform.Android &&
            AppConfigController.GetCurrentAppConfig().platform != Platform.Web) {
			Destroy (gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		_instance = this;
		addListener();

	}

    private void addListener()
    {
		GameController.OnNewHighscore += onNewHighestScore;
		GameController.OnGameFinishedDistance += onGameFinishedDistance;
	}

    void OnDestroy()
    {
        removeListener();
    }

    private void removeListener()
    {
		GameController.OnNewHighscore -= onNewHighestScore;
		GameController.OnGameFinishedDistance -= onGameFinishedDistance;
	}

	void playerAuthenticatedEvent () {
		LogController.Log("Authentication Succeeded");
        _isLoggingIn = false;
        // Stores the signed-in flag as 1 under the PlayerPrefs key loggedInIos.
        PlayerPrefs.SetInt("loggedInIos", 1);
		onNewHighestScore(PlayerData.highestScore);

        if (!PlayerData.lastTimeHaveSentAchievement)
        {
            for (int i = 0; i < (int)MissionsController.MissionList.END_MISSIONS; i++)
            {
                if (PlayerData.getMission((MissionsController.MissionList)i))
                {
                }
            }
        }

		if (_pendingLeaderBoard) {
			_pendingLeaderBoard = false;
		}
	}
	
	void playerFailedToAuthenticateEvent (string msg) {
		LogController.Log("Authentication fail: " + msg);
        _isLoggingIn = false;
		if (_pendingLeaderBoard) {
			_pendingLeaderBoard = false;
		}
	}
	
	/// <summary>
	/// Only logs the leaderboard id and PlayerData.highestScore, and only when a score leaderboard
	/// id is set. The score argument is not used.
	/// </summary>
	void onNewHighestScore (int score) {
        if (!string.IsNullOrEmpty(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().scoreLeaderboardID))
        {
            LogController.Log("submit score: " + GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().scoreLeaderboardID + ", " + PlayerData.highestScore);
        }
	}

	void onGameFinishedDistance (int distance) {
		if (!string.IsNullOrEmpty(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().distanceLeaderboardID)) {
		}
	}

    void Update()
    {
    }

    public void clickedBtn (GameServiceBtnType type) {
        switch (type)
        {
            case GameServiceBtnType.Login:
                loginGameCenter();
                break;
            case GameServiceBtnType.LeaderBoard:
                clickLeaderBoard();
                break;
            case GameServiceBtnType.Achievement:
                clickAchievement();
                break;
        }
    }
  
	void loginGameCenter () {
		

	}
	
	void clickLeaderBoard () {
		

	}
	
	void clickAchievement () {
		

	}
}
