/*
 * Tests of the lucky draw and the daily-bonus debug controls: what a draw costs and pays, which
 * coin table or multiplier it uses, its refusal when coins are short, and the debug key and
 * buttons for stamps, coins and tutorials. AfterRun ends a run and returns to the title with
 * coins, and Draw performs one draw from there. Draw takes the reward as the currency change plus
 * the draw cost, so the tests fix the tables with one-outcome entries to get exact rewards.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Coins = DailyBonusController.AdditionalCoinsMapping;
using Multiplier = DailyBonusController.MultiplyCoinsMapping;

public class DailyBonusTests
{
	[Fact]
	public void LuckyDrawAfterARunPaysOpensTheBoxShowsTheRewardAndReturnsToTheMenu()
	{
		using (var scene = new TestScene()) {
			MunerisCallback.watchedEarnCoinsVideoAd = false;
			// The debug menu item adds coins so that the run ends with enough to pay for a draw.
			Assert.Matches("buttons:[^\n]*WinPrize", scene.Run("menu GameController Add Coins", "click TapToStart", "wait 20", "show"));
			int coins = PlayerData.currency, total = PlayerData.totalCoins;

			string shown = scene.Run("click WinPrize", "click ConfirmWinPrize", "wait 2.5", "show");
			Assert.Contains("views: DailyBonus", shown);
			// The reward is parsed from the BonusCoins label, then checked against the luckydraw
			// event's reward parameter and against the balance minus the 500 draw cost.
			int reward = int.Parse(Regex.Match(shown, @"BonusCoins: \+(\d+)").Groups[1].Value);
			Assert.Contains("\"reward\":\"" + reward + "\"", Regex.Match(shown, "Muneris event: luckydraw .*").Value);
			Assert.Equal(coins - 500 + reward, PlayerData.currency);
			Assert.Equal(total + reward, PlayerData.totalCoins);

			Assert.Contains("state: startMenu", scene.Run("wait 2", "show"));
		}
	}

	// After a run the first draw uses the third table and later ones stay there; a watched coin
	// video starts over at the first table, then the second.
	[Fact]
	public void DrawTierFollowsTheRunAndTheCoinVideo()
	{
		using (var scene = AfterRun()) {
			DailyBonusController.GetInstance().bonusAdditionalCoinsMapping = new[] { Table(10), Table(20), Table(30) };
			// Both draws after the run use the third table, giving 30.
			Assert.Equal(30, Draw(scene));
			Assert.Equal(30, Draw(scene));
			MunerisCallback.watchedEarnCoinsVideoAd = true;
			// After the watched video the first table gives 10 and the flag is cleared; the next
			// draws move on to 20, then 30.
			Assert.Equal(10, Draw(scene));
			Assert.False(MunerisCallback.watchedEarnCoinsVideoAd);
			Assert.Equal(20, Draw(scene));
			Assert.Equal(30, Draw(scene));
		}
	}

	[Fact]
	public void MultiplierDrawRoundsTheLastRunsCoinsAndNeverGivesZero()
	{
		using (var scene = AfterRun()) {
			// The run ended with 5 coins, the base that the multiplier draws scale.
			Assert.Equal(5, scene.Game.currentCoins);
			DailyBonusController bonus = DailyBonusController.GetInstance();
			bonus.DrawingMethod = DailyBonusController.LotteryType.Multiplier;
			bonus.bonusMultiplyCoinsMapping = new[] { new Multiplier { multiplier = new[] { 0.3f }, probability = new[] { 1f } } };
			// 5 times 0.3 is 1.5, which rounds to 2.
			Assert.Equal(2, Draw(scene));	// 1.5
			bonus.bonusMultiplyCoinsMapping = new[] { new Multiplier { multiplier = new[] { 0.05f }, probability = new[] { 1f } } };
			// 5 times 0.05 is 0.25, and the draw still gives 1.
			Assert.Equal(1, Draw(scene));	// 0.25
			bonus.bonusMultiplyCoinsMapping = new Multiplier[0];
			// With no multiplier entries the draw pays the run's 5 coins unchanged.
			Assert.Equal(5, Draw(scene));
		}
	}

	[Fact]
	public void DrawIsRefusedWhenShortOfItsCost()
	{
		using (var scene = new TestScene()) {
			DailyBonusController.GetInstance().bonusAdditionalCoinsMapping = new[] { Table(10), Table(10), Table(10) };
			// One coin short of the 500 draw cost.
			PlayerData.currency = 499;
			string shown = scene.Run("click DailyBonus", "click ConfirmWinPrize", "wait 4", "show");
			Assert.Contains("views: DailyBonus > NotEnoughCoins", shown);
			Assert.DoesNotContain("luckydraw", shown);
			Assert.Equal(499, PlayerData.currency);

			PlayerData.currency = 500;
			Assert.Contains("luckydraw", scene.Run("click RemoveView", "click ConfirmWinPrize", "wait 4"));
			// 500 minus the 500 cost plus the table's 10 leaves 10.
			Assert.Equal(10, PlayerData.currency);
		}
	}

	[Fact]
	public void QKeyAndDebugButtonsDriveTheStampsCoinsAndTutorials()
	{
		using (var scene = new TestScene()) {
			Assert.Contains("state: dailyBonus", scene.Run("key Q", "wait 1", "show"));

			scene.Run("click MainMenu", "menu DailyBonusController Test Get");
			// The Test Get menu item leaves 2 collected stamps and clears the next collection
			// time.
			Assert.Equal(2, PlayerData.numCollectedStamp);
			Assert.Equal("", PlayerData.nextCollectStampTime);

			scene.Run("click Options", "click DebugResetDay");
			Assert.Equal(0, PlayerData.numCollectedStamp);
			// Resetting the day clears the stamps and puts the next collection time in the future.
			Assert.True(DateTime.Parse(PlayerData.nextCollectStampTime) > DateTime.Now);

			Assert.Contains("state: dailyBonus", scene.Run("click DebugAddDay", "wait 1", "show"));
			// DebugAddDay moves the next collection time into the past, so the daily bonus opens.
			Assert.True(DateTime.Parse(PlayerData.nextCollectStampTime) < DateTime.Now);

			string shown = scene.Run("click MainMenu", "click Options", "click DebugAddCoins", "show");
			Assert.Equal(10000, PlayerData.currency);
			Assert.Contains("PopupMessage: You've received 10000 Coins! / debug", shown);

			PlayerData.isFirstTimeInCharStore = false;
			PlayerData.currentRoadTutorialProgress = 3;
			scene.Run("click ClosePopUp", "click DebugResetTutorials");
			Assert.True(PlayerData.isFirstTimeInCharStore);
			Assert.Equal(-1, PlayerData.currentRoadTutorialProgress);
		}
	}

	static Coins Table(int coins)
	{
		return new Coins { bonusCoins = new[] { coins }, bonusCoinsChances = new[] { 1f } };
	}

	// A crashed run, then the title with coins to pay for draws.
	static TestScene AfterRun()
	{
		var scene = new TestScene();
		MunerisCallback.watchedEarnCoinsVideoAd = false;
		scene.Run("menu GameController Add Coins", "click TapToStart", "wait 20", "click BackMenuFromGameOver");
		return scene;
	}

	// One draw from the title's daily-bonus page, back at the title; returns the reward.
	static int Draw(TestScene scene)
	{
		int before = PlayerData.currency;
		scene.Run("click DailyBonus", "click ConfirmWinPrize", "wait 4");
		Assert.Equal(GameController.gameState.startMenu, GameController.GetCurrentGameState());
		// The currency change plus drawCoinsCost removes the draw's price, leaving the reward.
		return PlayerData.currency - before + PurchaseController.GetInstance().drawCoinsCost;
	}
}
