// The scene the host runs: in code, what the game's two Unity scenes held, without art. Build
// first makes the objects of the loading scene (app config, localization, the app entries, the
// store, sign-in, ad and video services), runs their first frame, then makes the game scene under
// one inactive root and activates it, so every Awake sees its inspector values, and runs the game
// scene's first frame. Screens: the title, pause and daily-bonus views and the popups are the
// MenuController's views; the other game states each show a panel (the original scene moved them
// in and out with tweens), and the character shop shows its own roots. Buttons are named after
// what they do; "show" lists the active ones.
using System;
using System.Collections.Generic;
using UnityEngine;
using State = GameController.gameState;
using Gui = GuiEvents.GuiEventType;

/// <summary>
/// All state here is static and outlives one Build: the panel table and the three head-start
/// buttons are read later by the handlers that GameController's static events call.
/// </summary>
public static class Scene
{
	/// <summary>
	/// The bundle id feeds the app config, the app entry, the SKU prefix, the IAP product id and
	/// the build list of the LikeFacebook button. Changing it here keeps all of them matched.
	/// </summary>
	public const string BundleId = "com.example.runner";

	/// <summary>
	/// The order is shared with Skills, game.characters and the shop's preview data, so index i is
	/// the same character in each. Characters[0] is the owned one and is priced at zero coins.
	/// </summary>
	public static readonly string[] Characters = { "Puppy_1", "Puppy_2", "Puppy_3", "Puppy_4", "Puppy_Cos_1" };
	/// <summary>
	/// This array must be at least as long as Characters, because both Character loops read
	/// Skills[i] for every index of Characters.
	/// </summary>
	static readonly PlayerSkill[] Skills = { PlayerSkill.None, PlayerSkill.Magnet, PlayerSkill.Boots2, PlayerSkill.AllMax, PlayerSkill.Helm2 };

	/// <summary>
	/// Each line is "key = value". The AppConfig quit and review fields and the Localized labels
	/// name these keys, so a key renamed here must be renamed there too.
	/// </summary>
	const string English =
		"quit_title = Quit\n" +
		"quit_desc_1 = Leaving already? Your daily stamp is waiting.\n" +
		"quit_desc_2 = Do you want to quit the game?\n" +
		"quit_confirm = Yes\n" +
		"quit_cancel = No\n" +
		"review_title = Rate us\n" +
		"review_desc = Enjoying the run? Please rate the game.\n" +
		"title_caption = Endless Runner\n" +
		"tap_to_start = Tap to start\n" +
		"gameover_generic_1 = Game over!\n" +
		"gameover_noDuck_1 = Slide under the bars!\n" +
		"gameover_noDuck_2 = Mind your head.\n" +
		"gameover_noDuck_3 = That bar was too low.\n" +
		"gameover_noJumpGap_1 = Jump over the gaps!\n" +
		"gameover_noJumpGap_2 = Down the hole.\n" +
		"gameover_noJumpGap_3 = Look before you leap.\n" +
		"gameover_noJumpGapAlmost_1 = Almost made it!\n" +
		"gameover_noJumpGapAlmost_2 = Jump a little earlier.\n" +
		"gameover_noJumpGapAlmost_3 = So close!\n" +
		"gameover_noJumpObstacle_1 = Jump over the barriers!\n" +
		"gameover_noJumpObstacle_2 = Crash!\n" +
		"gameover_noJumpObstacle_3 = Watch the road.\n" +
		"gameover_noLean_1 = Lean around the holes!\n" +
		"gameover_noLean_2 = Lean the other way.\n" +
		"gameover_noLean_3 = Off the edge.\n" +
		"gameover_noTurn_1 = Turn at the corners!\n" +
		"gameover_noTurn_2 = Wrong way.\n" +
		"gameover_noTurn_3 = Missed the turn.\n";

	/// <summary>
	/// Maps each state panel to the game states that show it. ShowPanels walks this table on every
	/// state change.
	/// </summary>
	static readonly Dictionary<GameObject, State[]> statePanels = new Dictionary<GameObject, State[]>();
	/// <summary>
	/// Set by BuildHud. ShowAhead1000, ShowAhead2500 and ShowResurrect toggle these objects when
	/// GameController raises its visibility events.
	/// </summary>
	static GameObject ahead1000, ahead2500, resurrect;

	/// <summary>
	/// The loader goes first because BuildGame reads its singletons. For example, the energy-video,
	/// support and more-apps buttons target MunerisController.GetInstance(), which must already
	/// exist.
	/// </summary>
	public static void Build()
	{
		// Cleared so that a second Build holds only the panels it makes itself.
		statePanels.Clear();
		BuildLoader();
		// This frame runs the loading scene's start-up before any game object exists.
		Engine.Frame();
		BuildGame();
		// This first frame of the game scene comes after activation, so every Start sees the
		// panels and views already wired.
		Engine.Frame();
	}

	// ---- helpers ----

