// Continuing a run: the offer a death opens (coins, gems, video, the question, the mission report),
// the continue price and the pack that covers a shortfall.
using System.Linq;
using UnityEngine;
using Xunit;
using Gui = GuiEvents.GuiEventType;

public class ContinueTests
{
	const string Video = "{\"takeovers\": {\"continuebyvideo\": 1}}";

	// The scene's first run dies about 5 s in; the offer's countdown then has about 5 s left.
	static string Die(TestScene scene)
	{
		return scene.Run("click TapToStart", "wait 10", "show");
	}

	static bool AnswersLeft()
	{
		return Engine.Objects.Any(g => g.name == "AnswerButton(Clone)");
	}

	[Fact]
	public void CoinsContinueFromWhereTheRunDiedUntilTheMaximumIsUsed()
	{
		using (var scene = new TestScene(Video)) {
			scene.Run("menu GameController Add Coins");
			string offer = Die(scene);
			Assert.Contains("state: askForContinue", offer);
			Assert.Contains("Question: ", offer);
			Assert.Contains("CountDown: ", offer);
			Assert.Contains("buttons: Continue, MissionReport, ContinuePack, AnswerButton(Clone)", offer);
			Assert.Contains("Muneris purchase: coinpack1", scene.Run("click ContinuePack", "click ClosePopUp"));

			float died = scene.Game.playerController.distanceTravelled;
			UILabel countDown = Engine.Find("CountDown", false).GetComponent<UILabel>();
			string left = countDown.text;
			Assert.Contains("state: playing", scene.Run("click Continue", "show"));
			Assert.Equal(died, scene.Game.playerController.distanceTravelled);
			Assert.InRange(scene.Game._CurrentStamina, GlobalSettings.GetInstance().staminaPerGame - 1, GlobalSettings.GetInstance().staminaPerGame);
			Assert.Equal(49900, PlayerData.currency);
			Assert.False(AnswersLeft());
			// The offer's countdown, had it run on, would end the continued run.
			scene.Run("wait 2");
			Assert.Equal(left, countDown.text);

			Assert.Contains("state: askForContinue", scene.Run("wait 5", "show"));
			scene.Run("click Continue");
			Assert.Equal(49700, PlayerData.currency);
			Assert.Contains("state: gameOver", scene.Run("wait 10", "show"));
		}
	}

	// Coins cost continuePrice times the continues so far plus one; gems 1, 2, then 3. The price is
	// charged only when it can be paid; with alwaysContinue a shortfall opens the not-enough view.
	[Theory]
	[InlineData(CurrencyType.Coin, new[] { 100, 200, 300, 400 }, UIViewType.NotEnoughCoins)]
	[InlineData(CurrencyType.Gem, new[] { 1, 2, 3, 3 }, UIViewType.NotEnoughGems)]
	public void TheContinuePriceRisesAndIsChargedOnlyWhenItCanBePaid(CurrencyType currency, int[] prices, UIViewType notEnough)
	{
		using (var scene = new TestScene(Video)) {
			GameController game = scene.Game;
			game.continueCurrencyType = currency;
			scene.Run("click TapToStart", "wait 3");
			System.Func<int> wallet = () => currency == CurrencyType.Coin ? PlayerData.currency : PlayerData.gems;
			if (currency == CurrencyType.Coin) PlayerData.currency = prices[0] + prices[1] - 1;
			else PlayerData.gems = prices[0] + prices[1] - 1;

			Assert.Equal(prices[0], game.getContinuePrice());
			game.guiEvent(Gui.Continue);
			Assert.Equal(1, game.getContinueTimes());
			Assert.Equal(prices[1] - 1, wallet());

			Assert.Equal(prices[1], game.getContinuePrice());
			game.guiEvent(Gui.Continue);
			Assert.Equal(1, game.getContinueTimes());
			Assert.Equal(prices[1] - 1, wallet());

			game.alwaysContinue = true;
			game.guiEvent(Gui.Continue);
			Assert.Equal(notEnough, MenuController.GetInstance().GetTopView());
			Assert.Equal(1, game.getContinueTimes());
			Assert.Equal(prices[1] - 1, wallet());

			game.continueGame();
			Assert.Equal(prices[2], game.getContinuePrice());
			game.continueGame();
			Assert.Equal(prices[3], game.getContinuePrice());
		}
	}

	[Fact]
	public void AVideoContinueChargesNothingAndTheTakeoversEndContinues()
	{
		using (var scene = new TestScene(Video)) {
			GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().continueByVideo = true;
			scene.Run("menu GameController Add Coins");
			Die(scene);
			string shown = scene.Run("click Continue", "show");
			Assert.Contains("Muneris event: continuebyvideo", shown);
			Assert.Contains("state: playing", shown);
			Assert.Equal(1, scene.Game.getContinueTimes());
			Assert.Equal(50000, PlayerData.currency);
		}
	}

	[Fact]
	public void WithoutAContinueVideoADeathEndsTheRun()
	{
		using (var scene = new TestScene()) {
			Assert.Contains("state: gameOver", Die(scene));
		}
	}

	// The right answer continues for free; a wrong one, the countdown's end or MissionReport end the
	// run. The answer buttons are cleared either way.
	[Theory]
	[InlineData("right", "playing")]
	[InlineData("wrong", "gameOver")]
	[InlineData("wait 11", "gameOver")]
	[InlineData("click MissionReport", "gameOver")]
	public void TheOfferEndsByTheAnswerTheCountdownOrTheMissionReport(string action, string state)
	{
		using (var scene = new TestScene(Video)) {
			Die(scene);
			MultipleChoiceController.MultipleChoiceQA qa = Engine.Find("QuestionPage").GetComponent<QuestionContinueController>().currentQA;
			string right = qa.choices[qa.correctIndex];
			if (action == "right") action = "click " + right;
			if (action == "wrong") action = "click " + qa.choices.First(c => c != right);
			Assert.Equal(3, Engine.Objects.Count(g => g.name == "AnswerButton(Clone)" && g.activeInHierarchy));

			Assert.Contains("state: " + state, scene.Run(action, "show"));
			Assert.Equal(state == "playing" ? 1 : 0, scene.Game.getContinueTimes());
			Assert.False(AnswersLeft());
		}
	}

	// The smallest coin pack that covers the shortfall (the fifth when none does); for gems, the
	// first gem package that covers it, though the scene's coin packages come first.
	[Theory]
	[InlineData(CurrencyType.Coin, 100, 0, "Pack1", "")]
	[InlineData(CurrencyType.Coin, 100000, 40000, "Pack2", "")]
	[InlineData(CurrencyType.Coin, 9000000, 0, "Pack5", "")]
	[InlineData(CurrencyType.Gem, 0, 0, "Package", "gempack1")]
	public void TheContinuePackCoversTheShortfall(CurrencyType currency, int price, int coins, string pack, string package)
	{
		using (var scene = new TestScene()) {
			scene.Game.continueCurrencyType = currency;
			scene.Game.continuePrice = price;
			PlayerData.currency = coins;
			IAPBtn btn = Engine.Find("ContinuePack", false).GetComponent<IAPBtn>();
			scene.Game.setContinueIAPBtn(btn);
			Assert.Equal(pack, btn.iapType.ToString());
			Assert.Equal(package, btn.packageName);
		}
	}
}
