/*
 * Handles sign-in to Play Game Services and sends scores and achievements once the player is
 * signed in. A single persistent instance subscribes in Awake to the plugin's authentication
 * events and to the game's high-score and run-finished events, and unsubscribes in OnDestroy.
 * Button scripts call clickedBtn, which starts sign-in, shows achievements, or opens a leaderboard
 * when the player is already signed in. A login flag blocks repeated authenticate calls until a
 * result arrives or a five-second countdown in Update runs out. When sign-in succeeds, the current
 * best score is submitted and completed missions are unlocked as achievements.
 */
using UnityEngine;

public class GoogleGameController : MonoBehaviour {
	private static GoogleGameController _Instance;
	private bool _isAuthenticated = false;
	private bool _pendingLeaderBoard = false;
    private bool _isLoggingIn = false;
    /// <summary>
    /// Seconds left before a pending sign-in stops blocking new attempts. Update counts it down and
    /// refills it to 5 whenever no sign-in is pending.
    /// </summary>
    private float logInTimeOut = 5f;
	
	private static string d_msg = string.Empty;
	
	public GoogleGameController () {}
	
	void Awake () {
		DontDestroyOnLoad(gameObject);
		// The last instance to wake becomes the shared one. It survives scene loads, so
		// GetInstance returns it from any scene.
		_Instance = this;
		addListener();
	}
	
	public static GoogleGameController GetInstance () {
		return _Instance;
	}

    void Update()
    {
        if (_isLoggingIn)
        {
            // Example: at 60 fps the 5-second budget lasts about 300 frames. After that
            // _isLoggingIn clears, and loginGooglePlus may call authenticate again even if no
            // result event arrived.
            logInTimeOut -= Time.deltaTime;
            if (logInTimeOut < 0f)
            {
                _isLoggingIn = false;
            }
        }
        else
        {
            logInTimeOut = 5f;
        }
    }
	
	void addListener () {
        GPGManager.authenticationSucceededEvent += authenticationSucceeded;
        GPGManager.authenticationFailedEvent    += authenticationFailed;
        GameController.OnNewHighscore += onNewHighestScore;
		GameController.OnGameFinishedDistance += onGameFinishedDistance;
	}
	
	void removeListener () {
        GPGManager.authenticationSucceededEvent -= authenticationSucceeded;
        GPGManager.authenticationFailedEvent    -= authenticationFailed;
		GameController.OnNewHighscore -= onNewHighestScore;
		GameController.OnGameFinishedDistance -= onGameFinishedDistance;
	}
	
	void OnDestroy () {
		removeListener();
	}
	
	void authenticationSucceeded (string msg) {
        _isLoggingIn = false;
		LogController.Log("Authentication succeeded");
		_isAuthenticated = true;
        // Submits the stored best score right after sign-in, so a record set while signed out
        // still reaches the leaderboard.
        onNewHighestScore(PlayerData.highestScore);
        if (!PlayerData.lastTimeHaveSentAchievement)
        {
            // Walks mission indices 0 to 33 and unlocks the mapped achievement key for each
            // mission that PlayerData reports as done. This repeats for every completed mission on
            // each sign-in while lastTimeHaveSentAchievement is false.
            for (int i = 0; i < (int)MissionsController.MissionList.END_MISSIONS; i++)
            {
                if (PlayerData.getMission((MissionsController.MissionList)i))
                {
                    PlayGameServices.unlockAchievement(GameCharSceneSetting.GetGameCharSceneSetting().getAchievementGoogleKey((MissionsController.MissionList)i),false);
                }
            }
        }
		if (_pendingLeaderBoard) {
			_pendingLeaderBoard = false;
            PlayGameServices.showLeaderboard(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().scoreLeaderboardID, GPGLeaderboardTimeScope.AllTime);
		}
	}
	
