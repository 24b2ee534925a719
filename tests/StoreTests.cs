using System;
using UnityEngine;
using Xunit;

public class StoreTests
{
	const string Packages = @"{""packages"": [
		{""id"": ""coinpack1"", ""name"": ""Coins"", ""price"": 0.99, ""localPrice"": ""$0.99"", ""bundles"": [{""productId"": ""Coins"", ""quantity"": 35000}]},
		{""id"": ""gempack1"", ""name"": ""Gems"", ""price"": 0.99, ""bundles"": [{""productId"": ""Gem"", ""quantity"": 12}]},
		{""id"": ""charpack1"", ""name"": ""Puppy"", ""price"": 0.99, ""bundles"": [{""productId"": ""com.example.runner.charpack1"", ""quantity"": 1}]},
		{""id"": ""coinpack2"", ""name"": ""Mixed"", ""price"": 2.99, ""bundles"": [{""productId"": ""Coins""}, {""productId"": ""Gem"", ""quantity"": 3}]}]}";

	[Fact]
	public void StoreSellsAHeadStartAndThePurchaseScreenAnswersUnpaid()
	{
		using (var scene = new TestScene()) {
			scene.Run("menu GameController Add Coins");
			string shown = scene.Run("click Store", "click BuyAhead1000", "show");
			Assert.DoesNotContain("Heyzap: video shown", shown);
			Assert.Contains("state: store", shown);
			Assert.Contains("wallet: coins 48000, gems 0", shown);
			Assert.Contains("items: ahead1000 1, ahead2500 0, resurrect 0", shown);

			shown = scene.Run("click IAP", "click CoinPack3", "show");
			Assert.Contains("CoinPack3Price: USD 9.99", shown);
			Assert.Contains("PopupMessage: Purchase Failed", shown);
			Assert.Equal(48000, PlayerData.currency);
			Assert.Contains("Muneris event: offers", scene.Run("click ClosePopUp", "click FreeCoins"));

			shown = scene.Run("click ToPreviousState", "show");
			Assert.Contains("Heyzap: video shown", shown);
			Assert.Contains("state: store", shown);
		}
	}

	// Each StoreUtil button through tryBuyUtil: Ahead1000 2000 coins, Ahead2500 20000 coins or 2 gems,
	// Resurrect 1 gem (the scene's prices); short of the price, the not-enough view and nothing spent.
	[Theory]
	[InlineData("BuyAhead1000", 2000, 0, 0, 0, "1,0,0", UIViewType.None)]
	[InlineData("BuyAhead2500", 19999, 5, 19999, 5, "0,0,0", UIViewType.NotEnoughCoins)]
	[InlineData("BuyAhead2500WithGems", 100, 3, 100, 1, "0,1,0", UIViewType.None)]
	[InlineData("BuyResurrect", 100, 1, 100, 0, "0,0,1", UIViewType.None)]
	[InlineData("BuyResurrect", 5000, 0, 5000, 0, "0,0,0", UIViewType.NotEnoughGems)]
	public void UtilityButtonsSpendTheirCurrencyOrOpenTheNotEnoughView(string button, int coins, int gems, int coinsAfter, int gemsAfter, string items, UIViewType view)
	{
		using (var scene = new TestScene()) {
			PlayerData.currency = coins;
			PlayerData.gems = gems;
			scene.Run("click Store", "click " + button);
			Assert.Equal(coinsAfter, PlayerData.currency);
			Assert.Equal(gemsAfter, PlayerData.gems);
			Assert.Equal(items, PlayerData.utilsAhead1000 + "," + PlayerData.utilsAhead2500 + "," + PlayerData.utilsResurrect);
			Assert.Equal(view, MenuController.GetInstance().GetTopView());
		}
	}

	// Unpaid, as the store always answers outside tests: the failure popup blocks every GUI event
	// until its button closes it; IAPPopup swaps the not-enough view for the purchase view, IAPPop
	// closes it, and from the purchase screen returns where it was opened from.
	[Fact]
	public void UnpaidPurchaseShowsTheFailurePopupAndGivesNothing()
	{
		using (var scene = new TestScene(Packages)) {
			scene.Run("click Store", "click BuyAhead1000", "click IAPPopup");
			Assert.Equal(UIViewType.IAP, MenuController.GetInstance().GetTopView());
			Assert.False(MenuController.GetInstance().ContainsView(UIViewType.NotEnoughCoins));
			Assert.Contains("Popup: Purchase Failed", scene.Run("click CoinPack1"));
			Assert.Equal(0, PlayerData.currency);

			scene.Run("click IAPPop");
			Assert.Equal(UIViewType.IAP, MenuController.GetInstance().GetTopView());
			scene.Run("click ClosePopUp", "click IAPPop");
			Assert.Equal(UIViewType.None, MenuController.GetInstance().GetTopView());

			scene.Run("click IAP", "click IAPPop");
			Assert.Equal(GameController.gameState.store, scene.Game.currentGameState);
		}
	}

	// Paid (a test's own call): a coin pack, a gem package and an in-app character.
	[Theory]
	[InlineData("coins")]
	[InlineData("gems")]
	[InlineData("character")]
	[InlineData("no quantity")]
	public void PaidPurchaseDeliversItsGoods(string goods)
	{
		using (var scene = new TestScene(Packages)) {
			Muneris.VirtualStore.VirtualStore.PayForTests(true);
			scene.Run("click IAP");
			if (goods == "coins") {
				Assert.Contains("Popup: You've received 35000 Coins!", scene.Run("click CoinPack1"));
				Assert.Equal(35000, PlayerData.currency);
			} else if (goods == "gems") {
				Assert.Contains("Popup: You've received 12 Gems!", scene.Run("click GemPack"));
				Assert.Equal(12, PlayerData.gems);
			} else if (goods == "no quantity") {
				// A bundle without a quantity gives none and leaves the next bundle delivered.
				scene.Run("click CoinPack2");
				Assert.Equal(0, PlayerData.currency);
				Assert.Equal(3, PlayerData.gems);
			} else {
				Assert.False(PlayerData.getCharacterUnlocked("Puppy_4"));
				PurchaseController.GetInstance().purchaseCharacter("Puppy_4");
				Assert.True(PlayerData.getCharacterUnlocked("Puppy_4"));
			}
		}
	}

	// Quantities from the store's packages once the game starts, else from the scene's mappings;
	// prices from the mappings while online.
	[Theory]
	[InlineData(null, "CoinPack1Quantity: 30000")]
	[InlineData(Packages, "CoinPack1Quantity: 35000")]
	public void PriceLabelsShowEachPacksPriceAndQuantity(string muneris, string quantity)
	{
		using (var scene = new TestScene(muneris)) {
			string shown = scene.Run("click IAP", "show");
			Assert.Contains(quantity, shown);
			Assert.Contains("CoinPack1Price: USD 0.99", shown);
			Assert.Contains("GemPackPrice: USD 0.99", shown);
			Assert.Contains("CoinPack5Quantity: 2400000", shown);

			// With no price button left to tell, a finished query still ends without an error.
			foreach (GameObject g in Engine.Objects)
				if (g.GetComponent<IAPBtn>() != null) UnityEngine.Object.DestroyImmediate(g);
			Muneris.VirtualStore.VirtualStore.QueryProductPackages(new Muneris.VirtualStore.ProductPackageQuery());
		}
	}

	// Energy reads a fixed 9999999: the energy view never opens, a run stores one less, five counters.
	// The energy view's purchases spend a gem or 500 coins, else raise the not-enough events.
	[Fact]
	public void EnergyIsPlentyAndItsPurchasesSpendOrRaiseNotEnough()
	{
		using (var scene = new TestScene()) {
			int stored = 0;
			Action<int> changed = e => stored = e;
			PlayerData.OnEnergyChanged += changed;
			try {
				scene.Run("click AddEnergy", "click TapToStart");
			} finally {
				PlayerData.OnEnergyChanged -= changed;
			}
			Assert.False(MenuController.GetInstance().ContainsView(UIViewType.AddEnergy));
			Assert.Equal(GameController.gameState.opening, scene.Game.currentGameState);
			Assert.Equal(9999998, stored);
			for (int i = 1; i <= 5; i++)
				Assert.True(Engine.Find("Energy" + i, false).activeSelf);
			GameObject gone = Engine.Find("Energy1", false);
			scene.Restart();
			PlayerData.energy = 0;
			Assert.True(gone.activeSelf);

			PurchaseController store = PurchaseController.GetInstance();
			PlayerData.currency = 499;
			Assert.False(store.tryBuyEnergy());
			Assert.Equal(UIViewType.NotEnoughGems, MenuController.GetInstance().GetTopView());
			Assert.False(store.tryBuyEnergyWithCoins());
			Assert.Equal(UIViewType.NotEnoughCoins, MenuController.GetInstance().GetTopView());
			PlayerData.gems = 1;
			PlayerData.currency = 500;
			Assert.True(store.tryBuyEnergy());
			Assert.True(store.tryBuyEnergyWithCoins());
			Assert.Equal(0, PlayerData.gems);
			Assert.Equal(0, PlayerData.currency);
		}
	}
}
