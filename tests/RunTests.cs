/*
 * Full runs are played through TestScene scripts, and the game, runner and PlayerData are checked
 * along the way. Touch input is fed frame by frame with Input.HostTouch and Engine.Frame so that
 * several fingers can be held at once. CellCollider is tested on its own: each case builds a bare
 * cell and runner and asks getCollisionResult directly. The fixed course places a barrier at 30 m,
 * a low bar at 70 m and a gap at 89 m.
 */
using System.Reflection;
using UnityEngine;
using Xunit;
using State = GameController.gameState;
using Action = PlayerController.playerAction;
using Result = PlayerController.playerCollisionResult;

public class RunTests
{
	// Tap to start, the run starts from zero about a second later; a jump passes the barrier at
	// 30 m, the low bar at 70 m kills: game over with its caption and the run in the saves. A
	// second run from the game-over page starts clean, dies at the barrier and beats nothing.
	[Fact]
	public void ARunFromTheTitleToGameOverAndASecondRun()
	{
		using (var scene = new TestScene()) {
			GameController game = scene.Game;
			scene.Run("click TapToStart");
			// Right after the tap, the game is in its opening state, not yet playing.
			Assert.Equal(State.opening, game.currentGameState);
			scene.Run("wait 1");
			Assert.Equal(State.playing, game.currentGameState);
			// A sum of zero checks that score, coins and distance all start clean.
			Assert.Equal(0, game.currentScore + game.currentCoins + game.playerController.distanceTravelled);
			// A jump about 3.3 s in clears the 30 m barrier.
			scene.Run("wait 2.3", "swipe up", "wait 2");
			Assert.True(game.playerController.distanceTravelled > 40);
			scene.Run("wait 3");
			Assert.Equal(Action.dying, game.playerController.currentAction);
			Assert.Equal(Result.noDuck, game.playerController.deathReason);
			string shown = scene.Run("wait 1", "show");
			Assert.Equal(State.gameOver, game.currentGameState);
			Assert.Matches("DeathReason: (Slide under the bars!|Mind your head.|That bar was too low.)", shown);
			int score = game.currentScore, coins = game.currentCoins, distance = game.playerController.distanceTravelled;
			// The runner died at the bar, which is at 70 m.
			Assert.InRange(distance, 69, 72);
			Assert.Equal(1, PlayerData.totalGames);
			Assert.Equal(coins, PlayerData.currency);
			Assert.Equal(score, PlayerData.highestScore);
			// A new best score shows the star.
			Assert.True(Engine.Find("HighScoreStar").activeSelf);
			Assert.Equal(distance, PlayerData.longestRun);
			Assert.Equal(distance, PlayerData.lastRun);
			Assert.Equal(distance, PlayerData.totalDistance);

			scene.Run("click TapToStart", "wait 1");
			Assert.Equal(0, game.currentScore + game.currentCoins + game.playerController.distanceTravelled);
			scene.Run("wait 5");
			Assert.Equal(State.gameOver, game.currentGameState);
			Assert.Equal(Result.noJumpObstacle, game.playerController.deathReason);
			// With no swipe, the runner dies at the barrier. The score is the distance plus 5 per
			// coin.
			Assert.Equal(game.playerController.distanceTravelled + 5 * game.currentCoins, game.currentScore);
			Assert.Equal(2, PlayerData.totalGames);
			Assert.Equal(coins + game.currentCoins, PlayerData.currency);
			Assert.Equal(score, PlayerData.highestScore);
			// Passing false to Engine.Find locates the star even though it is hidden, since no
			// record was beaten.
			Assert.False(Engine.Find("HighScoreStar", false).activeSelf);
			Assert.Equal(distance, PlayerData.longestRun);
			Assert.Equal(game.playerController.distanceTravelled, PlayerData.lastRun);
			// Total distance adds up across both runs, while longest run keeps the first run's
			// distance.
			Assert.Equal(distance + PlayerData.lastRun, PlayerData.totalDistance);
			// The private freeGiftCount is read by reflection and has counted both games.
			Assert.Equal(2, typeof(GameController).GetField("freeGiftCount", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game));
		}
	}