	void authenticationFailed (string msg) {
        _isLoggingIn = false;
		LogController.Log("Authentication fail :" + msg);
		_isAuthenticated = false;
		if (_pendingLeaderBoard) {
			_pendingLeaderBoard = false;
		}
	}
	
	/// <summary>
	/// Ignores the score argument and submits PlayerData.highestScore instead. Nothing is sent when
	/// no score leaderboard id is configured or the player is not signed in, and nothing queues the
	/// score for later.
	/// </summary>
	void onNewHighestScore (int score) {
		if (!string.IsNullOrEmpty(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().scoreLeaderboardID)) {
            LogController.Log("submit score: " + GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().scoreLeaderboardID + ", " + PlayerData.highestScore);
            if (PlayGameServices.isSignedIn())
            {
                PlayGameServices.submitScore(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().scoreLeaderboardID, PlayerData.highestScore); 
            }
		}
	}
		
	void onGameFinishedDistance (int distance) {
		if (!string.IsNullOrEmpty(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().distanceLeaderboardID)) {
            if (PlayGameServices.isSignedIn())
            {
                // Sends the distance argument: the event fires before updateStats stores this run
                // in PlayerData.lastRun.
                PlayGameServices.submitScore(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().distanceLeaderboardID, distance); //Google Game Service
            }
		}
	}
	
	public bool isAuthenticated () {
		return _isAuthenticated;
	}
	
	/// <summary>
	/// The two overloads map the generic and the Google-specific button enums onto the same three
	/// actions. Any other value does nothing.
	/// </summary>
	public void clickedBtn (GameServiceBtnType type) {
        Debug.Log("Jalrito: clickedBtn: " + type);
		switch(type) {
		case GameServiceBtnType.Login:
			loginGooglePlus();
			break;
		case GameServiceBtnType.LeaderBoard:
			clickLeaderBoard();
			break;
		case GameServiceBtnType.Achievement:
			clickAchiecement();
			break;
		}
	}
	
	public void clickedBtn(GoogleGameBtnType ggbt) {
        switch (ggbt)
        {
            case GoogleGameBtnType.Login:
                loginGooglePlus();
                break;
            case GoogleGameBtnType.LeaderBoard:
                clickLeaderBoard();
                break;
            case GoogleGameBtnType.Achievement:
                clickAchiecement();
                break;
        }
	}
	
	void clickLeaderBoard () {
		// Signed out, the tap signs in first and the leaderboard opens once it succeeds.
		_pendingLeaderBoard = !PlayGameServices.isSignedIn();
		loginGooglePlus();
	}
	
	void clickAchiecement () {
        if (PlayGameServices.isSignedIn())
        {
		    FlurryController.LogEvent("@clicked Show Google Achievement");
		    LogController.Log("show achievements");
            PlayGameServices.showAchievements();
        }
	}
	
	void loginGooglePlus () {
        Debug.Log("Jalrito: signing in");
        // When the player is already signed in, the login button opens a leaderboard instead of
        // starting a new sign-in.
        if (!PlayGameServices.isSignedIn())
        {
            if (!_isLoggingIn)
            {
                _isLoggingIn = true;
                // init runs before authenticate on every new attempt. The _isLoggingIn guard stops
                // repeated taps from starting overlapping attempts until a result event or the
                // timeout clears it.
                PlayGameServices.init(AppConfigController.GetCurrentAppConfig().googleGameServicesID, false, true, true);
                FlurryController.LogEvent("@clicked Login Google Game Services");
                PlayGameServices.authenticate();
            }
        }
        else
        {
            PlayGameServices.showLeaderboard(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().scoreLeaderboardID, GPGLeaderboardTimeScope.AllTime);
        }
	}
	
	void logoutGooglePlus () {
        if (PlayGameServices.isSignedIn())
        {
            FlurryController.LogEvent("@clicked Logout Google Game Services");
            // Clears both flags so that a later login tap can start a fresh attempt immediately.
            PlayGameServices.signOut();
			_isAuthenticated = false;
            _isLoggingIn = false;

        }
	}
}
