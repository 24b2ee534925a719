/*
 * Each test starts a fresh TestScene in a using block, which it drives with script commands such
 * as "click", "wait" and "show". Runs are started through StartRun, and power-ups, coins and
 * stumbles are then fed straight into GameController's event methods. The checks read the
 * controller's fields and the static PlayerData store. PlayerData is set before a run to give the
 * player items or missions, and it is read afterwards to see what was spent or earned.
 */
using UnityEngine;
using Xunit;
using Type = PowerupsController.PowerupType;
using Action = PlayerController.playerAction;
using Result = PlayerController.playerCollisionResult;

public class PowerupTests
{
	// TapToStart, then the second prepareRun takes to switch to playing.
	static GameController StartRun(TestScene scene)
	{
		scene.Run("click TapToStart", "wait 1.2");
		// Failing here stops a test before any power-up check runs on a game that never reached
		// the playing state.
		Assert.Equal(GameController.gameState.playing, scene.Game.currentGameState);
		return scene.Game;
	}

	[Fact]
	public void AHeadStartBoughtInTheStoreBoostsTheRunPastPowerupsAndMissions()
	{
		using (var scene = new TestScene()) {
			// Coins are added through the context menu first so that the store purchase can be
			// afforded.
			scene.Run("menu GameController Add Coins", "click Store", "click BuyAhead1000", "click MainMenu");
			Assert.Equal(1, PlayerData.utilsAhead1000);
			StartRun(scene);
			Assert.Contains("Ahead1000", scene.Run("show"));

			// The click spends the head start, and seven seconds later its effects are checked.
			scene.Run("click Ahead1000", "wait 7");
			Assert.Equal(0, PlayerData.utilsAhead1000);
			string shown = scene.Run("show");
			Assert.Contains("magnet, invisible, boost", shown);
			Assert.DoesNotContain("Ahead1000", shown);
			Assert.True(scene.Game.numPowerupsCollected >= 4);
			// 250 m is not yet reached at the 7 s mark, but it is by the 10 s mark below.
			Assert.False(PlayerData.getMission(MissionsController.MissionList.Run250m));

			scene.Run("wait 3");
			Assert.True(PlayerData.getMission(MissionsController.MissionList.Run250m));
			Assert.True(scene.Game.AchievedMissionsCount > 1);
			// The run is still going, so the boost has carried the runner past obstacles that end
			// an unboosted run within a few seconds.
			Assert.Equal(GameController.gameState.playing, scene.Game.currentGameState);
		}
	}

	[Fact]
	public void MagnetMultipliesCoinsAndMegaCoinPaysByLevel()
	{
		using (var scene = new TestScene()) {
			GameController game = StartRun(scene);
			// Level 1 pays the coin's face value of 2, levels 3 and 4 double it, and level 5
			// triples it.
			int[] magnetTwoCoin = { 2, 2, 4, 4, 6 };
			// The mega coin pays 50 plus 25 per level above 1, so level 4 pays 50 + 3 × 25 = 125.
			int[] mega = { 50, 75, 100, 125, 150 };
			for (int level = 1; level <= 5; level++) {
				GameController.PowerupMagnet = level;
				GameController.PowerupMagaCoin = level;
				// The magnet is switched on again on every pass so that each level's multiplier is
				// tested with it on.
				game.playerController.magnetActive = true;
				int coins = game.currentCoins;
				game.coinEvent(CoinController.CoinValue.Two, Vector3.zero);
				Assert.Equal(magnetTwoCoin[level - 1], game.currentCoins - coins);
				coins = game.currentCoins;
				game.powerupEvent(Type.MegaCoin, Vector3.zero, 0f);
				Assert.Equal(mega[level - 1], game.currentCoins - coins);
			}
			// No magnet on: the coin counts its face value at level 5.
			game.playerController.magnetActive = false;
			int before = game.currentCoins;
			game.coinEvent(CoinController.CoinValue.Three, Vector3.zero);
			Assert.Equal(3, game.currentCoins - before);
		}
	}