	// Swipes and arrow keys move the runner; in Button mode only the gamepad does.
	[Fact]
	public void SwipesKeysAndTheGamepadMoveTheRunner()
	{
		using (var scene = new TestScene()) {
			scene.Run("click TapToStart", "wait 1");
			PlayerController p = scene.Game.playerController;
			scene.Run("swipe up");
			Assert.Equal(Action.jumping, p.currentAction);
			scene.Run("swipe down");
			Assert.Equal(Action.sliding, p.currentAction);
			scene.Run("swipe left");
			// Each sideways move changes tilt by 0.5. Two rights take it from −0.5 through 0 to
			// 0.5.
			Assert.Equal(-0.5f, p.tilt);
			scene.Run("swipe right", "swipe right");
			Assert.Equal(0.5f, p.tilt);
			scene.Run("key UpArrow");
			Assert.Equal(Action.jumping, p.currentAction);
			scene.Run("key DownArrow");
			Assert.Equal(Action.sliding, p.currentAction);
			scene.Run("key LeftArrow");
			Assert.Equal(0f, p.tilt);
			scene.Run("key RightArrow");
			Assert.Equal(0.5f, p.tilt);
			// Outside Button mode, the gamepad buttons do not exist.
			Assert.Contains("no such button: Up", scene.Run("press Up"));
		}
		using (var scene = new TestScene()) {
			// The control type is set before the tap so that the whole run uses buttons.
			GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().gameControlType = GameControlType.Button;
			scene.Run("click TapToStart", "wait 1", "swipe up", "key UpArrow", "key LeftArrow");
			PlayerController p = scene.Game.playerController;
			// In Button mode, the swipe and the keys are ignored, so the runner keeps running
			// straight.
			Assert.Equal(Action.running, p.currentAction);
			Assert.Equal(0f, p.tilt);
			scene.Run("press Down");
			Assert.Equal(Action.sliding, p.currentAction);
			scene.Run("press Right");
			Assert.Equal(0.5f, p.tilt);
		}
	}

	// A second finger swipes while the first is held after its swipe, and once the tracked finger
	// lifts with another still down, a new finger swipes.
	[Fact]
	public void AnotherFingerSwipesWhileOneIsHeldOrAfterTheTrackedOneLifts()
	{
		using (var scene = new TestScene()) {
			scene.Run("click TapToStart", "wait 1");
			PlayerController p = scene.Game.playerController;
			Fingers(Finger(0, 400, TouchPhase.Began));
			// Finger 0 swipes up to y 440 and is then held still.
			Fingers(Finger(0, 400, TouchPhase.Moved, 440));
			Fingers(Finger(0, 400, TouchPhase.Stationary, 440), Finger(1, 400, TouchPhase.Began));
			// Finger 1 moves 200 px left while finger 0 is still held, giving a left swipe to
			// −0.5.
			Fingers(Finger(0, 400, TouchPhase.Stationary, 440), Finger(1, 200, TouchPhase.Moved));
			Assert.Equal(-0.5f, p.tilt);

			Fingers(Finger(2, 400, TouchPhase.Began));
			// Finger 2 moves only 10 px, which is no swipe, and finger 3 goes down.
			Fingers(Finger(2, 410, TouchPhase.Moved), Finger(3, 600, TouchPhase.Began));
			// Finger 2 is absent from this frame, meaning it has lifted while finger 3 stays down.
			Fingers(Finger(3, 600, TouchPhase.Stationary));
			Fingers(Finger(3, 600, TouchPhase.Stationary), Finger(4, 400, TouchPhase.Began));
			// New finger 4 moves 200 px right and tilts the runner back to 0.
			Fingers(Finger(3, 600, TouchPhase.Stationary), Finger(4, 600, TouchPhase.Moved));
			Assert.Equal(0f, p.tilt);
		}
	}

	static Touch Finger(int id, float x, TouchPhase phase, float y = 240f)
	{
		// Every touch here has the default y of 240 unless one is given.
		var t = new Touch();
		t.fingerId = id;
		t.position = new Vector2(x, y);
		t.phase = phase;
		return t;
	}

	// One frame with these fingers on the screen.
	static void Fingers(params Touch[] touches)
	{
		// All the touches are queued before a single frame runs, so they are seen together.
		foreach (Touch t in touches) Input.HostTouch(t);
		Engine.Frame();
	}