	// An inspector choice read from the environment variable of that name, spelled as the value is;
	// unset, the scene's own value.
	static T Setting<T>(string name, T value)
	{
		// The variable is named exactly as the caller passes it, for example GAME_CONTROL_TYPE or
		// ALWAYS_CONTINUE.
		string s = Environment.GetEnvironmentVariable(name);
		// Both unset and empty fall back to the scene's value. For example, with GAME_CONTROL_TYPE
		// unset the entry keeps GameControlType.Swipe.
		if (string.IsNullOrEmpty(s)) return value;
		// Enum.Parse matches names case-sensitively, so "Swipe" parses and "swipe" throws.
		// Convert.ChangeType to bool accepts "true" or "True" but throws on "1". A bad value stops
		// Build.
		return typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), s) : (T)Convert.ChangeType(s, typeof(T));
	}

	static GameObject Obj(string name, GameObject parent = null, bool active = true)
	{
		var g = new GameObject(name);
		// The parent is set before deactivation, so with active true the child just follows its
		// parent's activity.
		if (parent != null) g.transform.parent = parent.transform;
		// A new GameObject starts active. Only an explicit false turns it off; an inactive
		// object's components are not awakened until it or its ancestor is activated.
		if (!active) g.SetActive(false);
		return g;
	}

	static T Add<T>(string name, GameObject parent) where T : Component
	{
		// Each component gets its own child object named name, which is the name that the host's
		// commands find.
		return Obj(name, parent).AddComponent<T>();
	}

	static UILabel Label(string name, GameObject parent, string text = "")
	{
		// The text is set before the object is ever active, so the label's first Awake already
		// holds it.
		UILabel l = Add<UILabel>(name, parent);
		l.text = text;
		return l;
	}

	// A label whose text is the current language's value of key.
	static UILabel Localized(string name, GameObject parent, string key)
	{
		// The key has to be one of the English table's keys, since that table is the only language
		// the loader's Localization is given.
		UILabel l = Label(name, parent);
		// The localize component sits on the same object as the label, so it can find that label
		// there.
		l.gameObject.AddComponent<UILocalizeWithFont>().key = key;
		return l;
	}

	static GameObject Button(Gui type, GameObject parent)
	{
		// The object is named after the event type, so "click TapToStart" finds it. Several panels
		// share names such as MainMenu or Options. Commands.Button takes the first one that is
		// active with an enabled collider, so only the button on the visible screen answers.
		GuiEvents b = Add<GuiEvents>(type.ToString(), parent);
		b.guiEventType = type;
		return b.gameObject;
	}

	// A button that calls a public method of target, as the scene's UIButtonMessage buttons do.
	static GameObject Message(string name, GameObject parent, Component target, string function)
	{
		UIButtonMessage m = Add<UIButtonMessage>(name, parent);
		// The UIButtonMessage gets the target's GameObject, not the component itself, so the named
		// function must be callable on some component of that object.
		m.target = target.gameObject;
		// The function name is matched as a string. A misspelt name raises no error when the scene
		// is built.
		m.functionName = function;
		return m.gameObject;
	}

	static T Audio<T>(string name, GameObject parent) where T : Component
	{
		// The AudioSource is added to the object before T is, for components of T that play their
		// own sounds.
		GameObject g = Obj(name, parent);
		g.AddComponent<AudioSource>();
		return g.AddComponent<T>();
	}

	// A tween of type T on g, stopped until played, and the UIButtonTween that plays it and tells
	// receiver when it ends.
	static UIButtonTween Tweened<T>(GameObject g, Component receiver = null, string callWhenFinished = null) where T : UITweener
	{
		// The tween stays on g itself, and tweenTarget points back at g, so the UIButtonTween
		// plays the tween of its own object.
		T tween = g.AddComponent<T>();
		// All tweens made here run for half a second. The host's wait command has to cover at
		// least that long for a callWhenFinished to fire.
		tween.duration = 0.5f;
		// Disabled so the tween does not run on activation; only the UIButtonTween starts it.
		tween.enabled = false;
		UIButtonTween player = g.AddComponent<UIButtonTween>();
		player.tweenTarget = g;
		// Without a receiver, callWhenFinished has no object to call, so passing a function name
		// needs a receiver too.
		if (receiver != null) player.eventReceiver = receiver.gameObject;
		player.callWhenFinished = callWhenFinished;
		return player;
	}

	// A game-state screen: shown while the game is in one of states.
	static GameObject Panel(string name, GameObject parent, params State[] states)
	{
		// The panel starts active. The ShowPanels call after the root is activated switches it to
		// match the start state.
		GameObject p = Obj(name, parent);
		// Indexing rather than Add means a repeated object just replaces its states instead of
		// throwing.
		statePanels[p] = states;
		return p;
	}

	/// <summary>
	/// The signature matches GameController.OnGameStateChanged. Only now is used. For example, a
	/// change to gameOver turns GameOverPanel on and turns Hud, listed for opening, playing and
	/// resumeCountDown, off.
	/// </summary>
	static void ShowPanels(State last, State now)
	{
		// The bare test on p.Key uses Unity's object truth test, which is false for a destroyed
		// object, so panels destroyed since Build are skipped.
		foreach (KeyValuePair<GameObject, State[]> p in statePanels)
			if (p.Key) p.Key.SetActive(Array.IndexOf(p.Value, now) >= 0);
	}

	/// <summary>
	/// These are the targets of the static visibility events. They use the fields BuildHud set, so
	/// they rely on BuildHud having run first.
	/// </summary>
	static void ShowAhead1000(bool b) { ahead1000.SetActive(b); }
	static void ShowAhead2500(bool b) { ahead2500.SetActive(b); }
	static void ShowResurrect(bool b) { resurrect.SetActive(b); }

	// ---- loading scene ----

	static void BuildLoader()
	{
		GameObject loader = Obj("Loader", null, false);

		// The config object read from the controller is filled in place, so the assignments below
		// land in the controller's own AppConfig.
		AppConfig c = Add<AppConfigController>("AppConfig", loader).appConfig;
		c.bundleID = BundleId;
		c.platform = Platform.google;
		c.version = "1.0";
		// The quit and review texts are keys into the English table, not the texts shown.
		c.quitAppTitle = "quit_title";
		c.quitAppDesc1 = "quit_desc_1";
		c.quitAppDesc2 = "quit_desc_2";
		c.quitAppConfirmText = "quit_confirm";
		c.quitAppCancelText = "quit_cancel";
		c.reviewAppTitle = "review_title";
		c.reviewAppDesc = "review_desc";
		c.privacyPolicyLink = "https://example.com/privacy";
		c.facebookPageLink = "https://example.com/fanpage";
		c.googlePlayStoreLink = "https://play.google.com/store/apps/details?id=" + BundleId;
		c.googleGameServicesID = "123456789012";
		c.productSKUPrefix = BundleId + ".";
		c.facebookID = "123456789";
		c.facebookPostName = "Run with me";

		Localization loc = Add<Localization>("Localization", loader);
		loc.startingLanguage = "English";

		GameCharSceneSetting setting = Add<GameCharSceneSetting>("GameCharSceneSetting", loader);
		setting.localization = loc;
		// A one-entry list: the app entry built below is the only one the setting holds.
		setting.GameCharSceneInfoList = new List<GameCharSceneInfo> { AppEntry() };
		// This runs the component's [ContextMenu("Add Default Values")] method by reflection while
		// the loader is still inactive. Commands.Menu returns false if no such item exists, and
		// that result is ignored here.
		Commands.Menu(setting.gameObject, "Add Default Values");
		// The defaults price no resurrect: the store sells one for a gem.
		GameCharSceneInfo entry = setting.GameCharSceneInfoList[0];
		// The array is copied into a list, the mapping is appended, and the list is turned back
		// into an array. This needs utilMappings to be non-null after the defaults, since the List
		// constructor rejects null.
		entry.utilMappings = new List<UtilMapping>(entry.utilMappings) { new UtilMapping(StoreUtil.UtilityType.Resurrect, CurrencyType.Gem, 1) }.ToArray();

		// Enables the promo display on the MunerisController component.
		Add<MunerisController>("MunerisController", loader).showPromo = true;
		Add<PurchaseController>("PurchaseController", loader).purchaseAmount = new int[] { 30000, 90000, 420000, 1120000, 2400000 };
		// Each service controller gets its own child object under the loader, so each one wakes
		// with the loader.
		Add<GoogleGameController>("GoogleGameController", loader);
		Add<GameCircleController>("GameCircleController", loader);	// for entries with hasAmazonGameCircle
		Add<HeyzapController>("HeyzapController", loader);

		// The ad plane, seen by its own camera on the HardcodeAd layer; tap AdTexture or AdClose.
		HardcodeAdController ads = Add<HardcodeAdController>("HardcodeAdController", loader);
		// The layer comes from the controller's own layer name. The texture and close colliders go
		// on that layer, which the ad camera renders.
		int adLayer = LayerMask.NameToLayer(ads.layer);
		// Camera, plane and background are children of the controller's object, so they go active
		// together with it.
		ads.adCamera = Add<Camera>("AdCamera", ads.gameObject);
		ads.adPlaneAnim = Add<Animation>("AdPlane", ads.gameObject);
		// The background starts inactive.
		ads.background = Obj("AdBackground", ads.gameObject, false);
		GameObject texture = Obj("AdTexture", ads.adPlaneAnim.gameObject);
		// Commands "tap" needs a Collider on the tapped object. Both AdTexture and AdClose have
		// one, and Commands.Show names them while an ad is showing.
		texture.AddComponent<Renderer>();
		texture.AddComponent<BoxCollider>();
		texture.layer = adLayer;
		// The controller is given transforms rather than GameObjects for the texture and the close
		// button.
		ads.adTextureObj = texture.transform;
		BoxCollider close = Add<BoxCollider>("AdClose", ads.adPlaneAnim.gameObject);
		close.gameObject.layer = adLayer;
		ads.adCloseButton = close.transform;

		// Activating the root runs the Awake of every loader component, with all fields above
		// already set.
		loader.SetActive(true);
	}

	// The one app entry: its characters with their prices, controls, continues and achievements;
	// "Add Default Values" fills the packages, power-ups, utilities, upgrades and daily rewards.
	static GameCharSceneInfo AppEntry()
	{
		// Fields not set here stay as the constructor leaves them; the loader's "Add Default
		// Values" call fills the packages, power-ups, utilities, upgrades and daily rewards.
		var info = new GameCharSceneInfo();
		info.bundleID = BundleId;
		// The asset's name is the language name the loader looks for; its text is the key table.
		info.language = new TextAsset[] { new TextAsset("English", English) };
		info.gameSeries = GameSeries.Puppies;
		// An environment override of the control type, for example GAME_CONTROL_TYPE=Swipe. The
		// name must match the enum exactly.
		info.gameControlType = Setting("GAME_CONTROL_TYPE", GameControlType.Swipe);
		info.ownedChar = Characters[0];
		// The store's packages, as the purchase screen shows them while the store sends no others.
		info.consumablePackageMappings = new ConsumablePackageMapping[] {
			new ConsumablePackageMapping("coinpack1", CurrencyType.Coin, 30000, "USD 0.99"),
			new ConsumablePackageMapping("coinpack2", CurrencyType.Coin, 90000, "USD 2.99"),
			new ConsumablePackageMapping("coinpack3", CurrencyType.Coin, 420000, "USD 9.99"),
			new ConsumablePackageMapping("coinpack4", CurrencyType.Coin, 1120000, "USD 19.99"),
			new ConsumablePackageMapping("coinpack5", CurrencyType.Coin, 2400000, "USD 39.99"),
			new ConsumablePackageMapping("gempack1", CurrencyType.Gem, 10, "USD 0.99"),
		};
		info.canGooglePlayServices = true;
		info.canContinue = true;
		// Limits continues per run to two.
		info.maxContinueTimes = 2;
		// An environment override. Convert.ChangeType reads it as a bool, so "true" and "True" are
		// accepted.
		info.continueByVideo = Setting("CONTINUE_BY_VIDEO", false);
		info.scoreLeaderboardID = "leaderboard_score";
		info.distanceLeaderboardID = "leaderboard_distance";
		// Five prices, one per character in the order of Characters. Each currency type appears
		// here: coins, coins, gems, IAP and friends.
		info.charPricing.Add(Price(Characters[0], CurrencyType.Coin, 0));
		info.charPricing.Add(Price(Characters[1], CurrencyType.Coin, 5000));
		info.charPricing.Add(Price(Characters[2], CurrencyType.Gem, 10));
		// The price field is 0 for the IAP character; its cost is carried by iapIndex, iapPricing
		// and productId instead.
		CharPricingInfo iap = Price(Characters[3], CurrencyType.IAP, 0);
		iap.iapIndex = "charpack1";
		iap.iapPricing = "USD 0.99";
		// This equals c.productSKUPrefix + iap.iapIndex, "<bundle>.charpack1".
		iap.productId = BundleId + ".charpack1";
		info.charPricing.Add(iap);
		info.charPricing.Add(Price(Characters[4], CurrencyType.Friends, 0));
		// One achievement per mission value, from 0 up to but not including END_MISSIONS. This
		// assumes the missions are numbered without gaps. Each key string is "achievement_"
		// followed by the mission's enum name.
		for (var m = (MissionsController.MissionList)0; m < MissionsController.MissionList.END_MISSIONS; m++)
			info.missionAchievementList.Add(new MissionAchievement { missionKey = m, missionGoogleKey = "achievement_" + m, missionReward = new MissionReward() });
		return info;
	}

	static CharPricingInfo Price(string character, CurrencyType currency, int price)
	{
		// Builds one pricing row; the IAP fields are left unset except on the IAP character.
		return new CharPricingInfo { charType = character, currencyType = currency, price = price };
	}

	// ---- game scene ----

	static void BuildGame()
	{
		GameObject root = Obj("Game", null, false);
		GameObject prefabs = Obj("Prefabs", null, false);	// assets: never active themselves

		// Each controller gets a child object of its own under the root.
		Add<GlobalSettings>("GlobalSettings", root);
		Camera mainCamera = Add<Camera>("MainCamera", root);
		// The tag makes Camera.main return this camera. Commands "tap" uses Camera.main to turn an
		// object's world position into a screen point.
		mainCamera.tag = "MainCamera";
		CameraController cameraController = mainCamera.gameObject.AddComponent<CameraController>();
		Camera uiCamera = Add<Camera>("UICamera", root);

		// The road is built first among the game objects, before the controllers that follow.
		BuildRoad(root);
		Add<MissionsController>("MissionsController", root);
		RoadTutorialController roadTutorial = Add<RoadTutorialController>("RoadTutorialController", root);
		Add<EnergyController>("EnergyController", root);
		Add<PuppyRestoreController>("PuppyRestoreController", root);
		LocalizedFontSettings fonts = Add<LocalizedFontSettings>("LocalizedFontSettings", root);
		// The font's language string must match startingLanguage so that English labels find their
		// font.
		fonts.fonts = new List<UILocalizedFont> { new UILocalizedFont { language = "English", font = Add<UIFont>("EnglishFont", fonts.gameObject) } };
		MultipleChoiceController questions = Add<MultipleChoiceController>("MultipleChoiceController", root);
		// Each question gives its choices in order, with a zero-based index of the right one. For
		// example, q1's index 1 picks "4".
		questions.questions = new List<MultipleChoiceController.MultipleChoiceQA> {
			Question("q1", "How many legs does a puppy have?", 1, "2", "4", "6"),
			Question("q2", "Which one barks?", 0, "Dog", "Cat", "Fish"),
			Question("q3", "What do you collect on the road?", 2, "Stones", "Leaves", "Coins"),
		};
		DailyBonusController dailyBonus = Add<DailyBonusController>("DailyBonusController", root);
		// The chaser and the title character get Animation components for their clips to play on.
		ChaserController chaser = Add<ChaserController>("Chaser", root);
		chaser.gameObject.AddComponent<Animation>();
		CageController cage = Add<CageController>("TitleCharacter", root);
		cage.gameObject.AddComponent<Animation>();
		// Alternate idle clip names for the title character; no clips with these names are added
		// here.
		cage.clipsIdleAlternate = new string[] { "idle_alt_0", "idle_alt_1" };

		// GameController and InputController sit directly under the root; their fields are filled
		// later in this method.
		GameController game = Add<GameController>("GameController", root);
		InputController input = Add<InputController>("InputController", root);
		// The referral manager, typed into with "type ReferralCodeInput CODE".
		ReferralController referral = Add<ReferralController>("ReferralCodeInput", root);
		// Commands "type ReferralCodeInput CODE" finds this object, sets the text of its first
		// child label, which is this one, and then sends OnSubmit to the object.
		referral.inputLabel = Label("ReferralCodeInputLabel", referral.gameObject);
		CharacterShopController shop = Add<CharacterShopController>("CharacterShop", root);

		GameObject ui = Obj("UI", root);
		// Every view below is a child of this Menu object, and the popup is a sibling under UI.
		MenuController menu = Add<MenuController>("Menu", ui);
		menu.popup = Obj("Popup", ui);
		menu.popupLabel = Label("PopupMessage", menu.popup);
		// The close button sends ClosePopUp to MenuController.
		Message("ClosePopUp", menu.popup, menu, "ClosePopUp");
		// The popup is built while active and then turned off. ClosePopUp can be clicked only
		// while the popup is shown, because Commands.IsButton needs the object to be active in the
		// hierarchy.
		menu.popup.SetActive(false);

		// -- game controller --
		game.characters = new GameObject[Characters.Length];
		// The character prefabs go under the inactive Prefabs object, in the order of Characters
		// and with their skills.
		for (int i = 0; i < Characters.Length; i++)
			game.characters[i] = Character(Characters[i], Skills[i], prefabs).gameObject;
		game.chaserController = chaser;
		game.ui_GAME_Camera = uiCamera;
		game.floor = Obj("Floor", root);
		game.p_openingEffect = Obj("OpeningEffect", prefabs);
		game.comboGetBonusScore = new int[] { 0, 100, 300, 1000 };
		game.comboBonusRequirement = new int[] { 0, 10, 20, 30 };
		// Four empty slots; nothing fills them here.
		game.go_StarUpgradeEff = new GameObject[4];
		// Environment overrides of the continue currency and of always-continue. The enum name
		// must match exactly, for example CONTINUE_CURRENCY_TYPE=Gem.
		game.continueCurrencyType = Setting("CONTINUE_CURRENCY_TYPE", CurrencyType.Coin);
		game.alwaysContinue = Setting("ALWAYS_CONTINUE", false);
		// The continue price; with the default coin currency it costs 100 coins.
		game.continuePrice = 100;
		// Both energy and stamina checks are on.
		game.checkEnergy = true;
		game.checkStamina = true;

		// -- views --
		var views = new List<UIViewComponent>();
		Func<UIViewType, GameObject> view = type => {
			UIViewComponent v = Add<UIViewComponent>(type + "View", menu.gameObject);
			v.viewType = type;
			views.Add(v);
			return v.gameObject;
		};

		GameObject title = view(UIViewType.Title);
		// The title view carries the homePage tag.
		title.tag = "homePage";
		Localized("TitleCaption", title, "title_caption");
		// The caption label is a child of the TapToStart button. Commands.Button falls back to
		// matching a button's child label text, so the localized "Tap to start" also names it.
		Localized("TapToStartLabel", Button(Gui.TapToStart, title), "tap_to_start");
		Button(Gui.Store, title);
		Button(Gui.CharacterStore, title);
		Button(Gui.IAP, title);
		Button(Gui.Options, title);
		// The mission button is kept by GameController as well as being a plain GuiEvents button.
		game.missionButton = Button(Gui.Mission, title);
		Button(Gui.Ranking, title);
		Button(Gui.DailyBonus, title);
		Button(Gui.Referral, title);
		// The same event type also appears on the store panel; Commands.Button picks whichever
		// copy is active.
		Button(Gui.AddEnergy, title);
		// Shown only in the builds listed, as the fan-page button is.
		Button(Gui.LikeFacebook, title).AddComponent<VersionObjectControl>().versions = new VersionObjectControl.VersionConfig[] {
			new VersionObjectControl.VersionConfig { bundle = BundleId, isActive = true } };
		Button(Gui.Poke, title);
		Add<StoreIndependentButton>("StoreIndependentButton", title);
		// Every "FreeCoins" object shares this name; each one differs only in its IAPType.
		Audio<IAPBtn>("FreeCoins", title).iapType = IAPBtn.IAPType.FreeCoinsFromTitle;
		Add<HardcodeAdButton>("HardcodeAd", title);
		VersionNum version = Add<VersionNum>("Version", title);
		// The version label is a component of the same object as VersionNum.
		version.uiLabel_VersionNum = version.gameObject.AddComponent<UILabel>();
		AddEnergyViewController energy = Add<AddEnergyViewController>("EnergyCounter", title);
		// Five slots, Energy1 to Energy5, indexed 0 to 4 in the counter array.
		energy.counter = new UISprite[5];
		for (int i = 0; i < 5; i++) energy.counter[i] = Add<UISprite>("Energy" + (i + 1), energy.gameObject);
		// The sign-in group is put on the title view.
		BuildGameServices(game, title);

		// The pause view has its own Options button, which shares the name Options with the
		// title's.
		GameObject pause = view(UIViewType.Pause);
		Button(Gui.Resume, pause);
		Button(Gui.MainMenu, pause);
		Button(Gui.Restart, pause);
		Button(Gui.Options, pause);

		// The daily-bonus page is made by view and then filled by BuildDailyBonus.
		BuildDailyBonus(dailyBonus, view(UIViewType.DailyBonus));

		GameObject addEnergy = view(UIViewType.AddEnergy);
		Button(Gui.RemoveView, addEnergy);
		// GameController holds two alternative sets, one offering an energy video and one without.
		game.NotEnoughEnergySet_hasVideo = Obj("EnergyVideoSet", addEnergy);
		// The button calls RepienishEnergyByVideo on the loader's MunerisController, which needs
		// that instance to exist already; it does, because Build makes the loader first.
		Message("EnergyVideo", game.NotEnoughEnergySet_hasVideo, MunerisController.GetInstance(), "RepienishEnergyByVideo");
		game.NotEnoughEnergySet_noVideo = Obj("NoEnergyVideoSet", addEnergy);
		Label("NoEnergyVideoLabel", game.NotEnoughEnergySet_noVideo, "No energy video right now. Come back later!");

		// The coin and gem views are built the same way and differ only in their label text.
		foreach (UIViewType type in new[] { UIViewType.NotEnoughCoins, UIViewType.NotEnoughGems }) {
			GameObject notEnough = view(type);
			Label(type + "Label", notEnough, type == UIViewType.NotEnoughCoins ? "Not enough coins!" : "Not enough gems!");
			// IAPPopup leads from the shortage to the store, and RemoveView closes the view.
			Button(Gui.IAPPopup, notEnough);
			Button(Gui.RemoveView, notEnough);
		}

		GameObject iapView = view(UIViewType.IAP);
		// The coin packs here are separate objects from those on the IAP panel, with the same
		// names.
		CoinPacks(iapView);
		Button(Gui.IAPPop, iapView);

		// Both referral views are made before menu.views is set.
		BuildReferral(referral, view(UIViewType.Referral), view(UIViewType.Referral_success));

		// Each of these views holds only a RemoveView button.
		foreach (UIViewType type in new[] { UIViewType.MissionClear, UIViewType.Update })
			Button(Gui.RemoveView, view(type));
		// An empty view.
		view(UIViewType.HardcodeAdBlackOut);
		// Everything added by the view helper is in this array, in the order it was made.
		menu.views = views.ToArray();

		// -- state panels --
		BuildHud(game, input, roadTutorial, Panel("Hud", ui, State.opening, State.playing, State.resumeCountDown));

		// Shown only while the game asks for a continue.
		GameObject continuePanel = Panel("ContinuePanel", ui, State.askForContinue);
		Button(Gui.Continue, continuePanel);
		Button(Gui.MissionReport, continuePanel);
		// The question page lives on the continue panel and knows the GameController.
		QuestionContinueController questionPage = Add<QuestionContinueController>("QuestionPage", continuePanel);
		questionPage.gameController = game;
		questionPage.uiLabel_question = Label("Question", questionPage.gameObject);
		questionPage.uiLabel_CountDown = Label("CountDown", questionPage.gameObject);
		questionPage.uiGrid_Ans = Add<UIGrid>("Answers", questionPage.gameObject);
		// A template answer button kept under the inactive Prefabs object. Its reference back to
		// the page is set before it is copied.
		QuestionBtn answer = Add<QuestionBtn>("AnswerButton", prefabs);
		answer.questionContinueController = questionPage;
		answer.uiLabel_Ans = Label("AnswerLabel", answer.gameObject);
		// go_btn is the template that the page's answer grid uses.
		questionPage.go_btn = answer.gameObject;
		// Each time a death shows the offer, it asks a question and points its pack button; it
		// starts hidden, so none is asked at load.
		ContinueOfferController offer = questionPage.gameObject.AddComponent<ContinueOfferController>();
		// The offer component shares the question page's object and gets the game and the page.
		offer.gameController = game;
		offer.questionContinueController = questionPage;
		// The pack button's IAPType is left as created; the offer component is what sets it up.
		offer.continueIAPBtn = Audio<IAPBtn>("ContinuePack", continuePanel);
		// Deactivated before the root goes live; ShowPanels switches it on for askForContinue.
		continuePanel.SetActive(false);

		// The game-over panel is made by Panel for gameOver and filled by BuildGameOver.
		BuildGameOver(game, Panel("GameOverPanel", ui, State.gameOver));

		GameObject store = Panel("StorePanel", ui, State.store);
		UtilButton(store, "BuyAhead1000", StoreUtil.UtilityType.Ahead1000, CurrencyType.Coin);
		UtilButton(store, "BuyAhead2500", StoreUtil.UtilityType.Ahead2500, CurrencyType.Coin);
		UtilButton(store, "BuyAhead2500WithGems", StoreUtil.UtilityType.Ahead2500, CurrencyType.Gem);
		UtilButton(store, "BuyResurrect", StoreUtil.UtilityType.Resurrect, CurrencyType.Gem);
		Button(Gui.AddEnergy, store);
		Button(Gui.IAP, store);
		Button(Gui.CharacterStore, store);
		// This store copy of FreeCoins uses FreeCoinsFromStore.
		Audio<IAPBtn>("FreeCoins", store).iapType = IAPBtn.IAPType.FreeCoinsFromStore;
		Button(Gui.MainMenu, store);

		GameObject iap = Panel("IAPPanel", ui, State.IAP);
		// The view controller sits on the IAP panel object itself.
		iap.AddComponent<IAPViewController>();
		CoinPacks(iap);
		IAPBtn gemPack = Audio<IAPBtn>("GemPack", iap);
		// The gem package is looked up by the name "gempack1", which matches the gem package
		// mapping in AppEntry.
		gemPack.iapType = IAPBtn.IAPType.Package;
		gemPack.packageName = "gempack1";
		gemPack.priceLabel = Label("GemPackPrice", gemPack.gameObject);
		gemPack.quantityLabel = Label("GemPackQuantity", gemPack.gameObject);
		// On the IAP panel, the FreeCoins button uses the plain Free type.
		Audio<IAPBtn>("FreeCoins", iap).iapType = IAPBtn.IAPType.Free;
		// ToPreviousState returns to whatever state opened the IAP panel.
		Button(Gui.ToPreviousState, iap);
		Button(Gui.IAPPop, iap);

		GameObject options = Panel("OptionsPanel", ui, State.options);
		Button(Gui.MainMenu, options);
		Button(Gui.Stats, options);
		Button(Gui.Privacy, options);
		Button(Gui.LikeFacebook, options);
		Button(Gui.LeaderBoard, options);
		Button(Gui.FBRanking, options);
		// The restore button is kept on GameController as well.
		game.restore_btn = Button(Gui.RestorePuppy, options);
		// These two buttons call methods on the loader's MunerisController by name.
		Message("CustomerSupport", options, MunerisController.GetInstance(), "ShowCustomerSupport");
		Message("MoreApps", options, MunerisController.GetInstance(), "ShowMoreApps");
		GameSettings_SoundVolume volume = Add<GameSettings_SoundVolume>("SoundVolume", options);
		// The slider is on the volume object itself. Commands "slider SoundVolume 0.5" sets its
		// value directly.
		volume.slider = volume.gameObject.AddComponent<UISlider>();
		// Four debug buttons, each a dailyBonusDebug with its own kind, sharing the daily-bonus
		// controller and the game.
		DebugButton(options, "DebugAddDay", dailyBonusDebug.debugdb.addDay, dailyBonus, game);
		DebugButton(options, "DebugResetDay", dailyBonusDebug.debugdb.resetDay, dailyBonus, game);
		DebugButton(options, "DebugAddCoins", dailyBonusDebug.debugdb.addCoin, dailyBonus, game);
		DebugButton(options, "DebugResetTutorials", dailyBonusDebug.debugdb.tutorRest, dailyBonus, game);

		// Stats has buttons back to Options and to the main menu.
		GameObject stats = Panel("StatsPanel", ui, State.stats);
		Button(Gui.Options, stats);
		Button(Gui.MainMenu, stats);
		// The missions, leaderboard and friend-list panels each have only a MainMenu button.
		Button(Gui.MainMenu, Panel("MissionsPanel", ui, State.missions));
		Button(Gui.MainMenu, Panel("LeaderboardPanel", ui, State.leaderboard));
		Button(Gui.MainMenu, Panel("FacebookListPanel", ui, State.facebookList));

		// -- input --
		input.GameCamera = mainCamera;
		// Four marker transforms under the input object. They are created at the origin, and
		// nothing here moves them.
		input.TLInvalid = Obj("InvalidTopLeft", input.gameObject).transform;
		input.BRInvalid = Obj("InvalidBottomRight", input.gameObject).transform;
		input.TLCharStoreValid = Obj("CharStoreValidTopLeft", input.gameObject).transform;
		input.BRCharStoreValid = Obj("CharStoreValidBottomRight", input.gameObject).transform;

		// The shop also gets the input controller, so that input can use the shop's camera.
		BuildShop(shop, game, cameraController, input);
		// The demo component sits directly under the root.
		Add<HardcodeAdDemo>("HardcodeAdDemo", root);

		// Unity runs every Awake of the scene before any Start: activating the root does that.
		root.SetActive(true);
		// No panel lists startMenu, so this call hides every state panel before the first frame.
		ShowPanels(State.startMenu, State.startMenu);
		// Removing each handler before adding it keeps a repeated Build from subscribing twice,
		// since these static events outlive the objects.
		GameController.OnGameStateChanged -= ShowPanels;
		GameController.OnGameStateChanged += ShowPanels;
		// The head-start and resurrect events drive the HUD buttons kept in the static fields.
		GameController.OnAhead1000Visible -= ShowAhead1000;
		GameController.OnAhead1000Visible += ShowAhead1000;
		GameController.OnAhead2500Visible -= ShowAhead2500;
		GameController.OnAhead2500Visible += ShowAhead2500;
		GameController.OnResurrectVisible -= ShowResurrect;
		GameController.OnResurrectVisible += ShowResurrect;
	}

	// A character prefab: the runner with its pieces, clips, sound and animation.
	static PlayerController Character(string name, PlayerSkill skill, GameObject parent)
	{
		// The runner gets an AudioSource from Audio, plus an Animation for its clip names.
		PlayerController p = Audio<PlayerController>(name, parent);
		p.gameObject.AddComponent<Animation>();
		// The runner also records its own character name.
		p.playerCharacter = name;
		p.skill = skill;
		// Clip names only; no clips are added to the Animation.
		p.clipsIdle = new string[] { "idle_0", "idle_1" };
		p.clipsRun = new string[] { "run_0" };
		p.clipsActivated = new string[] { "active_0" };
		// The protective pieces and the wings start inactive. Commands.Show reports "wings" from
		// wings.activeSelf.
		p.helmet = Obj("Helmet", p.gameObject, false);
		p.boots = Obj("Boots", p.gameObject, false);
		p.shield = Obj("Shield", p.gameObject, false);
		p.wings = Obj("Wings", p.gameObject, false);
		return p;
	}

	static MultipleChoiceController.MultipleChoiceQA Question(string id, string question, int correct, params string[] choices)
	{
		// The choices are copied into a new List, so the array passed in is not shared.
		return new MultipleChoiceController.MultipleChoiceQA { ID = id, question = question, choices = new List<string>(choices), correctIndex = correct };
	}

	static void UtilButton(GameObject parent, string name, StoreUtil.UtilityType type, CurrencyType currency)
	{
		// A StoreUtil on its own named object under the store panel, with its utility and currency
		// set.
		StoreUtil s = Add<StoreUtil>(name, parent);
		s.utilityType = type;
		s.currencyType = currency;
	}

	static void CoinPacks(GameObject parent)
	{
		// Five coin pack buttons are made per call, and each call uses the same names.
		for (int i = 1; i <= 5; i++) {
			IAPBtn b = Audio<IAPBtn>("CoinPack" + i, parent);
			// Pack i gets IAPType value i − 1, so CoinPack1 is value 0 and CoinPack5 is value 4;
			// this relies on the enum's first five values being the packs.
			b.iapType = (IAPBtn.IAPType)(i - 1);
			// Price and quantity labels are children of their pack button, named
			// "CoinPack<i>Price" and "CoinPack<i>Quantity".
			b.priceLabel = Label("CoinPack" + i + "Price", b.gameObject);
			b.quantityLabel = Label("CoinPack" + i + "Quantity", b.gameObject);
		}
	}

	static void DebugButton(GameObject parent, string name, dailyBonusDebug.debugdb kind, DailyBonusController dailyBonus, GameController game)
	{
		// Each debug button holds its kind and references to both controllers.
		dailyBonusDebug d = Add<dailyBonusDebug>(name, parent);
		d.ddb = kind;
		d.dbc = dailyBonus;
		d.gameController = game;
	}

	// ---- road ----

	// Two themes of six 20 m cells (two seconds each at the runner's speed): obstacles to jump,
	// slide and lean past, coins, every kind of power-up, a tunnel.
	static void BuildRoad(GameObject root)
	{
		// Both theme roots are children of the road. Each cell object is named after its theme
		// root.
		RoadController road = Add<RoadController>("Road", root);
		var one = CoinController.CoinValue.One;
		var two = CoinController.CoinValue.Two;
		var three = CoinController.CoinValue.Three;
		GameObject meadow = Obj("Meadow", road.gameObject);
		GameObject tunnel = Obj("Tunnel", road.gameObject);
		// Two themes, each with six cells in the order they are listed.
		road.roadThemes = new RoadTheme[] {
			new RoadTheme { themeName = "Meadow", backGroundColor = new Color(0.55f, 0.8f, 1f), cells = new RoadCell[] {
				Cell(meadow, RoadCell.cellType.I_Tile, one, 4, null, "Swipe up to jump, down to slide, left and right to lean", null),
				Cell(meadow, RoadCell.cellType.I_Tile_Jump, one, 2, null, "", z => { z.jumpActive = true; z.jumpStart = 0.5f; z.jumpEnd = 0.55f; }),
				Cell(meadow, RoadCell.cellType.I_Tile, one, 5, PowerupsController.PowerupType.Magnet, "", null),
				Cell(meadow, RoadCell.cellType.I_Tile, two, 3, null, "", z => { z.duckActive = true; z.duckStart = 0.5f; z.duckEnd = 0.55f; }),
				Cell(meadow, RoadCell.cellType.I_Tile_Broken, one, 2, null, "", z => { z.jumpActive = true; z.jumpStart = 0.45f; z.jumpSplat = 0.5f; z.jumpStumble = 0.55f; z.jumpEnd = 0.6f; }),
				Cell(meadow, RoadCell.cellType.I_Tile, one, 3, null, "", z => { z.lean2Active = true; z.lean2Start = 0.4f; z.lean2End = 0.6f; z.lean2Left = -1.1f; z.lean2Right = 0.3f; z.lean2EdgeWidth = 0.2f; }),
			} },
			new RoadTheme { themeName = "Tunnel", backGroundColor = new Color(0.1f, 0.1f, 0.2f), cells = new RoadCell[] {
				Cell(tunnel, RoadCell.cellType.I_Tile_Tunnel, three, 4, PowerupsController.PowerupType.Stamina, "", null),
				Cell(tunnel, RoadCell.cellType.I_Tile_TunnelInterior, two, 4, PowerupsController.PowerupType.Invisible, "", null),
				Cell(tunnel, RoadCell.cellType.I_Tile_Half_R, one, 2, null, "", z => { z.lean1Active = true; z.lean1Start = 0.4f; z.lean1End = 0.6f; z.lean1Left = -1.1f; z.lean1Right = 0.3f; z.lean1EdgeWidth = 0.2f; }),
				Cell(tunnel, RoadCell.cellType.I_Tile, one, 3, PowerupsController.PowerupType.MegaCoin, "", z => { z.duckActive = true; z.duckStart = 0.6f; z.duckEnd = 0.65f; z.canJumpOverDuck = true; }),
				Cell(tunnel, RoadCell.cellType.I_Tile, one, 5, PowerupsController.PowerupType.Boost, "", null),
				Cell(tunnel, RoadCell.cellType.I_Tile_Jump, two, 2, PowerupsController.PowerupType.ShortInvisible, "", z => { z.jumpActive = true; z.jumpStart = 0.6f; z.jumpEnd = 0.65f; }),
			} },
		};
	}

	// A cell with its coins spread evenly along it, a power-up at its middle (a Stamina power-up
	// adds 30) and, when obstacle is given, the zones it sets on the cell's CellCollider.
	static RoadCell Cell(GameObject theme, RoadCell.cellType type, CoinController.CoinValue value, int coins, PowerupsController.PowerupType? powerup, string message, Action<CellCollider> obstacle)
	{
		// The name is built before the new child exists, so it counts the cells made so far: the
		// first is "MeadowCell0" and the next "MeadowCell1".
		GameObject g = Obj(theme.name + "Cell" + theme.transform.childCount, theme);
		// The message is the text shown for the cell. In these two themes, only the first meadow
		// cell has a non-empty message.
		var cell = new RoadCell { type = type, cellMessage = message };
		// Zero coins gives an empty array, not null.
		cell.coins = new CoinController[coins];
		for (int i = 0; i < coins; i++) {
			cell.coins[i] = Add<CoinController>("Coin" + i, g);
			cell.coins[i].coinValue = value;
			// Coins are spread evenly and never sit at the ends. With 4 coins the progress values
			// are 0.2, 0.4, 0.6 and 0.8; with 2 they are 1/3 and 2/3.
			cell.coins[i].progress = (i + 1f) / (coins + 1f);
		}
		// A null power-up leaves cell.powerups unset; otherwise there is exactly one power-up.
		if (powerup != null) {
			// The nullable's ToString gives the enum name, so the object is named "Magnet",
			// "Boost" and so on.
			PowerupsController p = Add<PowerupsController>(powerup.ToString(), g);
			p.type = powerup.Value;
			// Every power-up gets a value of 30, whatever its type.
			p.value = 30f;
			cell.powerups = new PowerupsController[] { p };
		}
		// Cells without an obstacle get no CellCollider at all.
		if (obstacle != null) {
			cell.cellCollider = g.AddComponent<CellCollider>();
			// The action sets that cell's jump, duck or lean zone fields on the new collider.
			obstacle(cell.cellCollider);
		}
		return cell;
	}

	// ---- screens ----

	// Sign-in buttons and the icons GameController swaps once the player is signed in.
	static void BuildGameServices(GameController game, GameObject title)
	{
		// The chained assignment makes GameController's allGPGSbuttons the same object as the
		// services group.
		GameObject services = game.allGPGSbuttons = Obj("GameServices", title);
		GameServiceBtn signIn = Add<GameServiceBtn>("SignIn", services);
		signIn.type = GameServiceBtnType.Login;
		// A second component on the sign-in object, so it can react to the logged-in state.
		signIn.gameObject.AddComponent<LoggedInDisabledGameServiceBtn>();
		GameObject signedIn = Obj("SignedIn", services);
		// With enableOnLogin set, the signed-in group is meant to be enabled by login, and the
		// achievements and leaderboards buttons sit inside it.
		signedIn.AddComponent<EnableOnGameServiceLoginStatusChange>().enableOnLogin = true;
		Add<GoogleGameBtn>("Achievements", signedIn).googleGameBtnType = GoogleGameBtnType.Achievement;
		Add<GoogleGameBtn>("Leaderboards", signedIn).googleGameBtnType = GoogleGameBtnType.LeaderBoard;
		game.gpgsIcon = Add<UISprite>("GPGSIcon", services).gameObject;
		game.leaderboardIcon = Obj("LeaderboardIcon", services, false);
		game.noMunerisAchievementIcon = Obj("NoMunerisAchievementIcon", services, false);
		game.haveMunerisAchievementIcon = Obj("HaveMunerisAchievementIcon", services, false);
		game.noMunerisAchievementLabel = Label("NoMunerisAchievementLabel", services).gameObject;
		game.haveMunerisAchievementLabel = Label("HaveMunerisAchievementLabel", services).gameObject;
	}

	// The run's screen: pause, camera and head-start buttons, the gamepad, power-up icons, fly-off
	// coins, the combo bonus and the first road tutorial.
	static void BuildHud(GameController game, InputController input, RoadTutorialController roadTutorial, GameObject hud)
	{
		Button(Gui.Pause, hud);
		Button(Gui.ChangeCamera, hud);
		// Message buttons that call boost1000, boost2500 and resurrect on GameController.
		ahead1000 = Message("Ahead1000", hud, game, "boost1000");
		ahead2500 = Message("Ahead2500", hud, game, "boost2500");
		resurrect = Message("Resurrect", hud, game, "resurrect");
		// Hidden at build; only the visibility events show them.
		ahead1000.SetActive(false);
		ahead2500.SetActive(false);
		resurrect.SetActive(false);

		GameObject pad = Obj("GamePad", hud);
		// One InputBtn per direction, named Up, Down, Left and Right, each pointing back at the
		// input controller.
		foreach (InputBtnType type in new[] { InputBtnType.Up, InputBtnType.Down, InputBtnType.Left, InputBtnType.Right }) {
			InputBtn b = Add<InputBtn>(type.ToString(), pad);
			b.inputController = input;
			b.inputBtnType = type;
		}
		// The pad object is handed to the input controller.
		input.go_gamePad = pad;

		game.puMagnet = Add<UISprite>("MagnetIcon", hud);
		game.puInvis = Add<UISprite>("InvisibleIcon", hud);
		game.puBoost = Add<UISprite>("BoostIcon", hud);
		// Commands.Show prints an icon while its sprite's object is active, and adds "(blinking)"
		// while the matching tween here is enabled.
		game.tc_Magnet = Tween(game.puMagnet.gameObject);
		game.tc_Invis = Tween(game.puInvis.gameObject);
		game.tc_Boost = Tween(game.puBoost.gameObject);

		game.flyOffCoins = new List<UISprite>();
		game.flyOffCoinsTweenColor = new List<TweenColor>();
		game.flyOffCoinsButtonTween = new List<UIButtonTween>();
		// The three lists are filled in step, so index k of each refers to the same fly-off coin.
		for (int i = 1; i <= 5; i++) {
			UISprite coin = Add<UISprite>("FlyOffCoin" + i, hud);
			game.flyOffCoinsButtonTween.Add(Tweened<TweenColor>(coin.gameObject));
			game.flyOffCoins.Add(coin);
			game.flyOffCoinsTweenColor.Add(coin.GetComponent<TweenColor>());
		}
		// The fly-off target transform also sits under the HUD.
		game.flyOffPos = Obj("FlyOffTarget", hud).transform;

		game.uiLabel_ComboSoreAdd = Label("ComboScoreAdd", hud);
		GameObject combo = game.uiLabel_ComboSoreAdd.gameObject;
		// The combo label carries three tweens: a bare TweenColor, a disabled TweenTransform, and
		// a TweenScale with a UIButtonTween to play it.
		game.tc_ComboScoreAdd = Tween(combo);
		game.tt_ComboScoreAdd = combo.AddComponent<TweenTransform>();
		game.tt_ComboScoreAdd.enabled = false;
		game.uibt_ComboScoreAdd = Tweened<TweenScale>(combo);
		game.ts_ComboScoreAdd = combo.GetComponent<TweenScale>();
		game.tran_StarUpgrade = Obj("StarUpgrade", hud).transform;
		game.ps_SliderBarStar = Add<ParticleSystem>("SliderBarStar", hud);
		game.ps_SliderBarStarLayout = Add<ParticleSystem>("SliderBarStarLayout", hud);
		// The resume countdown has a disabled TweenScale on a plain object.
		game.d_resumeTween = Obj("ResumeCountdown", hud).AddComponent<TweenScale>();
		game.d_resumeTween.enabled = false;

		// The tutorial object starts hidden, and it is the only entry in the road tutorial
		// controller's list.
		GameObject tutorial = Obj("RoadTutorial", hud, false);
		Label("RoadTutorialLabel", tutorial, "Swipe up to jump, down to slide, left and right to lean!");
		roadTutorial.tutorials = new GameObject[] { tutorial };
	}

	static TweenColor Tween(GameObject g)
	{
		// Unlike Tweened, this adds no UIButtonTween, so something else must enable or play the
		// tween.
		TweenColor t = g.AddComponent<TweenColor>();
		t.enabled = false;
		return t;
	}

	static void BuildGameOver(GameController game, GameObject over)
	{
		// TapToStart also appears here, so a run can start again straight from game over.
		Button(Gui.TapToStart, over);
		Button(Gui.BackMenuFromGameOver, over);
		Button(Gui.Store, over);
		Button(Gui.CharacterStore, over);
		Button(Gui.IAP, over);
		Button(Gui.Stats, over);
		Button(Gui.PostScoreFB, over);
		Button(Gui.GooglePlusScore, over);
		// The free-gift button is a GuiEvents button and is also kept on GameController, with its
		// coin icon as a child.
		game.freeGiftButton = Button(Gui.FreeGift, over);
		game.freeGiftCoinIcon = Add<UISlicedSprite>("FreeGiftCoinIcon", game.freeGiftButton);
		game.earnCoinButton = Button(Gui.EarnCoins, over);
		game.luckyDrawButton = Button(Gui.WinPrize, over);
		// The win-prize transform is the lucky-draw button's own transform, so both fields refer
		// to one object.
		game.winPrizeButton = game.luckyDrawButton.transform;
		// The high-score star starts hidden.
		game.reachHighestScoreStar = Obj("HighScoreStar", over, false);
		game.gameoverDeathReason = Label("DeathReason", over);
		game.gameOverDeathPic = Add<UISprite>("DeathPicture", over);
		game.coinSmoke = Add<ParticleSystem>("CoinSmoke", over);
	}

	// Three stamps, the treasure box that pays out, and the tweens whose ends continue the chain.
	static void BuildDailyBonus(DailyBonusController bonus, GameObject page)
	{
		// The callback names are in stamp order: the hide tween of stamp i calls chain[i] on the
		// bonus object.
		string[] chain = { "coinOneFinishTweening", "coinTwoFinishTweening", "coinThreeFinishTweening" };
		bonus.dialogInfo_Stamp = new DialogInfo[3];
		// Three stamps, Stamp1 to Stamp3, at indices 0 to 2.
		for (int i = 0; i < 3; i++) {
			DialogInfo stamp = Add<DialogInfo>("Stamp" + (i + 1), page);
			stamp.uib_Display = Tweened<TweenScale>(stamp.gameObject);
			// A second UIButtonTween on the same object as the display tween, holding the finish
			// callback.
			stamp.uib_Hide = stamp.gameObject.AddComponent<UIButtonTween>();
			stamp.uib_Hide.eventReceiver = bonus.gameObject;
			stamp.uib_Hide.callWhenFinished = chain[i];
			bonus.dialogInfo_Stamp[i] = stamp;
		}
		// The confirm button is a GuiEvents button of type ConfirmWinPrize kept by the controller.
		bonus.go_confirmButton = Button(Gui.ConfirmWinPrize, page);
		Button(Gui.MainMenu, page);
		bonus.go_describeLabel = Label("BonusDescription", page, "Open the box for a coin prize!").gameObject;

		bonus.uiss_Treasure = Add<UISlicedSprite>("Treasure", page);
		// The treasure's tween calls treasureFinishAnimation on the bonus object when it ends.
		bonus.uibt_Treasure = Tweened<TweenScale>(bonus.uiss_Treasure.gameObject, bonus, "treasureFinishAnimation");
		bonus.treasureAudio = bonus.uiss_Treasure.gameObject.AddComponent<AudioSource>();
		bonus.ps_smoke = Add<ParticleSystem>("Smoke", page);
		bonus.uibt_QuestionMark = Tweened<TweenScale>(Add<UISprite>("QuestionMark", page).gameObject);
		bonus.uibt_GiftBox_additionalDraw = Tweened<TweenScale>(Add<UISprite>("GiftBoxAdditional", page).gameObject);
		bonus.uibt_GiftBox_multiplyDraw = Tweened<TweenScale>(Add<UISprite>("GiftBoxMultiply", page).gameObject);
		bonus.go_GiftIcon = Add<UISprite>("GiftIcon", page).gameObject;
		bonus.uibt_GiftIcon = Tweened<TweenScale>(bonus.go_GiftIcon);
		bonus.uis_bonusIcon = Add<UISprite>("BonusIcon", page);
		bonus.uis_bonusCharacter = Add<UISprite>("BonusCharacter", page);
		bonus.uis_bonusEquip = Add<UISprite>("BonusEquip", page);
		bonus.uiLabel_IncreaseItem = Label("BonusCoins", page);
		// The bonus-coins label's tween reports getBonusGiftTweeningFinish when it ends.
		bonus.uibt_IncreaseItem = Tweened<TweenScale>(bonus.uiLabel_IncreaseItem.gameObject, bonus, "getBonusGiftTweeningFinish");
		bonus.uibt_IncreaseCoin = Tweened<TweenScale>(Obj("IncreaseCoin", page));
		bonus.uibt_CoinLabel = Tweened<TweenColor>(Label("CoinLabel", page).gameObject);
		bonus.uibt_Coin = Tweened<TweenColor>(Add<UISprite>("Coin", page).gameObject);

		// An environment override of the lottery type. The enum name must match, for example
		// DRAWING_METHOD=AdditionalCoins.
		bonus.DrawingMethod = Setting("DRAWING_METHOD", DailyBonusController.LotteryType.AdditionalCoins);
		// Three mappings, each with four coin prizes and chances that add up to one, since 0.4 +
		// 0.3 + 0.2 + 0.1 = 1.0. The first pays 500 to 5000 coins and the third 100 to 1000.
		bonus.bonusAdditionalCoinsMapping = new DailyBonusController.AdditionalCoinsMapping[] {
			new DailyBonusController.AdditionalCoinsMapping { bonusCoins = new int[] { 500, 1000, 2000, 5000 }, bonusCoinsChances = new float[] { 0.4f, 0.3f, 0.2f, 0.1f } },
			new DailyBonusController.AdditionalCoinsMapping { bonusCoins = new int[] { 300, 600, 1200, 3000 }, bonusCoinsChances = new float[] { 0.4f, 0.3f, 0.2f, 0.1f } },
			new DailyBonusController.AdditionalCoinsMapping { bonusCoins = new int[] { 100, 200, 500, 1000 }, bonusCoinsChances = new float[] { 0.4f, 0.3f, 0.2f, 0.1f } },
		};
		// One mapping of multipliers from 0.5 to 4, with the same chances that sum to one.
		bonus.bonusMultiplyCoinsMapping = new DailyBonusController.MultiplyCoinsMapping[] {
			new DailyBonusController.MultiplyCoinsMapping { multiplier = new float[] { 0.5f, 1f, 2f, 4f }, probability = new float[] { 0.4f, 0.3f, 0.2f, 0.1f } },
		};
	}

	// The referral page (code, friend count, reward markers, sharing) and its success popup.
	static void BuildReferral(ReferralController referral, GameObject page, GameObject success)
	{
		referral.uil_referralCode = Label("ReferralCode", page);
		referral.uil_fdNum = Label("FriendCount", page);
		referral.uil_fd_label = Label("FriendLabel", page);
		// Two alternative sets, one for entering a code and one shown after a code has been
		// entered.
		referral.codeEnterSet = Obj("CodeEnterSet", page);
		Label("CodeEnterLabel", referral.codeEnterSet, "Enter a friend's code to get a reward");
		referral.nonCodeEnterSet = Obj("CodeEnteredSet", page);
		Label("CodeEnteredLabel", referral.nonCodeEnterSet, "Code entered. Thank you!");
		// The reward list is a draggable panel; the reached markers are its children.
		referral.panel = Add<UIDraggablePanel>("RewardList", page);
		// Five rewards at rising friend counts: 1, 3, 5, 10 and 20.
		referral.rewards = new ReferralRewardInfo[] {
			new ReferralRewardInfo { reward = ReferralReward.Coin_500, friends = 1 },
			new ReferralRewardInfo { reward = ReferralReward.Gem_1, friends = 3 },
			new ReferralRewardInfo { reward = ReferralReward.cha_cos_1, friends = 5 },
			new ReferralRewardInfo { reward = ReferralReward.Coin_1000, friends = 10 },
			new ReferralRewardInfo { reward = ReferralReward.Gem_5, friends = 20 },
		};
		// One marker per reward, RewardReached1 to RewardReached5, sized from the rewards array so
		// the two stay the same length.
		referral.rewardStatus = new GameObject[referral.rewards.Length];
		for (int i = 0; i < referral.rewards.Length; i++)
			referral.rewardStatus[i] = Obj("RewardReached" + (i + 1), referral.panel.gameObject);
		// The share button calls shareFB on the referral controller.
		Message("ShareFB", page, referral, "shareFB");
		Button(Gui.RemoveView, page);

		// The success popup's icon, amount and label are all filled by the referral controller.
		referral.uis_reward_icon = Add<UISprite>("RewardIcon", success);
		referral.uis_reward_amounts = Label("RewardAmount", success);
		referral.uis_reward_label = Label("RewardLabel", success);
		Button(Gui.RemoveView, success);
	}

	// The character shop: its UI and preview roots (shown by the shop itself), the walkthrough,
	// a preview model and camera focus points per character, and the upgrade panel.
	static void BuildShop(CharacterShopController shop, GameController game, CameraController cameraController, InputController input)
	{
		shop.gameController = game;
		shop.cameraController = cameraController;
		shop.ui_Camera = Add<Camera>("CharacterStoreCamera", shop.gameObject);
		// The shop's camera and its UICamera detector both start disabled.
		shop.ui_Camera.enabled = false;
		shop.ui_CameraDetector = shop.ui_Camera.gameObject.AddComponent<UICamera>();
		shop.ui_CameraDetector.enabled = false;
		// The input controller is given the same shop camera.
		input.CharStoreCamera = shop.ui_Camera;
		shop.tutor_Cam = Add<Camera>("TutorCamera", shop.gameObject);
		shop.tutor_Cam.enabled = false;
		// Clone gives the shop its own array, so changing the preview order leaves Characters
		// alone.
		shop.previewOrder = (string[])Characters.Clone();
		shop.autoPlayRandomIdleAnimations = true;
		shop.showLockedSkills = true;

		shop.root_objects = Obj("CharacterStoreObjects", shop.gameObject);
		shop.storeCharacterData = new CharacterShopController.CharacterData[Characters.Length];
		for (int i = 0; i < Characters.Length; i++) {
			// Each preview is a full character, with pieces and skill, under the shop's object
			// root.
			PlayerController preview = Character(Characters[i], Skills[i], shop.root_objects);
			// The rename, for example to "PreviewPuppy_1", keeps name lookups apart from the
			// prefab of the same character.
			preview.name = "Preview" + Characters[i];
			// Each entry pairs a character with its preview and two focus points made under that
			// preview.
			shop.storeCharacterData[i] = new CharacterShopController.CharacterData {
				charType = Characters[i],
				playerController = preview,
				camFocusPoint = Obj("CameraFocus", preview.gameObject).transform,
				camFocusPoint_upgrade = Obj("CameraFocusUpgrade", preview.gameObject).transform,
			};
		}

		GameObject ui = shop.root_UI = Obj("CharacterStoreUI", shop.gameObject);
		Button(Gui.BackMenuFromCharacterStore, ui);
		// The Go button is kept by the shop.
		shop.goBtn = Button(Gui.CharStoreToStart, ui);
		Button(Gui.IAP, ui);
		Button(Gui.Poke, ui);
		shop.uiLabel_CharcterPage = Label("CharacterPage", ui);

		// The next and previous buttons call the shop's switch methods. Each has its own sprite
		// and box collider, which the shop keeps.
		GameObject next = Message("NextCharacter", ui, shop, "switchToNextCharacter");
		shop.nextBtn = next.AddComponent<UISlicedSprite>();
		shop.nextBtnColl = next.AddComponent<BoxCollider>();
		GameObject previous = Message("PreviousCharacter", ui, shop, "switchToPreviousCharacter");
		shop.previousBtn = previous.AddComponent<UISlicedSprite>();
		shop.previousBtnColl = previous.AddComponent<BoxCollider>();

		// The buy button carries cost and IAP price labels and both currency icons.
		StoreCharacter buy = Audio<StoreCharacter>("BuyCharacter", ui);
		buy.costLabel = Label("BuyCharacterCost", buy.gameObject);
		buy.iapLabel = Label("BuyCharacterPrice", buy.gameObject);
		buy.uis_coinIcon = Add<UISprite>("BuyCharacterCoinIcon", buy.gameObject);
		buy.uis_gemIcon = Add<UISprite>("BuyCharacterGemIcon", buy.gameObject);
		shop.storeCharacter = buy;
		IAPBtn freeCoins = Audio<IAPBtn>("FreeCoins", ui);
		freeCoins.iapType = IAPBtn.IAPType.FreeCoinsFromCharStore;
		shop.freeCoinsBtn = freeCoins.gameObject;
		// The invite button is kept on the shop.
		shop.inviteBtn = Add<StoreInviteBtn>("Invite", ui);

		shop.uis_lockCharacter = Add<UISlicedSprite>("LockCharacter", ui);
		// The all-skills and magnet markers are the labels' own objects.
		shop.go_lockAllSkills = Label("LockAllSkills", ui, "All skills max").gameObject;
		shop.go_lockMagnet = Label("LockMagnet", ui, "Magnet").gameObject;
		// The label is made under a new "LockHelm" object, and .transform.parent.gameObject
		// returns that holder, so go_lockHelm is "LockHelm" with "LockHelmLevel" inside.
		shop.go_lockHelm = Label("LockHelmLevel", Obj("LockHelm", ui)).transform.parent.gameObject;
		shop.go_lockBoots = Label("LockBootsLevel", Obj("LockBoots", ui)).transform.parent.gameObject;
		shop.go_lockShield = Label("LockShieldLevel", Obj("LockShield", ui)).transform.parent.gameObject;

		// The upgrade button opens the panel: of its two button tweens, the one the shop leaves
		// enabled plays on a click, showing the panel or hiding it at the end. upGradeBtn is the
		// mark shown only for an unlocked character; a locked one greys the button.
		GameObject panel = Obj("UpgradePanel", ui, false);
		// The panel's bare TweenColor is the tween that both UIButtonTweens target.
		Tween(panel);
		GameObject upgradeObj = Obj("Upgrade", ui);
		upgradeObj.AddComponent<AudioSource>();
		UIButtonTween display = upgradeObj.AddComponent<UIButtonTween>();
		display.tweenTarget = panel;
		// EnableThenPlay lets a click play the tween even though the panel starts inactive.
		display.ifDisabledOnPlay = AnimationOrTween.EnableCondition.EnableThenPlay;
		UIButtonTween hide = upgradeObj.AddComponent<UIButtonTween>();
		hide.tweenTarget = panel;
		// After the forward play, the hide tween disables the panel again.
		hide.disableWhenFinished = AnimationOrTween.DisableCondition.DisableAfterForward;
		CharacterStoreUpgradeBtn upgrade = upgradeObj.AddComponent<CharacterStoreUpgradeBtn>();
		upgrade.uiBtnTween_DisplayUpgrade = display;
		upgrade.uiBtnTween_HideUpgrade = hide;
		shop.characterStoreUpgradeBtn = upgrade;
		// UpgradeReady is a child of the upgrade object, and the shop keeps it.
		shop.upGradeBtn = Obj("UpgradeReady", upgradeObj);
		shop.uiLabel_upgrade = Label("UpgradeLabel", upgradeObj, "Upgrade");
		shop.uis_upgrade = Add<UISlicedSprite>("UpgradeIcon", upgradeObj);
		// Three rows, for helmet, boots and shield, in this order in upgradeBtnController.
		var pieces = new[] { UpgradeBtnController.UtilityType.Helmet, UpgradeBtnController.UtilityType.Boots, UpgradeBtnController.UtilityType.Shield };
		shop.upgradeBtnController = new UpgradeBtnController[pieces.Length];
		for (int i = 0; i < pieces.Length; i++) {
			UpgradeBtnController row = Add<UpgradeBtnController>(pieces[i] + "Row", panel);
			row.utilityType = pieces[i];
			row.uiLabel_Level = Label(pieces[i] + "Level", row.gameObject);
			row.uiLabel_Price = Label(pieces[i] + "Price", row.gameObject);
			row.uis_coinIcon = Add<UISprite>(pieces[i] + "CoinIcon", row.gameObject);
			row.uis_gemIcon = Add<UISprite>(pieces[i] + "GemIcon", row.gameObject);
			row.go_Equiped = Label(pieces[i] + "Equipped", row.gameObject, "Equipped").gameObject;
			// Each row has upgrade and equip buttons, named for example "UpgradeHelmet" and
			// "EquipHelmet", which call the row's own methods.
			Message("Upgrade" + pieces[i], row.gameObject, row, "clickedUpgrade");
			Message("Equip" + pieces[i], row.gameObject, row, "clickedEquip");
			shop.upgradeBtnController[i] = row;
		}

		// The first visit's walkthrough: three pages, the first one moving a shadow.
		GameObject tutor = shop.tutor_UI = Obj("CharacterStoreTutorial", shop.gameObject);
		// The next button of the walkthrough has an AudioSource, as Audio gives it.
		Audio<CharacterStoreTutorBtn>("TutorNext", tutor);
		// The shadow object starts inactive, with its tween disabled.
		shop.tt_shadowPage = Obj("TutorShadow", tutor, false).AddComponent<TweenTransform>();
		shop.tt_shadowPage.enabled = false;
		string[] pages = { "Swipe to see the other characters.", "Buy a character or upgrade its helmet, boots and shield.", "Tap Go to run with it!" };
		shop.characterStoreTutorData = new CharacterShopController.CharacterStoreTutorData[pages.Length];
		for (int i = 0; i < pages.Length; i++) {
			// Each page is a label object that starts hidden.
			GameObject page = Label("TutorPage" + (i + 1), tutor, pages[i]).gameObject;
			page.SetActive(false);
			shop.characterStoreTutorData[i] = new CharacterShopController.CharacterStoreTutorData { characterTutorPage = page };
		}
		// Only the first page has shadow start and end points; the other pages leave them unset.
		shop.characterStoreTutorData[0].characterShadowStart = Obj("ShadowStart", tutor).transform;
		shop.characterStoreTutorData[0].characterShadowEnd = Obj("ShadowEnd", tutor).transform;

		// Hidden before the root is activated, so the shop's roots and walkthrough stay off until
		// the shop shows them.
		shop.root_objects.SetActive(false);
		shop.root_UI.SetActive(false);
		tutor.SetActive(false);
	}
}