	[Fact]
	public void AnInvisibilityLastsByItsLevelWithItsIconBlinkingNearTheEnd()
	{
		using (var scene = new TestScene()) {
			PlayerData.powerupInvisibility = 3;	// 8 s + 2 levels of 2 s
			GameController game = StartRun(scene);
			int counted = game.numPowerupsCollected;
			game.powerupEvent(Type.Invisible, Vector3.zero, 0f);
			// An invisibility pick-up counts as exactly one collected power-up.
			Assert.Equal(counted + 1, game.numPowerupsCollected);
			scene.Run("wait 9.5");
			// It ran through the barrier, the bar and the gap without a move.
			Assert.True(game.playerController.isInvisible);
			Assert.Equal(Action.running, game.playerController.currentAction);
			Assert.True(game.puInvis.gameObject.activeSelf);
			// At 9.5 s, 2.5 s of the 12 s remain and the icon is not yet blinking.
			Assert.False(game.tc_Invis.enabled);
			scene.Run("wait 1");
			// At 10.5 s, 1.5 s remain and the blink has started.
			Assert.True(game.tc_Invis.enabled);
			scene.Run("wait 1.6");
			// At 12.1 s the 12 s are over, so the runner is visible again and the icon is hidden.
			Assert.False(game.playerController.isInvisible);
			Assert.False(game.puInvis.gameObject.activeSelf);
		}
	}

	[Fact]
	public void StaminaIsClampedCostsAPenaltyOnAStumbleAndEndsTheRunAtZero()
	{
		using (var scene = new TestScene()) {
			GameController game = StartRun(scene);
			game._CurrentStamina = 40f;
			// The third argument is the stamina amount: 40 + 30 = 70.
			game.powerupEvent(Type.Stamina, Vector3.zero, 30f);
			Assert.Equal(70f, game._CurrentStamina);
			// 70 + 45 = 115, which is clamped to the 100 maximum.
			game.powerupEvent(Type.Stamina, Vector3.zero, 45f);
			Assert.Equal(100f, game._CurrentStamina);

			game._CurrentStamina = 50f;
			game.playerEvent(PlayerController.playerEventType.playerStumbled, game.playerController);
			// A stumble costs 20, so 50 becomes 30. The comparison allows three decimals.
			Assert.Equal(30f, game._CurrentStamina, 3);
			game._CurrentStamina = 10f;
			game.playerEvent(PlayerController.playerEventType.playerStumbled, game.playerController);
			// 10 − 20 is clamped to 0 rather than going negative.
			Assert.Equal(0f, game._CurrentStamina);

			scene.Run("wait 0.1");
			// One frame at zero stamina is enough to set the death reason.
			Assert.Equal(Result.noStamina, game.playerController.deathReason);
			scene.Run("wait 1.5");
			Assert.Equal(GameController.gameState.gameOver, game.currentGameState);
		}
	}