	// Combo stars step at 10, 20 and 30 coins after the last step, one step a coin; a stumble
	// clears the meter and the level; the score adds 5 a coin and the stars' bonuses.
	[Fact]
	public void ComboStarsStepByTheRequirementAndEnterTheScore()
	{
		using (var scene = new TestScene()) {
			GameController game = scene.Game;
			// The game is paused so that the run itself adds no coins or distance while coins are
			// fed in.
			scene.Run("click TapToStart", "wait 1", "click Pause");
			// These are pairs of coins given and the level expected. The steps fall at 10, then 20
			// more at 30, then 30 more at 60. At 90 the level stays at 3.
			int[] levelAfter = { 9, 0, 10, 1, 29, 1, 30, 2, 59, 2, 60, 3, 90, 3 };
			int given = 0;
			for (int i = 0; i < levelAfter.Length; i += 2) {
				for (; given < levelAfter[i]; given++)
					game.coinEvent(CoinController.CoinValue.One, Vector3.zero);
				Assert.Equal(levelAfter[i + 1], game.starSegmentLevel);
			}
			int distance = game.playerController.distanceTravelled, coins = game.currentCoins;
			Assert.Equal(90, coins);
			scene.Run("click Resume");
			// The score is the mission multiplier times the sum of distance, 5 per coin, and star
			// bonuses of 100, 300 and twice 1000.
			Assert.Equal(game.AchievedMissionsCount * (distance + 5 * coins + 100 + 300 + 1000 * 2), game.currentScore);

			float stamina = game._CurrentStamina;
			game.playerEvent(PlayerController.playerEventType.playerStumbled, game.playerController);
			Assert.Equal(0, game.starSegmentLevel);
			// The stumble also costs 20 stamina. The comparison allows three decimals.
			Assert.Equal(stamina - 20f, game._CurrentStamina, 3);
			for (int i = 0; i < 9; i++)
				game.coinEvent(CoinController.CoinValue.Two, Vector3.zero);
			// Nine Two coins make 18, past the 10 needed for the first step but short of the 30
			// for the second.
			Assert.Equal(1, game.starSegmentLevel);
		}
	}

	// Which zone hits: the right move passes, the wrong one gives the cell's result, an edge
	// touch stumbles once.
	[Theory]
	[InlineData("jump", 0.52f, 0.50f, Action.running, 0f, Result.noJumpObstacle)]
	[InlineData("jump", 0.52f, 0.50f, Action.jumping, 0f, Result.none)]
	[InlineData("jump", 0.57f, 0.54f, Action.running, 0f, Result.noJumpObstacle)]
	[InlineData("jump", 0.60f, 0.57f, Action.running, 0f, Result.none)]
	[InlineData("duck", 0.52f, 0.50f, Action.running, 0f, Result.noDuck)]
	[InlineData("duck", 0.52f, 0.50f, Action.sliding, 0f, Result.none)]
	[InlineData("duck", 0.52f, 0.50f, Action.jumping, 0f, Result.noDuck)]
	[InlineData("duckOver", 0.52f, 0.50f, Action.jumping, 0f, Result.none)]
	[InlineData("gap", 0.47f, 0.45f, Action.running, 0f, Result.noJumpGap)]
	[InlineData("gap", 0.52f, 0.50f, Action.running, 0f, Result.noJumpGapAlmost)]
	[InlineData("gap", 0.57f, 0.55f, Action.running, 0f, Result.NoJumpGapOnlyJust)]
	[InlineData("gap", 0.62f, 0.58f, Action.running, 0f, Result.noJumpGap)]
	[InlineData("gap", 0.52f, 0.50f, Action.jumping, 0f, Result.none)]
	[InlineData("lean2", 0.5f, 0.48f, Action.running, 0f, Result.noLean)]
	[InlineData("lean2", 0.5f, 0.48f, Action.running, 0.5f, Result.none)]
	[InlineData("lean2", 0.5f, 0.48f, Action.jumping, 0f, Result.none)]
	[InlineData("lean2", 0.5f, 0.48f, Action.running, -1f, Result.noLeanStumble)]
	[InlineData("lean1R", 0.5f, 0.48f, Action.running, 0.5f, Result.noJumpGap)]
	[InlineData("lean1R", 0.5f, 0.48f, Action.running, -0.5f, Result.none)]
	[InlineData("lean1R", 0.5f, 0.48f, Action.running, 1f, Result.noLeanStumble)]
	public void CellColliderJudgesTheRunner(string zone, float progress, float last, Action action, float tilt, Result expected)
	{
		// Each case uses a bare CellCollider on a new GameObject, with only the zone under test
		// switched on.
		CellCollider c = new GameObject("Cell").AddComponent<CellCollider>();
		var cell = new RoadCell { type = RoadCell.cellType.I_Tile, cellCollider = c };
		switch (zone) {
		case "jump": cell.type = RoadCell.cellType.I_Tile_Jump; c.jumpActive = true; c.jumpStart = 0.5f; c.jumpEnd = 0.55f; break;
		// The gap's bands run from start to splat, splat to stumble, and stumble to end: 0.45,
		// 0.5, 0.55 and 0.6.
		case "gap": cell.type = RoadCell.cellType.I_Tile_Broken; c.jumpActive = true; c.jumpStart = 0.45f; c.jumpSplat = 0.5f; c.jumpStumble = 0.55f; c.jumpEnd = 0.6f; break;
		case "duckOver": c.canJumpOverDuck = true; goto case "duck";
		case "duck": c.duckActive = true; c.duckStart = 0.5f; c.duckEnd = 0.55f; break;
		// The blocked band spans tilt −1.1 to 0.3. Tilt −1 lies within 0.2 of the left end, which
		// is the edge band.
		case "lean2": c.lean2Active = true; c.lean2Start = 0.4f; c.lean2End = 0.6f; c.lean2Left = -1.1f; c.lean2Right = 0.3f; c.lean2EdgeWidth = 0.2f; break;
		case "lean1R": cell.type = RoadCell.cellType.I_Tile_Half_R; c.lean1Active = true; c.lean1Start = 0.4f; c.lean1End = 0.6f; c.lean1Left = -1.1f; c.lean1Right = 0.3f; c.lean1EdgeWidth = 0.2f; break;
		}
		PlayerController p = new GameObject("Runner").AddComponent<PlayerController>();
		p.currentCell = cell;
		// The collider judges the step from the last frame's progress to this frame's progress.
		p.cellProgress = progress;
		p.cellProgressLastFrame = last;
		p.currentAction = action;
		p.tilt = tilt;
		Assert.Equal(expected, c.getCollisionResult(p));
		if (expected == Result.noLeanStumble)
			Assert.Equal(Result.none, c.getCollisionResult(p));
	}

