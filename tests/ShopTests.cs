/*
 * Drives the character shop through TestScene commands: opening it, paging through the characters,
 * buying them with coins, gems or an in-app purchase, and upgrading and equipping gear. Shop and
 * Preview reach the running scene's CharacterShopController, whose storeCharacterData holds one
 * entry per page with that page's preview model. On a first visit the shop shows a three-page
 * walkthrough, so most tests call Open before anything else. Money comes from the GameController
 * menu items: Add Coins gives 50,000 and Add 10 Gems gives 10, as the asserted wallets show.
 */
using UnityEngine;
using Xunit;

public class ShopTests
{
	/// <summary>
	/// A property rather than a cached field, because each TestScene builds a new scene and with it
	/// a new instance.
	/// </summary>
	static CharacterShopController Shop { get { return CharacterShopController.GetInstance(); } }

	/// <summary>
	/// The page is zero-based: 0 is the first character.
	/// </summary>
	static PlayerController Preview(int page) { return Shop.storeCharacterData[page].playerController; }

	// Opens the shop from the title and pages through the first visit's walkthrough.
	static void Open(TestScene scene)
	{
		// The third TutorNext ends the walkthrough and saves isFirstTimeInCharStore as false.
		scene.Run("click CharacterStore", "wait 1", "click TutorNext", "click TutorNext", "click TutorNext");
	}

	[Fact]
	public void AFirstVisitWalksThroughThenBuysACharacterAndRunsWithIt()
	{
		using (var scene = new TestScene()) {
			// A swipe during the walkthrough leaves the page at 1/5.
			string shown = scene.Run("click CharacterStore", "wait 1", "swipe left", "show");
			Assert.Contains("state: characterStore", shown);
			Assert.Contains("TutorPage1:", shown);
			Assert.Contains("CharacterPage: 1/5", shown);
			Assert.Contains("HelmetLevel: Lv 0", shown);
			Assert.Contains("TutorPage3:", scene.Run("click TutorNext", "click TutorNext", "show"));
			scene.Run("click TutorNext");
			Assert.False(PlayerData.isFirstTimeInCharStore);

			// With the walkthrough done the swipe pages: 50,000 coins added, then page 2 at 5,000.
			shown = scene.Run("menu GameController Add Coins", "swipe left", "show");
			Assert.Contains("CharacterPage: 2/5", shown);
			Assert.Contains("BuyCharacterCost: 5,000", shown);
			scene.Run("click BuyCharacter");
			// 50,000 minus 5,000 leaves 45,000.
			Assert.Equal(45000, PlayerData.currency);
			// Buying also selected the character, so starting from the shop runs with it.
			shown = scene.Run("click CharStoreToStart", "wait 1", "show");
			Assert.Contains("Run With Character [Character=Puppy_2]", shown);
			Assert.Contains("state: playing", shown);
		}
	}

	// Page, the menu item that pays, the view a shortfall opens, the wallet after, and the boots
	// level the character's skill gives (Puppy_2: 5,000 coins, Magnet; Puppy_3: 10 gems, Boots2).
	[Theory]
	[InlineData(1, "Add Coins", "NotEnoughCoins", 45000, 0, 0)]
	[InlineData(2, "Add 10 Gems", "NotEnoughGems", 0, 0, 2)]
	public void BuyingTakesThePriceOrOpensTheShortfallView(int page, string pay, string shortView, int coins, int gems, int boots)
	{
		using (var scene = new TestScene()) {
			Open(scene);
			// The page count is also the index into Scene.Characters: 1 is Puppy_2, 2 is Puppy_3.
			for (int i = 0; i < page; i++) scene.Run("click NextCharacter");
			string character = Scene.Characters[page];
			// With an empty wallet, buying opens the shortfall view, unlocks nothing and keeps
			// Puppy_1 selected.
			Assert.Contains("views: " + shortView, scene.Run("click BuyCharacter", "show"));
			Assert.False(PlayerData.getCharacterUnlocked(character));
			Assert.Equal("Puppy_1", PlayerData.currentCharacter);

			// RemoveView closes the shortfall view before paying; once the character is owned, its
			// buy button leaves the page.
			string shown = scene.Run("click RemoveView", "menu GameController " + pay, "click BuyCharacter", "show");
			Assert.True(PlayerData.getCharacterUnlocked(character));
			Assert.Equal(character, PlayerData.currentCharacter);
			// Coins: 50,000 minus 5,000 is 45,000; gems: 10 minus 10 is 0.
			Assert.Equal(coins, PlayerData.currency);
			Assert.Equal(gems, PlayerData.gems);
			Assert.Equal(boots, PlayerData.utilsBoots);
			Assert.DoesNotContain("BuyCharacter", shown);
		}
	}