	[Fact]
	public void HeadStartsAndResurrectAreOfferedSpentAndUsedOnce()
	{
		using (var scene = new TestScene()) {
			PlayerData.utilsAhead1000 = 1;
			PlayerData.utilsAhead2500 = 1;
			PlayerData.utilsResurrect = 1;
			GameController game = StartRun(scene);
			string shown = scene.Run("show");
			// All three owned items are offered as buttons, in this order.
			Assert.Contains("Ahead1000, Ahead2500, Resurrect", shown);

			// The wings take the barrier at 30 m, then the bar at 70 m ends the run.
			shown = scene.Run("click Resurrect", "show");
			Assert.Equal(0, PlayerData.utilsResurrect);
			Assert.Contains("wings", shown);
			// Only the text after "buttons:" is searched, so the name appearing elsewhere in the
			// listing does not count.
			Assert.DoesNotContain("Resurrect", shown.Substring(shown.IndexOf("buttons:")));
			scene.Run("wait 3");
			Assert.Equal(Action.running, game.playerController.currentAction);
			// The wings are gone after 3 s, once they have taken the barrier.
			Assert.DoesNotContain("wings", scene.Run("show"));
			// The head-start offers are gone after about five seconds.
			shown = scene.Run("wait 2.5", "show");
			Assert.DoesNotContain("Ahead", shown);
			scene.Run("wait 1.5");
			Assert.Equal(Result.noDuck, game.playerController.deathReason);
			// The Ahead1000 offer ran out unused, so the item is still owned.
			Assert.Equal(1, PlayerData.utilsAhead1000);

			// After game over the player taps again and spends Ahead2500 in the new run.
			scene.Run("wait 2", "click TapToStart", "wait 1.2", "click Ahead2500");
			Assert.Equal(0, PlayerData.utilsAhead2500);
			Assert.Equal(1, PlayerData.utilsAhead1000);
			// Spending one head start withdraws the other's offer for this run, even though that
			// item stays owned.
			Assert.DoesNotContain("Ahead1000", scene.Run("show"));
			// 2500 m at the boosted 30 m/s: still boosting long after a boost power-up's 5 s.
			scene.Run("wait 20");
			Assert.True(game.playerController.isBoosting);
		}
	}

	[Fact]
	public void EquippedItemsTakeHitsOwnedOnesNotEquippedDoNot()
	{
		using (var scene = new TestScene()) {
			PlayerData.utilsHelmet = 2;
			PlayerData.utilsShield = 1;
			PlayerData.utilsBoots = 1;
			PlayerData.isUtilsBootsEquipied = false;
			GameController game = StartRun(scene);
			// Owned helmets and shields give their counts as health. Boots that are owned but not
			// equipped give 0.
			Assert.Equal(2f, game.HealthHelm);
			Assert.Equal(1f, game.HealthShield);
			Assert.Equal(0f, game.HealthBoots);
			// Barrier at 30 m, bar at 70 m, gap at 89 m, without a move.
			scene.Run("wait 9");
			// The shield absorbs the barrier hit and the helmet absorbs the bar, dropping from 2
			// to 1. The helmet's remaining point does not save the runner at the gap.
			Assert.Equal(0f, game.HealthShield);
			Assert.Equal(1f, game.HealthHelm);
			Assert.False(game.playerController.shield.activeSelf);
			Assert.True(game.playerController.helmet.activeSelf);
			Assert.Equal(Result.noJumpGap, game.playerController.deathReason);
		}
	}

	[Fact]
	public void AMissionMetRaisesTheMultiplierAtOnceAndForTheNextRun()
	{
		using (var scene = new TestScene()) {
			// Every mission from Run250m up to, but not including, Collect1Powerup is marked met.
			for (var m = MissionsController.MissionList.Run250m; m < MissionsController.MissionList.Collect1Powerup; m++)
				PlayerData.setMission(m, true);
			GameController game = StartRun(scene);
			Assert.Equal(4, game.AchievedMissionsCount);
			game.powerupEvent(Type.Stamina, Vector3.zero, 0f);
			// One short wait lets the mission check run after the pick-up.
			scene.Run("wait 0.05");
			Assert.True(PlayerData.getMission(MissionsController.MissionList.Collect1Powerup));
			Assert.Equal(5, game.AchievedMissionsCount);
			// The score is the multiplier of 5 times the sum of 25 for the power-up and the
			// distance run.
			Assert.Equal(5 * (25 + game.playerController.distanceTravelled), game.currentScore);
			// Run500m lies outside the range set above, so it stays unmet.
			Assert.False(PlayerData.getMission(MissionsController.MissionList.Run500m));

			// PlayerData outlives the restart, so the next run begins with the raised multiplier
			// of 5.
			scene.Restart();
			Assert.Equal(5, StartRun(scene).AchievedMissionsCount);
		}
	}
}