	// Each lean zone of a cell stumbles once: an edge touch of the second after one of the first
	// still stumbles.
	[Fact]
	public void EachLeanZoneStumblesOnce()
	{
		CellCollider c = new GameObject("Cell").AddComponent<CellCollider>();
		c.lean1Active = true; c.lean1Start = 0.2f; c.lean1End = 0.4f; c.lean1Left = -1.1f; c.lean1Right = 0.3f; c.lean1EdgeWidth = 0.2f;
		c.lean2Active = true; c.lean2Start = 0.6f; c.lean2End = 0.8f; c.lean2Left = -1.1f; c.lean2Right = 0.3f; c.lean2EdgeWidth = 0.2f;
		PlayerController p = new GameObject("Runner").AddComponent<PlayerController>();
		p.currentCell = new RoadCell { type = RoadCell.cellType.I_Tile, cellCollider = c };
		p.currentAction = Action.running;
		// Tilt −1 lies in the left edge band of both zones.
		p.tilt = -1f;
		foreach (float progress in new[] { 0.3f, 0.7f }) {
			p.cellProgress = progress;
			// Each check steps 0.02 into its zone from the frame before.
			p.cellProgressLastFrame = progress - 0.02f;
			Assert.Equal(Result.noLeanStumble, c.getCollisionResult(p));
			// The first zone's spent stumble does not stop the second zone from stumbling once on
			// its own.
			Assert.Equal(Result.none, c.getCollisionResult(p));
		}
	}

	// Pause by button, back key or focus loss, and what the back key does in each state.
	[Fact]
	public void PauseResumeAndTheBackKey()
	{
		using (var scene = new TestScene()) {
			GameController game = scene.Game;
			scene.Run("click TapToStart", "wait 1.5", "click Pause");
			Assert.Equal(State.pauseMenu, game.currentGameState);
			int distance = game.playerController.distanceTravelled;
			scene.Run("wait 1");
			// The run is frozen while paused, so the distance does not change over a second.
			Assert.Equal(distance, game.playerController.distanceTravelled);
			Assert.Contains("views: Pause", scene.Run("show"));
			scene.Run("click Resume");
			Assert.Equal(State.playing, game.currentGameState);
			// Escape pauses a run and resumes it again.
			scene.Run("key Escape");
			Assert.Equal(State.pauseMenu, game.currentGameState);
			scene.Run("key Escape");
			Assert.Equal(State.playing, game.currentGameState);
			// Losing focus pauses the game in the same way the button does.
			scene.Run("focus false");
			Assert.Equal(State.pauseMenu, game.currentGameState);
			scene.Run("focus true", "click Resume", "wait 4");
			Assert.Equal(State.gameOver, game.currentGameState);
			scene.Run("key Escape");
			// Escape on game over returns to the start menu. A second Escape there opens the quit
			// dialog.
			Assert.Equal(State.startMenu, game.currentGameState);
			Assert.Contains("dialog: Quit", scene.Run("key Escape", "show"));
			scene.Run("answer No");
			scene.Run("focus false");
			// Losing focus on the start menu does not pause it.
			Assert.Equal(State.startMenu, game.currentGameState);

			game.changeGameState(State.askForContinue);
			scene.Run("key Escape");
			// Escape is ignored while the game asks whether to continue.
			Assert.Equal(State.askForContinue, game.currentGameState);
			game.changeGameState(State.missionReport);
			scene.Run("key Escape");
			// From the mission report, Escape moves on to game over.
			Assert.Equal(State.gameOver, game.currentGameState);
			scene.Run("click BackMenuFromGameOver");
			Assert.Equal(State.startMenu, game.currentGameState);
			Assert.False(game.isRestartingGame);
		}
	}
}