	// With showLockedSkills off too, the skill lock markers follow the character shown.
	[Fact]
	public void LockMarkersFollowTheCharacterShown()
	{
		using (var scene = new TestScene()) {
			// Set after the scene builds but before the shop opens, so the first page drawn
			// already uses it.
			Shop.showLockedSkills = false;
			Open(scene);
			Assert.Contains("LockMagnet: Magnet", scene.Run("click NextCharacter", "show"));
			Assert.DoesNotContain("LockMagnet", scene.Run("click PreviousCharacter", "show"));
		}
	}

	[Fact]
	public void InAppCharactersGoToTheStoreAndFriendCharactersToInvites()
	{
		// A one-package store whose charpack1 product is the fourth character's in-app item;
		// TestScene writes it as the settings file before the scene starts.
		const string package = "{\"packages\": [{\"id\": \"charpack1\", \"name\": \"Character\", \"price\": 0.99, "
			+ "\"bundles\": [{\"productId\": \"com.example.runner.charpack1\", \"quantity\": 1}]}]}";
		using (var scene = new TestScene(package)) {
			Open(scene);
			string shown = scene.Run("click NextCharacter", "click NextCharacter", "click NextCharacter", "show");
			// Three NextCharacter clicks reach page 4, whose price comes from the package.
			Assert.Contains("BuyCharacterPrice: USD 0.99", shown);
			Assert.Contains("LockAllSkills: All skills max", shown);
			shown = scene.Run("click BuyCharacter", "show");
			Assert.Contains("Muneris purchase: charpack1", shown);
			// Until PayForTests is called, the store answers every purchase as unpaid, so nothing
			// unlocks.
			Assert.Contains("PopupMessage: Purchase Failed", shown);
			Assert.False(PlayerData.getCharacterUnlocked("Puppy_4"));
			Assert.Equal("Puppy_1", PlayerData.currentCharacter);

			// From here on the store reports purchases as paid.
			Muneris.VirtualStore.VirtualStore.PayForTests(true);
			scene.Run("click ClosePopUp", "click BuyCharacter");
			Assert.True(PlayerData.getCharacterUnlocked("Puppy_4"));
			Assert.Equal("Puppy_4", PlayerData.currentCharacter);
			// This character's skill raises all three gear levels to 5, the top level.
			Assert.Equal(5, PlayerData.utilsHelmet);
			Assert.Equal(5, PlayerData.utilsBoots);
			Assert.Equal(5, PlayerData.utilsShield);

			shown = scene.Run("click NextCharacter", "show");
			// Page 5 is a friend character: Invite replaces the buy and start buttons.
			Assert.Contains(", Invite,", shown);
			Assert.DoesNotContain("BuyCharacter", shown);
			Assert.DoesNotContain("CharStoreToStart", shown);
			Assert.Contains("views: Referral", scene.Run("click Invite", "show"));
		}
	}

	// Prices per level: 3,000, 6,000 and 12,000 coins, then 10 gems, then 18,000 coins.
	[Fact]
	public void UpgradesBuyTheNextLevelByItsCurrencyAndEquipOnTheModel()
	{
		using (var scene = new TestScene()) {
			Open(scene);
			// The first page's preview model, whose gear objects follow equipping.
			PlayerController model = Preview(0);
			// With no coins, level 1's 3,000 can't be paid.
			Assert.Contains("views: NotEnoughCoins", scene.Run("click UpgradeBoots", "show"));
			Assert.Equal(0, PlayerData.utilsBoots);
			scene.Run("click RemoveView", "menu GameController Add Coins", "click UpgradeBoots");
			Assert.Equal(1, PlayerData.utilsBoots);
			// 50,000 minus 3,000 leaves 47,000.
			Assert.Equal(47000, PlayerData.currency);
			Assert.True(PlayerData.isUtilsBootsEquipied && model.boots.activeSelf);

			// Levels 2 and 3 cost 6,000 and 12,000, so 47,000 minus 18,000 is 29,000; the third
			// click meets level 4's gem price with no gems.
			string shown = scene.Run("click UpgradeBoots", "click UpgradeBoots", "click UpgradeBoots", "show");
			Assert.Equal(3, PlayerData.utilsBoots);
			Assert.Equal(29000, PlayerData.currency);
			Assert.Contains("views: NotEnoughGems", shown);
			Assert.Contains("BootsPrice: 10", shown);
			// Ten gems pay level 4; level 5's 18,000 coins take 29,000 down to 11,000.
			scene.Run("click RemoveView", "menu GameController Add 10 Gems", "click UpgradeBoots", "click UpgradeBoots");
			Assert.Equal(5, PlayerData.utilsBoots);
			Assert.Equal(0, PlayerData.gems);
			Assert.Equal(11000, PlayerData.currency);
			// At level 5 a further click spends nothing.
			Assert.Contains("BootsPrice: Max", scene.Run("click UpgradeBoots", "show"));
			Assert.Equal(11000, PlayerData.currency);

			scene.Run("click EquipBoots", "click EquipHelmet");
			Assert.False(PlayerData.isUtilsBootsEquipied || model.boots.activeSelf);
			Assert.True(PlayerData.isUtilsHelmetEquipied && !model.helmet.activeSelf);	// not bought: left as it was
			Assert.Contains("BootsEquipped", scene.Run("click EquipBoots", "show"));
			Assert.True(model.boots.activeSelf);

			// A locked character shuts the panel, and its button only sounds an error.
			shown = scene.Run("click NextCharacter", "click Upgrade", "wait 1.5", "show");
			// The button's clip name shows that the error sound was played.
			Assert.Equal("error", Shop.characterStoreUpgradeBtn.GetComponent<AudioSource>().clip.name);
			Assert.DoesNotContain("BootsLevel", shown);
			// Back on the owned character, the panel opens again at the level bought above.
			Assert.Contains("BootsLevel: Lv 5", scene.Run("click PreviousCharacter", "click Upgrade", "show"));
		}
	}

