/*
 * Drives the title screen's settings through TestScene commands and checks the PlayerData fields
 * and engine objects they change. Each test builds its own scene, so a PlayerData field set before
 * the first Run acts as the starting save. The volume test calls Restart to see the slider value
 * survive a quit and rebuild on the same data folder. The quit test sets the first-login date and
 * the review test sets the game count before acting. The version test builds its objects by hand
 * so that VersionObjectControl receives its list before Awake.
 */
using System;
using Prime31;
using UnityEngine;
using Xunit;

public class SettingsTests
{
	[Fact]
	public void TheOptionsSliderSavesTheVolumeTheButtonsPlayAtAndShowsItAfterARestart()
	{
		using (var scene = new TestScene()) {
			// Run returns only what was printed during that call, so each assertion sees that
			// call's output alone.
			scene.Run("click Options", "slider SoundVolume 0.3");
			// The third argument rounds both floats to three decimals, so the slider's float still
			// matches 0.3.
			Assert.Equal(0.3f, PlayerData.settingsSoundVolume, 3);
			Assert.Contains("OpenURL: https://example.com/privacy", scene.Run("click Privacy"));
			Assert.Contains("state: leaderboard", scene.Run("click LeaderBoard", "show"));
			scene.Run("click MainMenu");
			// Back on the main menu, the FreeCoins button's AudioSource carries the saved volume.
			Assert.Equal(0.3f, Engine.Find("FreeCoins").GetComponent<AudioSource>().volume, 3);
			Assert.False(Engine.Find("StoreIndependentButton", false).activeSelf);

			// Restart sends OnApplicationQuit to every object and then rebuilds on the same
			// folder, so the checks below read only what was saved.
			scene.Restart();
			string shown = scene.Run("click Options", "show");
			Assert.Contains("SoundVolume: slider 0.3", shown);
			Assert.Contains("state: options", shown);
		}
	}

	// Back on the title: the first text within about two days of the first login, else the second;
	// only the confirm button quits.
	[Theory]
	[InlineData(0, "Leaving already? Your daily stamp is waiting.", "Yes", true)]
	[InlineData(5, "Do you want to quit the game?", "No", false)]
	public void TheQuitDialogTextFollowsTheFirstLoginAndOnlyConfirmQuits(int daysAgo, string text, string answer, bool quits)
	{
		using (var scene = new TestScene()) {
			// At zero days the date is left as the fresh scene made it; five days back falls
			// outside the first text's window.
			if (daysAgo > 0) PlayerData.firstTimeLoginDate = DateTime.Now.AddDays(-daysAgo).ToString();
			Assert.Contains("Dialog: Quit | " + text + " | [Yes] [No]", scene.Run("key Escape"));
			scene.Run("answer " + answer);
			Assert.Equal(quits, Engine.QuitRequested);
			Assert.Null(EtceteraAndroid.OpenDialog);
		}
	}

	// The prompt opens after the fourth game's mission report; each answer decides whether it comes
	// back (remind later: eight hours on).
	[Theory]
	[InlineData("Rate", true, true)]
	[InlineData("Remind Me Later", false, false)]
	[InlineData("Don't Ask Again", true, false)]
	public void TheReviewPromptOpensAfterFourGamesAndItsAnswersDecideTheNext(string answer, bool reviewed, bool thanked)
	{
		using (var scene = new TestScene()) {
			// With three games saved, the next game's report is the fourth, the one that opens the
			// prompt.
			PlayerData.totalGames = 3;
			scene.Game.Invoke("askForRanking", 0f);
			Assert.DoesNotContain("Dialog:", scene.Run("wait 0.1"));

			// Waiting 40 seconds gives the started run time to reach its mission report.
			Assert.Contains("Dialog: Rate us | Enjoying the run? Please rate the game.", scene.Run("click TapToStart", "wait 40"));
			Assert.Equal(thanked, scene.Run("answer " + answer).Contains("Popup: Thank you for your support!"));
			Assert.Equal(reviewed, PlayerData.isReviewed);
			if (!reviewed) {
				// Only Remind Me Later gets here: nextReviewTime minus now must fall just under
				// eight hours, since the test's own steps take a moment.
				double hours = (DateTime.Parse(PlayerData.nextReviewTime) - DateTime.Now).TotalHours;
				Assert.InRange(hours, 7.9, 8.0);
			}
			// Right after any answer a second ask opens nothing: reviewed answers stop it, and
			// remind later defers it.
			scene.Game.Invoke("askForRanking", 0f);
			Assert.DoesNotContain("Dialog:", scene.Run("wait 0.1"));
		}
	}

	// A localized label follows a change of language, its key unchanged.
	[Fact]
	public void ALanguageChangeRelocalizesTheLabels()
	{
		using (var scene = new TestScene()) {
			Localization loc = Localization.instance;
			// Keeps the first language and adds a second whose asset maps tap_to_start to German.
			loc.languages = new TextAsset[] { loc.languages[0], new TextAsset("Deutsch", "tap_to_start = Tippen zum Start") };
			loc.currentLanguage = "Deutsch";
			Assert.Contains("TapToStartLabel: Tippen zum Start", scene.Run("show"));
		}
	}

	[Fact]
	public void AVersionObjectFollowsItsBundleEntryAndAnUnlistedBundleLeavesIt()
	{
		using (var scene = new TestScene()) {
			GameObject hidden = Versioned(Scene.BundleId), kept = Versioned("com.example.other");
			scene.Run("wait 0.1");
			Assert.False(hidden.activeSelf);
			Assert.True(kept.activeSelf);
		}
	}

	// An object that the bundle's entry switches off, its inspector list set before Awake.
	static GameObject Versioned(string bundle)
	{
		var g = new GameObject(bundle);
		// AddComponent on an active object runs Awake at once, before versions is assigned;
		// activating afterwards runs Awake with the list in place.
		g.SetActive(false);
		g.AddComponent<VersionObjectControl>().versions = new VersionObjectControl.VersionConfig[] {
			new VersionObjectControl.VersionConfig { bundle = bundle, isActive = false } };
		g.SetActive(true);
		return g;
	}
}
