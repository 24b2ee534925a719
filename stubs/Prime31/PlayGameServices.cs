// Stand-in for Prime31's Play Game Services plugin (global namespace, as the code uses it):
// sign-in signs a local player in, answering on the next frame as the plugin's native side does;
// scores, achievements and leaderboards are printed.
using System;

public enum GPGLeaderboardTimeScope
{
	AllTime,
	Week,
	Today
}

public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action userSignedOutEvent;

	internal static void RaiseAuthenticationSucceeded(string playerName)
	{
		if (authenticationSucceededEvent != null)
			authenticationSucceededEvent(playerName);
	}

	internal static void RaiseUserSignedOut()
	{
		if (userSignedOutEvent != null)
			userSignedOutEvent();
	}
}

public static class PlayGameServices
{
	const string LocalPlayer = "Local Player";
	static bool signedIn;
	static SignInAnswer answer;

	// The pending sign-in: answers in its first Update, then goes.
	sealed class SignInAnswer : UnityEngine.MonoBehaviour
	{
		void Update()
		{
			signedIn = true;
			UnityEngine.Debug.Log("Play Games: signed in as " + LocalPlayer);
			UnityEngine.Object.Destroy(gameObject);
			GPGManager.RaiseAuthenticationSucceeded(LocalPlayer);
		}
	}

	public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews)
	{
		UnityEngine.Debug.Log("Play Games: init " + clientId);
	}

	public static void authenticate()
	{
		UnityEngine.Debug.Log("Play Games: authenticate");
		if (!answer)
			answer = new UnityEngine.GameObject("PlayGamesSignIn").AddComponent<SignInAnswer>();
	}

	public static void signOut()
	{
		signedIn = false;
		UnityEngine.Debug.Log("Play Games: signed out");
		GPGManager.RaiseUserSignedOut();
	}

	public static bool isSignedIn()
	{
		return signedIn;
	}

	public static void showAchievements()
	{
		UnityEngine.Debug.Log("Play Games: showAchievements");
	}

	public static void showLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope)
	{
		UnityEngine.Debug.Log("Play Games: showLeaderboard " + leaderboardId + " " + timeScope);
	}

	public static void submitScore(string leaderboardId, long score)
	{
		UnityEngine.Debug.Log("Play Games: submitScore " + leaderboardId + " " + score);
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		UnityEngine.Debug.Log("Play Games: unlockAchievement " + achievementId);
	}
}