	[Fact]
	public void PagingStopsAtTheEndsAndShowsTheLockMarkers()
	{
		using (var scene = new TestScene()) {
			Open(scene);
			// Swiping right on page 1 stays there, and no previous button is shown.
			string shown = scene.Run("swipe right", "show");
			Assert.Contains("CharacterPage: 1/5", shown);
			Assert.DoesNotContain("PreviousCharacter", shown);
			Assert.Contains("LockMagnet: Magnet", scene.Run("swipe left", "show"));
			// Page 3, Puppy_3, marks boots locked at level 2.
			Assert.Contains("LockBootsLevel: Lv 2", scene.Run("click NextCharacter", "show"));
			// Swipes and clicks page alike: three more steps reach page 5, which has no next
			// button.
			shown = scene.Run("swipe left", "click NextCharacter", "swipe left", "show");
			Assert.Contains("CharacterPage: 5/5", shown);
			Assert.Contains("LockHelmLevel: Lv 2", shown);
			Assert.DoesNotContain("NextCharacter", shown);
			Assert.Contains("CharacterPage: 4/5", scene.Run("swipe right", "show"));
			// Paging alone never changes the selected character.
			Assert.Equal("Puppy_1", PlayerData.currentCharacter);
		}
	}

	[Fact]
	public void DialogsReopenTheShopAsItWasAndBackClosesItOutsideTheWalkthrough()
	{
		using (var scene = new TestScene()) {
			// During the walkthrough Escape leaves the shop open.
			scene.Run("click CharacterStore", "wait 1", "key Escape");
			Assert.Equal(GameController.gameState.characterStore, scene.Game.currentGameState);
			scene.Run("click TutorNext", "click TutorNext", "click TutorNext");

			// The panel open on the first visit, then a locked character: each comes back.
			string shown = scene.Run("click IAP", "wait 1", "click ToPreviousState", "show");
			Assert.Contains("CharacterPage: 1/5", shown);
			Assert.Contains("HelmetLevel: Lv 0", shown);
			shown = scene.Run("click NextCharacter", "click NextCharacter", "click IAP", "wait 1", "click ToPreviousState", "show");
			Assert.Contains("CharacterPage: 3/5", shown);

			// Poke is checked on the preview model of the page where it was clicked.
			scene.Run("click Poke");
			Assert.True(Preview(2).animation.IsPlaying("active_0"));
			scene.Run("click PreviousCharacter", "click PreviousCharacter", "click Poke");
			Assert.False(Preview(0).animation.IsPlaying("active_0"));

			// Outside the walkthrough Escape returns to the start menu at once, while the shop's
			// UI root stays active for about a second.
			scene.Run("key Escape");
			Assert.Equal(GameController.gameState.startMenu, scene.Game.currentGameState);
			Assert.True(Shop.root_UI.activeSelf);
			scene.Run("wait 1");
			Assert.False(Shop.root_UI.activeSelf);
			shown = scene.Run("click CharacterStore", "click BackMenuFromCharacterStore", "wait 1", "show");
			Assert.Contains("state: startMenu", shown);
			Assert.DoesNotContain("CharacterPage", shown);
		}
	}
}
