// Play Games: sign-in from the title, what it submits, the guard on repeated taps, and the buttons
// that follow the sign-in state. Each test starts signed out (the stand-in's state outlives a scene).
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class PlayGamesTests
{
	static TestScene SignedOut()
	{
		PlayGameServices.signOut();
		return new TestScene();
	}

	// What the game prints while a runs, without running a frame.
	static string Capture(Action a)
	{
		TextWriter was = Console.Out;
		var w = new StringWriter();
		Console.SetOut(w);
		try { a(); } finally { Console.SetOut(was); }
		return w.ToString();
	}

	/// <summary>
	/// Counts non-overlapping occurrences from the length removed by Replace: "ab" in "xabab" gives
	/// (5 - 1) / 2 = 2.
	/// </summary>
	static int Count(string s, string what) { return (s.Length - s.Replace(what, "").Length) / what.Length; }

	static string[] Buttons(TestScene scene)
	{
		string shown = scene.Run("show");
		// The text after "buttons: " up to the end of its line, split on ", ", gives the names of
		// the buttons shown.
		string line = shown.Substring(shown.IndexOf("buttons: ") + 9).Split('\n')[0].Trim();
		return line.Split(new[] { ", " }, StringSplitOptions.None);
	}

	[Fact]
	public void SigningInSubmitsTheBestScoreAndDoneMissionsAndSwapsTheButtons()
	{
		using (TestScene scene = SignedOut()) {
			PlayerData.highestScore = 1234;
			// One finished mission must produce exactly one unlockAchievement on sign-in.
			PlayerData.setMission(MissionsController.MissionList.Run250m, true);
			Assert.Contains("SignIn", Buttons(scene));
			Assert.DoesNotContain("Leaderboards", Buttons(scene));

			string signIn = scene.Run("click SignIn");
			Assert.Contains("Play Games: submitScore leaderboard_score 1234", signIn);
			Assert.Contains("Play Games: unlockAchievement achievement_Run250m", signIn);
			Assert.Equal(1, Count(signIn, "unlockAchievement"));
			Assert.DoesNotContain("SignIn", Buttons(scene));
			Assert.Contains("Achievements", Buttons(scene));
			Assert.Contains("Play Games: showLeaderboard leaderboard_score AllTime", scene.Run("click Leaderboards"));
			Assert.True(scene.Game.leaderboardIcon.activeSelf);
			Assert.False(scene.Game.gpgsIcon.activeSelf);
			Assert.Contains("Play Games: showAchievements", scene.Run("click Achievements"));

			PlayGameServices.signOut();
			Assert.Contains("SignIn", Buttons(scene));
			Assert.DoesNotContain("Achievements", Buttons(scene));
		}
	}

	[Fact]
	public void SignInStartsOnceUntilTheAnswerAndASignedInTapShowsTheLeaderboard()
	{
		using (TestScene scene = SignedOut()) {
			GoogleGameController g = GoogleGameController.GetInstance();
			// Both Login buttons are tapped before any frame runs, and init and authenticate still
			// happen once each. The sign-in only completes after a frame (wait 0.1).
			string taps = Capture(() => { g.clickedBtn(GameServiceBtnType.Login); g.clickedBtn(GoogleGameBtnType.Login); });
			Assert.Equal(1, Count(taps, "Play Games: init"));
			Assert.Equal(1, Count(taps, "Play Games: authenticate"));
			scene.Run("wait 0.1");
			Assert.True(g.isAuthenticated());

			// Once signed in, the Login tap opens the leaderboard instead of starting a new
			// sign-in.
			string again = Capture(() => g.clickedBtn(GameServiceBtnType.Login));
			Assert.DoesNotContain("Play Games: init", again);
			Assert.Contains("Play Games: showLeaderboard leaderboard_score AllTime", again);

			// Signed out, the leaderboard tap signs in first and opens the leaderboard after.
			PlayGameServices.signOut();
			string ranking = scene.Run("click Ranking");
			Assert.Contains("Play Games: init", ranking);
			// The leaderboard is only shown after the "signed in" line has been printed.
			Assert.True(ranking.IndexOf("Play Games: showLeaderboard leaderboard_score") > ranking.IndexOf("Play Games: signed in"));
		}
	}

	[Fact]
	public void ARunSubmitsItsDistanceAndANewHighScoreOnlyWhenSignedIn()
	{
		using (TestScene scene = SignedOut()) {
			scene.Run("click SignIn");
			string run = scene.Run("click TapToStart", "wait 30", "show");
			Assert.Contains("state: gameOver", run);
			Assert.NotEqual(0, PlayerData.lastRun);
			// The trailing newline makes the check match the exact distance rather than a longer
			// number starting with it.
			Assert.Contains("Play Games: submitScore leaderboard_distance " + PlayerData.lastRun + "\n", run);
			Assert.Contains("Play Games: submitScore leaderboard_score " + PlayerData.highestScore + "\n", run);

			PlayGameServices.signOut();
			// Resetting the high score makes the next run set a new one, yet nothing is submitted
			// while signed out.
			PlayerData.highestScore = 0;
			run = scene.Run("click TapToStart", "wait 30", "show");
			Assert.Contains("state: gameOver", run);
			Assert.NotEqual(0, PlayerData.highestScore);
			Assert.DoesNotContain("submitScore", run);
		}
	}

	[Fact]
	public void TheButtonsFollowTheSignInStateAndTheEntry()
	{
		using (TestScene scene = SignedOut()) {
			GoogleGameController g = GoogleGameController.GetInstance();
			// Signed out, the achievement button shows nothing and the Mission button opens the
			// missions state. Signed in, Mission shows achievements and the game stays at
			// startMenu.
			Assert.DoesNotContain("showAchievements", Capture(() => g.clickedBtn(GoogleGameBtnType.Achievement)));
			Assert.Contains("state: missions", scene.Run("click Mission", "show"));
			scene.Run("click MainMenu");

			Assert.Contains("Play Games: authenticate", Capture(() => scene.Game.guiEvent(GuiEvents.GuiEventType.GooglePlusScore)));
			scene.Run("wait 0.1");
			Assert.Contains("Play Games: showLeaderboard leaderboard_score AllTime", Capture(() => scene.Game.guiEvent(GuiEvents.GuiEventType.GooglePlusScore)));
			string mission = scene.Run("click Mission", "show");
			Assert.Contains("Play Games: showAchievements", mission);
			Assert.Contains("state: startMenu", mission);

			GameCharSceneInfo info = GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo();
			// Without Play Games the Ranking button goes to GameCircle when that is on, and to the
			// Facebook list when only Facebook is on.
			info.canGooglePlayServices = false;
			info.hasAmazonGameCircle = true;
			Assert.Contains("GameCircleController: ShowLeaderboard", scene.Run("click Ranking"));
			info.hasAmazonGameCircle = false;
			info.hasFacebook = true;
			Assert.Contains("state: facebookList", scene.Run("click Ranking", "show"));

			// A start while signed in shows the signed-in buttons at once.
			scene.Restart();
			Assert.Contains("Achievements", Buttons(scene));
		}
	}
}
