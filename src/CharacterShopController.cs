/*
 * Drives the character shop. Awake builds a lookup from character type to its scene data, and the
 * class then reacts to game-state, purchase, upgrade, referral and input events by switching the
 * previewed character and refreshing the page. switchCharacter is the hub: it records the selected
 * type, swaps the active PlayerController and calls updateShopPageInfo, which refreshes the price
 * buttons, page arrows, page text, lock icons, upgrade button and camera, in that order. The
 * selected type and the upgrade-panel flag are read by nearly every method. Two back-from-purchase
 * flags carry state across the shop closing and reopening for a purchase dialog. Entering the
 * characterStore state opens the shop, leaving it closes the shop, and a first visit runs a paged
 * walkthrough that blocks swipes until it ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterShopController : MonoBehaviour {
	public static CharacterShopController.UpgradePanelStateEventHandler OnUpgradePanelStateChanged;
	
	public GameController gameController;
	public CameraController cameraController;
	public GameObject root_UI;
	public GameObject root_objects;
	public GameObject tutor_UI;
	public Camera tutor_Cam;
	/// <summary>
	/// Character types in page order. The page position, arrow states and next/previous wrap-around
	/// all come from indexes into this array. A type with no storeCharacterData entry makes
	/// switchCharacter log a warning and fall back to the owned character.
	/// </summary>
	public string[] previewOrder;
	public CharacterShopController.CharacterData[] storeCharacterData;
	public CharacterShopController.CharacterStoreTutorData[] characterStoreTutorData;
	/// <summary>
	/// Filled in Awake, keyed by charType. A later entry with the same charType replaces an earlier
	/// one.
	/// </summary>
	private Dictionary<string,CharacterShopController.CharacterData> _characterData;
	private PlayerController _playerController;
	/// <summary>
	/// The character currently shown, which may be locked. PlayerData.currentCharacter only follows
	/// it when the character is unlocked or has just been bought.
	/// </summary>
	private string _currentSelectedCharType;
	public bool autoPlayRandomIdleAnimations;
	public StoreCharacter storeCharacter;
	public GameObject freeCoinsBtn;
	public StoreInviteBtn inviteBtn;
	public UILabel uiLabel_CharcterPage;
	public UILabel uiLabel_upgrade;
	public UISlicedSprite uis_upgrade;
	public UISlicedSprite uis_lockCharacter;
	public UpgradeBtnController[] upgradeBtnController;
	public CharacterStoreUpgradeBtn characterStoreUpgradeBtn;
	public UISlicedSprite nextBtn;
	public UISlicedSprite previousBtn;
	public BoxCollider nextBtnColl;
	public BoxCollider previousBtnColl;
	public GameObject upGradeBtn;
	public GameObject goBtn;
	/// <summary>
	/// Tracks whether the upgrade panel is open. enableUpgradePanel forces it to false for a locked
	/// character, and updateCameraMode picks the camera focus from it.
	/// </summary>
	private bool _isInUpgradePanel;
	public Camera ui_Camera;
	public UICamera ui_CameraDetector;
	public bool showLockedSkills;
	public GameObject go_lockAllSkills;
	public GameObject go_lockMagnet;
	public GameObject go_lockHelm;
	public GameObject go_lockBoots;
	public GameObject go_lockShield;
	/// <summary>
	/// Set when a purchase dialog opens from the shop. On the next enableShop(true), the shop then
	/// reopens on the same character, and on the upgrade panel if that was open, instead of
	/// PlayerData.currentCharacter. enableShop clears both flags afterwards.
	/// </summary>
	private bool _isBackFromPurchasePage;
	private bool _isBackFromPurchaseWithUpgradePage;
	public bool inTutorial;
	private int _currentTutorPage;
	public TweenTransform tt_shadowPage;
	private static CharacterShopController _instance;
	/// <summary>
	/// Grey tint for the upgrade label and sprite while the shown character is locked;
	/// _unlockedColor is full white.
	/// </summary>
	private Color _lockedColor = new Color(0.5f,0.5f,0.5f,1.0f);
	private Color _unlockedColor = new Color(1.0f,1.0f,1.0f,1.0f);
	
	[ContextMenu("HardCodePreviewOrder")]
	public void SpecialOrder_Xmas ()
	{
		// Grows previewOrder by one slot, writes "Puppy_Cos_8" at index 19, then copies the old
		// entries into indexes 0 to Length-1. With 19 old entries, the new name ends up last, on
		// page 20 of 20.
		string[] newList = new string[previewOrder.Length + 1];
		newList[19] = "Puppy_Cos_8";
		for (int i = 0; i<= previewOrder.Length-1; i++)
		{
			newList[i] = previewOrder[i];
		}
		previewOrder = newList;
	}
	
	/// <summary>
	/// Returns null, after logging an error, if no instance has run Awake yet.
	/// </summary>
	public static CharacterShopController GetInstance ()
	{
		if (_instance == null) {
			Debug.LogError ("CharacterShopController uninitialized");
		}
		return _instance;
	}
	
	private void Awake ()
	{
		// The instance and the lookup are set before the listeners are added, so every event
		// handler finds them. The special order is also applied here, before any switchCharacter
		// call reads previewOrder.
		CharacterShopController._instance = this;
		_characterData = new Dictionary<string, CharacterShopController.CharacterData> ();
		for (int i = 0; i < storeCharacterData.Length; i++) {
			CharacterShopController.CharacterData characterData = storeCharacterData [i];
			_characterData [characterData.charType] = characterData;
		}
		if (GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().hasXmasOrder){
			SpecialOrder_Xmas();		
		}
		addListeners ();
	}
	
	private void OnDestroy ()
	{
		removeListeners ();
	}
	
	private void addListeners ()
	{
		PurchaseController.OnCharUpgraded += new System.Action<UpgradeBtnController.UtilityType>(this.onUtilUpgraded);
		UpgradeBtnController.OnUtilEquiped += new System.Action<UpgradeBtnController.UtilityType, bool>(this.onUtilEquiped);
		StoreCharacter.OnPurchasedChar += new System.Action(this.onPurchasedChar);
		PurchaseController.OnReadyPurchaseChar += new System.Action(this.onReadyPurchaseChar);
		GameController.OnInPurchaseDialog += new System.Action<GameController.gameState>(this.onInPurchaseDialog);
		GameController.OnInPurchaseDialogFromCharStore += new System.Action(this.onInPurchaseDialogFromStore);
		GameController.OnGameStateChanged += new System.Action<GameController.gameState, GameController.gameState>(this.onGameStateChanged);
		GameController.OnGameInit += new System.Action(this.onGameInit);
		InputController.InputEvent += new InputController.InputEventHandler(this.inputEvent);
		// The referral handler is only attached when a ReferralController instance exists.
		// removeListeners checks the same way, and removing a handler that was never added does
		// nothing.
		if (ReferralController.GetInstance()) {
			ReferralController.OnReferralSuccess += new System.Action<ReferralReward>(this.receiveReferralReward);
		}
		PuppyRestoreController.OnPuppiesRestored += new System.Action(this.onPuppiesRestored);
	}
	
	private void removeListeners ()
	{
		// Each removal builds a new delegate. C# delegates compare equal by target and method, so
		// these lines undo the matching += lines.
		PurchaseController.OnCharUpgraded -= new System.Action<UpgradeBtnController.UtilityType>(this.onUtilUpgraded);
		UpgradeBtnController.OnUtilEquiped -= new System.Action<UpgradeBtnController.UtilityType, bool>(this.onUtilEquiped);
		StoreCharacter.OnPurchasedChar -= new System.Action(this.onPurchasedChar);
		PurchaseController.OnReadyPurchaseChar -= new System.Action(this.onReadyPurchaseChar);
		GameController.OnInPurchaseDialog -= new System.Action<GameController.gameState>(this.onInPurchaseDialog);
		GameController.OnInPurchaseDialogFromCharStore -= new System.Action(this.onInPurchaseDialogFromStore);
		GameController.OnGameStateChanged -= new System.Action<GameController.gameState, GameController.gameState>(this.onGameStateChanged);
		GameController.OnGameInit -= new System.Action(this.onGameInit);
		InputController.InputEvent -= new InputController.InputEventHandler(this.inputEvent);
		if (ReferralController.GetInstance()) {
			ReferralController.OnReferralSuccess -= new System.Action<ReferralReward>(this.receiveReferralReward);
		}
		PuppyRestoreController.OnPuppiesRestored -= new System.Action(this.onPuppiesRestored);
	}
	
	private void onGameInit ()
	{
		// Shows the saved current character when the game starts.
		this.switchCharacter (PlayerData.currentCharacter);
		this.updateShopPageInfo ();
	}
	
	private void onPuppiesRestored ()
	{
		this.updateShopPageInfo ();
	}
	
	private void onGameStateChanged (GameController.gameState oldState, GameController.gameState newState)
	{
		// Only transitions into or out of characterStore matter. Staying in the store, or moving
		// between other states, does nothing.
		if (oldState != GameController.gameState.characterStore && newState == GameController.gameState.characterStore) {
			this.enableShop (true);
			this.toNormalMode ();
		} else if (oldState == GameController.gameState.characterStore && newState != GameController.gameState.characterStore) {
			this.enableShop (false);
		}
	}
	
	private void onUtilUpgraded (UpgradeBtnController.UtilityType utilityType)
	{
		// Utility events are ignored outside the store state. An upgrade always equips the piece.
		if (this.gameController.currentGameState == GameController.gameState.characterStore) {
			this.enableUtil (utilityType, true);
		}
	}
	
	private void onUtilEquiped (UpgradeBtnController.UtilityType utilityType, bool isEquiped)
	{
		if (this.gameController.currentGameState == GameController.gameState.characterStore) {
			this.enableUtil (utilityType, isEquiped);
		}
	}
	
	private void OnApplicationPause (bool paused)
	{
	}
	
	private void onReadyPurchaseChar ()
	{
		// Makes the next shop opening keep the selected character instead of jumping back to
		// PlayerData.currentCharacter.
		this._isBackFromPurchasePage = true;
	}
	
	/// <summary>
	/// Runs after StoreCharacter raises OnPurchasedChar. The selected character becomes current,
	/// and its skill grants utility levels: AllMax sets helmet, boots and shield to 5, BootsMax
	/// sets boots to 5, Helm2 sets the helmet to 2. Skills not listed leave the levels untouched.
	/// </summary>
	private void onPurchasedChar ()
	{
		Debug.Log ("current selected Char Type after purchase: " + this._currentSelectedCharType);
		PlayerData.currentCharacter = this._currentSelectedCharType;
		switch (this._characterData [this._currentSelectedCharType].playerController.skill) {
		case PlayerSkill.AllMax:
			PlayerData.utilsHelmet = 5;
			PlayerData.utilsBoots = 5;
			PlayerData.utilsShield = 5;
			break;
		case PlayerSkill.BootsMax:
			PlayerData.utilsBoots = 5;
			break;
		case PlayerSkill.HelmMax:
			PlayerData.utilsHelmet = 5;
			break;
		case PlayerSkill.ShieldMax:
			PlayerData.utilsShield = 5;
			break;
		case PlayerSkill.Boots2:
			PlayerData.utilsBoots = 2;
			break;
		case PlayerSkill.Helm2:
			PlayerData.utilsHelmet = 2;
			break;
		case PlayerSkill.Shield2:
			PlayerData.utilsShield = 2;
			break;
		}
		Debug.Log ("Player data using current Charactor: " + PlayerData.currentCharacter);
		// Plays an activation clip once and queues the idle set after it, the same pair enableUtil
		// uses.
		this._playerController.playRandomAnimation (this._playerController.clipsActivated, -1f);
		this._playerController.playRandomAnimationQueued (this._playerController.clipsIdle);
		this.updateShopPageInfo ();
	}
	
	private void onInPurchaseDialog (GameController.gameState gs)
	{
		// Only dialogs opened from the characterStore state count. The upgrade-panel state is
		// saved so enableShop can reopen the panel.
		if (gs == GameController.gameState.characterStore) {
			Debug.Log ("On purchase dialog");
			this._isBackFromPurchasePage = true;
			this._isBackFromPurchaseWithUpgradePage = this._isInUpgradePanel;
		}
	}
	
	private void onInPurchaseDialogFromStore ()
	{
		Debug.Log ("On purchase dialog from store");
		this._isBackFromPurchasePage = true;
		this._isBackFromPurchaseWithUpgradePage = this._isInUpgradePanel;
	}
	
	/// <summary>
	/// Writes the equipped flag to PlayerData and shows or hides the piece on the current model. A
	/// utility type not listed falls through the switch, but enabling still plays the activation
	/// animation.
	/// </summary>
	private void enableUtil (UpgradeBtnController.UtilityType utilityType, bool enable)
	{
		switch (utilityType) {
		case UpgradeBtnController.UtilityType.Helmet:
			PlayerData.isUtilsHelmetEquipied = enable;
			this._playerController.enableHelmet (enable);
			break;
		case UpgradeBtnController.UtilityType.Boots:
			PlayerData.isUtilsBootsEquipied = enable;
			this._playerController.enableBoots (enable);
			break;
		case UpgradeBtnController.UtilityType.Shield:
			PlayerData.isUtilsShieldEquipied = enable;
			this._playerController.enableShield (enable);
			break;
		}
		if (enable) {
			this._playerController.playRandomAnimation (this._playerController.clipsActivated, -1f);
			this._playerController.playRandomAnimationQueued (this._playerController.clipsIdle);
		}
	}
	
	public void playCharacterRandomIdle ()
	{
		// Only an unlocked character that is not already playing an alternate idle gets a random
		// idle, so locked previews stay still.
		if (PlayerData.getCharacterUnlocked (this._playerController.playerCharacter) && this._playerController.isNotPlayingAlternateIdleAnimations ()) {
			this._playerController.playRandomIdleAnimation ();
		}
	}
	
	/// <summary>
	/// Finds the selected type in previewOrder and moves one page forward, wrapping from the last
	/// page to the first. With 5 entries and the selection at index 4, it goes to index 0. If the
	/// type is not in the list, nothing happens.
	/// </summary>
	public void switchToNextCharacter ()
	{
		for (int i = 0; i < this.previewOrder.Length; i++) {
			if (this._currentSelectedCharType == this.previewOrder [i]) {
				if (i == this.previewOrder.Length - 1) {
					this.switchCharacter (this.previewOrder [0]);
				} else {
					this.switchCharacter (this.previewOrder [i + 1]);
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Moves one page back, wrapping from index 0 to the last entry. If the type is not in the
	/// list, nothing happens.
	/// </summary>
	public void switchToPreviousCharacter ()
	{
		for (int i = 0; i < this.previewOrder.Length; i++) {
			if (this._currentSelectedCharType == this.previewOrder [i]) {
				if (i == 0) {
					this.switchCharacter (this.previewOrder [this.previewOrder.Length - 1]);
				} else {
					this.switchCharacter (this.previewOrder [i - 1]);
				}
				break;
			}
		}
	}
	
	public void toUpgradeMode ()
	{
		// The dictionary indexer throws if the selected type has no entry in _characterData;
		// toNormalMode has the same requirement.
		this.cameraController.targetTransform = this._characterData [this._currentSelectedCharType].camFocusPoint_upgrade;
		this.cameraController.camMode = CameraController.cameraMode.characterStore_upgrade;
	}
	
	public void toNormalMode ()
	{
		this.cameraController.targetTransform = this._characterData [this._currentSelectedCharType].camFocusPoint;
		this.cameraController.camMode = CameraController.cameraMode.characterStore;
	}
	
	public void enableShop (bool enable)
	{
		if (enable) {
			// Cancels a pending closeShop, so a shop reopened within a second is not hidden by the
			// earlier close. The Go button shows only while restarting, though updateCharPrice may
			// override it later in this call.
			base.CancelInvoke ("closeShop");
			this.ui_Camera.enabled = true;
			this.ui_CameraDetector.enabled = true;
			this.root_objects.SetActive (true);
			this.root_UI.SetActive (true);
			this.goBtn.SetActive (this.gameController.isRestartingGame);

			// Normally opens on the saved character. After a purchase dialog, it opens on the
			// character selected before the dialog.
			if (!this._isBackFromPurchasePage) {
				Debug.Log ("current character: " + PlayerData.currentCharacter);
				this.switchCharacter (PlayerData.currentCharacter);
			} else {
				this.switchCharacter (this._currentSelectedCharType);
			}
			// A first visit opens the upgrade panel and starts the walkthrough from page 0.
			if (PlayerData.isFirstTimeInCharStore) {
				this.displayUpgradeWhenLogin ();
				this._currentTutorPage = 0;
				base.StartCoroutine ("startTutorial");
			} else if (this._isBackFromPurchaseWithUpgradePage) {
				this.displayUpgradeWhenLogin ();
			}
			// Both flags are cleared last, so they affect only one opening.
			this._isBackFromPurchasePage = false;
			this._isBackFromPurchaseWithUpgradePage = false;
		} else {
			// Stops a running walkthrough and closes the upgrade panel. UI input is turned off at
			// once, and the roots are deactivated 1 second later by closeShop, which the next
			// opening can cancel.
			if (PlayerData.isFirstTimeInCharStore) {
				base.StopCoroutine ("startTutorial");
				this.tutor_UI.SetActive (false);
				this.tutor_Cam.enabled = false;
			}
			this.resetUpgrade ();
			this.ui_Camera.enabled = false;
			this.ui_CameraDetector.enabled = false;
			base.Invoke ("closeShop", 1f);
		}
	}
	
	private void closeShop ()
	{
		this.root_objects.SetActive (false);
		this.root_UI.SetActive (false);
	}
	
	private void resetUpgrade ()
	{
		// Plays the hide tween before enableUpgradePanel(false) swaps the tween enables, so the
		// panel animates out. Does nothing when the panel is already closed.
		if (this._isInUpgradePanel) {
			this.characterStoreUpgradeBtn.uiBtnTween_HideUpgrade.Play (true);
			this.enableUpgradePanel (false);
		}
	}
	
	private void displayUpgradeWhenLogin ()
	{
		// The flag is set first. For a locked character, enableUpgradePanel clears it again and
		// shuts the panel, yet the camera still moves to the upgrade focus.
		this._isInUpgradePanel = true;
		this.characterStoreUpgradeBtn.uiBtnTween_DisplayUpgrade.Play (true);
		this.enableUpgradePanel (true);
		this.toUpgradeMode ();
	}
	
	public void receiveReferralReward (ReferralReward rr)
	{
		// A reward for one of the four Puppy_Cos characters makes that character current only if
		// it is the one on screen. The page is refreshed for every reward, so the price and lock
		// displays update.
		switch (rr) {
			case ReferralReward.cha_cos_1:
				if (this._currentSelectedCharType == "Puppy_Cos_1") {
					PlayerData.currentCharacter = this._currentSelectedCharType;
				}
				break;
			case ReferralReward.cha_cos_2:
				if (this._currentSelectedCharType == "Puppy_Cos_2") {
					PlayerData.currentCharacter = this._currentSelectedCharType;
				}
				break;
			case ReferralReward.cha_cos_3:
				if (this._currentSelectedCharType == "Puppy_Cos_3") {
					PlayerData.currentCharacter = this._currentSelectedCharType;
				}
				break;
			case ReferralReward.cha_cos_4:
				if (this._currentSelectedCharType == "Puppy_Cos_4") {
					PlayerData.currentCharacter = this._currentSelectedCharType;
				}
				break;
			default:
				break;
		}
		this.updateShopPageInfo ();
	}
	
	private void updateShopPageInfo ()
	{
		this.updateCharPrice ();
		this.updateNextPreviousPageBtn ();
		this.updateCurrentPageDisplayText ();
		this.updateLockCharacterIcon ();
		// initStoreUpgradeBtn can change _isInUpgradePanel, so updateCameraMode has to run after
		// it.
		this.initStoreUpgradeBtn ();
		this.updateCameraMode ();
	}
	
	private void updateCharPrice ()
	{
		this.storeCharacter.updatePriceBtn (this._currentSelectedCharType);
		if (this.inviteBtn != null) {
			this.inviteBtn.updatePriceBtn (this._currentSelectedCharType);
		}
		if (this.freeCoinsBtn != null) {
			// Characters bought with friend invites hide the free-coins button, and show Go only
			// once unlocked. Other currencies always show both buttons. Without a free-coins
			// button, Go is left as it was.
			if (GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(this._currentSelectedCharType) == CurrencyType.Friends) {
				this.freeCoinsBtn.SetActive (false);
				if (PlayerData.getCharacterUnlocked (this._currentSelectedCharType)) {
					this.goBtn.SetActive (true);
				} else {
					this.goBtn.SetActive (false);
				}
			} else {
				this.freeCoinsBtn.SetActive (true);	
				this.goBtn.SetActive (true);			
			}
		}
	}
	
	private void updateCharUpgradeItem ()
	{
		for (int i = 0; i < this.upgradeBtnController.Length; i++) {
			this.upgradeBtnController [i].initUpgradeBtn ();
		}
	}
	
	private void enableUpgradePanel (bool open)
	{
		// For a locked character the panel is always forced shut, whatever open says: both tweens are
		// disabled, the hide tween is played and the flag is cleared.
		if (!PlayerData.getCharacterUnlocked (this._currentSelectedCharType)) {
			this._isInUpgradePanel = false;
			this.characterStoreUpgradeBtn.uiBtnTween_DisplayUpgrade.enabled = false;
			this.characterStoreUpgradeBtn.uiBtnTween_HideUpgrade.enabled = false;
			this.characterStoreUpgradeBtn.uiBtnTween_HideUpgrade.Play (true);
			this.characterStoreUpgradeBtn.uiBtnTween_HideUpgrade.callWhenFinished = "updateCharStoreInputRect";
			this.characterStoreUpgradeBtn.uiBtnTween_HideUpgrade.eventReceiver = InputController.GetInstance().gameObject;
			return;
		}
		// Otherwise, open sets the flag and enables only the tween that animates the opposite change,
		// so the next press reverses the current state.
		if (open) {
			this._isInUpgradePanel = true;
			// The upgrade buttons are refreshed before the panel becomes visible.
			this.updateCharUpgradeItem ();
			this.characterStoreUpgradeBtn.uiBtnTween_DisplayUpgrade.enabled = false;
			this.characterStoreUpgradeBtn.uiBtnTween_HideUpgrade.enabled = true;
		} else {
			this._isInUpgradePanel = false;
			this.characterStoreUpgradeBtn.uiBtnTween_DisplayUpgrade.enabled = true;
			this.characterStoreUpgradeBtn.uiBtnTween_HideUpgrade.enabled = false;
		}
		// On every path, the hide tween's finish callback calls updateCharStoreInputRect on the
		// InputController object.
		this.characterStoreUpgradeBtn.uiBtnTween_HideUpgrade.callWhenFinished = "updateCharStoreInputRect";
		this.characterStoreUpgradeBtn.uiBtnTween_HideUpgrade.eventReceiver = InputController.GetInstance().gameObject;
	}
	
	public void toggleUpgradePanel ()
	{
		// Called from CharacterStoreUpgradeBtn. Flips the panel state, then moves the camera to
		// match.
		this.enableUpgradePanel (!this._isInUpgradePanel);
		this.updateCameraMode ();
	}
	
	private void updateCameraMode ()
	{
		if (this._isInUpgradePanel) {
			this.toUpgradeMode ();
		} else {
			this.toNormalMode ();
		}
	}
	
	private void initStoreUpgradeBtn ()
	{
		// An unlocked character gets a visible, clickable, white button, and its panel state is
		// re-applied as it was. A locked character gets a hidden, greyed button, and an open panel
		// is animated shut; a closed panel still passes through enableUpgradePanel, which resets
		// the tweens to the shut state.
		this.upGradeBtn.SetActive (PlayerData.getCharacterUnlocked (this._currentSelectedCharType));
		if (PlayerData.getCharacterUnlocked (this._currentSelectedCharType)) {
			this.characterStoreUpgradeBtn.canClick = true;
			this.uiLabel_upgrade.color = this._unlockedColor;
			this.uis_upgrade.color = this._unlockedColor;
			this.enableUpgradePanel (this._isInUpgradePanel);
		} else {
			this.characterStoreUpgradeBtn.canClick = false;
			this.uiLabel_upgrade.color = this._lockedColor;
			this.uis_upgrade.color = this._lockedColor;
			if (this._isInUpgradePanel) {
				this.characterStoreUpgradeBtn.uiBtnTween_HideUpgrade.Play (true);
				this.enableUpgradePanel (false);
			} else {
				this.enableUpgradePanel (this._isInUpgradePanel);
			}
		}
	}
	
	private void updateLockCharacterIcon ()
	{
		// Clears the markers, then, for a locked character only, shows the one matching its skill
		// and sets the level text on the boots, helm and shield markers.
		this.uis_lockCharacter.gameObject.SetActive (false);
		this.go_lockAllSkills.SetActive (false);
		this.go_lockBoots.SetActive (false);
		this.go_lockHelm.SetActive (false);
		this.go_lockShield.SetActive (false);
		this.go_lockMagnet.SetActive (false);
		if (!PlayerData.getCharacterUnlocked (this._currentSelectedCharType)) {
			switch (this._characterData [this._currentSelectedCharType].playerController.skill) {
			case PlayerSkill.AllMax:
				this.go_lockAllSkills.SetActive (true);
				break;
			case PlayerSkill.BootsMax:
				this.go_lockBoots.SetActive (true);
				this.go_lockBoots.GetComponentInChildren<UILabel> ().text = "Max Lv";
				break;
			case PlayerSkill.HelmMax:
				this.go_lockHelm.SetActive (true);
				this.go_lockHelm.GetComponentInChildren<UILabel> ().text = "Max Lv";
				break;
			case PlayerSkill.ShieldMax:
				this.go_lockShield.SetActive (true);
				this.go_lockShield.GetComponentInChildren<UILabel> ().text = "Max Lv";
				break;
			case PlayerSkill.Magnet:
				this.go_lockMagnet.SetActive (true);
				break;
			case PlayerSkill.Boots2:
				this.go_lockBoots.SetActive (true);
				this.go_lockBoots.GetComponentInChildren<UILabel> ().text = "Lv 2";
				break;
			case PlayerSkill.Helm2:
				this.go_lockHelm.SetActive (true);
				this.go_lockHelm.GetComponentInChildren<UILabel> ().text = "Lv 2";
				break;
			case PlayerSkill.Shield2:
				this.go_lockShield.SetActive (true);
				this.go_lockShield.GetComponentInChildren<UILabel> ().text = "Lv 2";
				break;
			case PlayerSkill.None:
				this.uis_lockCharacter.gameObject.SetActive (true);
				break;
			}
		}
	}
	
	private void updateNextPreviousPageBtn ()
	{
		// The arrows do not wrap: previous is off on page 0, and next is off on the last page.
		// inputEvent checks these colliders, so swipes stop at the ends too. With 5 characters at
		// index 4, only previous is on. With an unlisted type the position is -1, so both arrows
		// stay on.
		this.previousBtnColl.enabled = (this.previousBtn.enabled = (this.getCurrentCharacterPos () != 0));
		this.nextBtnColl.enabled = (this.nextBtn.enabled = (this.getCurrentCharacterPos () < this.getTotalCharactersInStore () - 1));
	}
	
	private void updateCurrentPageDisplayText ()
	{
		// Shows a 1-based page: index 2 of 5 reads "3/5", and an unlisted type reads "0/5".
		this.uiLabel_CharcterPage.text = (this.getCurrentCharacterPos () + 1).ToString () + "/" + this.getTotalCharactersInStore ().ToString ();
	}
	
	public int getCurrentCharacterPos ()
	{
		for (int i = 0; i < this.previewOrder.Length; i++) {
			if (this._currentSelectedCharType == this.previewOrder [i]) {
				return i;
			}
		}
		return -1;
	}
	
	public int getTotalCharactersInStore ()
	{
		return this.previewOrder.Length;
	}
	
	public string getCurrentPlayerCharacters ()
	{
		return this._currentSelectedCharType;
	}
	
	private void switchCharacter (string charType)
	{
		// An unregistered type falls back to the owned character from the scene settings, or does
		// nothing if that character is not registered either. The recursion only passes a key
		// already checked, so it runs at most once.
		if (!this._characterData.ContainsKey (charType)) {
			Debug.LogWarning ("character not registered to shop: " + charType);
			if (this._characterData.ContainsKey (GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().ownedChar)) {
				this.switchCharacter (GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().ownedChar);
			}
			return;
		}
		// Browsing a locked character leaves PlayerData.currentCharacter unchanged; an unlocked
		// one becomes current at once.
		if (PlayerData.getCharacterUnlocked (charType)) {
			PlayerData.currentCharacter = charType;
		}
		this._currentSelectedCharType = charType;
		this._playerController = this._characterData [charType].playerController;
		this._playerController.autoRandomPlayIdle = this.autoPlayRandomIdleAnimations;
		this._playerController.enableWings (false);
		// Only the current character shows its upgrades. Any other character has its boots, helmet
		// and shield hidden, and wings are always hidden here.
		if (PlayerData.currentCharacter == charType) {
			this._playerController.checkAndEnableUpgrades ();
		} else {
			this._playerController.enableBoots (false);
			this._playerController.enableHelmet (false);
			this._playerController.enableShield (false);
		}
		this._playerController.playRandomAnimation (this._playerController.clipsActivated, -1f);
		this.updateShopPageInfo ();
	}
	
	/// <summary>
	/// Activates the tutorial UI, waits one frame, then shows page _currentTutorPage and enables
	/// the tutorial camera. It is started by name, which lets enableShop stop it by name.
	/// </summary>
	private System.Collections.IEnumerator startTutorial ()
	{
		this.inTutorial = true;
		this.tutor_UI.SetActive (true);
		yield return null;
		this.initTutor ();
		this.tutor_Cam.enabled = true;
	}
	
	private void initTutor ()
	{
		this.activeTutor (this._currentTutorPage);
	}
	
	private void disableTutor ()
	{
		for (int i = 0; i < this.characterStoreTutorData.Length; i++) {
			CharacterShopController.CharacterStoreTutorData characterStoreTutorData = this.characterStoreTutorData [i];
			characterStoreTutorData.characterTutorPage.SetActive (false);
			if (this.tt_shadowPage.gameObject.active) {
				this.tt_shadowPage.gameObject.SetActive (false);
			}
		}
	}
	
	private void activeTutor (int page)
	{
		// Past the last page the walkthrough ends: the UI is hidden, inTutorial is cleared and the
		// first-visit flag is turned off, which also unblocks swipes. With 3 pages, page 3 ends
		// it.
		if (page >= this.characterStoreTutorData.Length) {
			this.tutor_UI.SetActive (false);
			this.inTutorial = false;
			PlayerData.isFirstTimeInCharStore = false;
			return;
		}
		// Only the given page stays active, and its tween, if any, restarts from the beginning.
		for (int i = 0; i < this.characterStoreTutorData.Length; i++) {
			CharacterShopController.CharacterStoreTutorData characterStoreTutorData = this.characterStoreTutorData [i];
			characterStoreTutorData.characterTutorPage.SetActive (i == page);
			if (i == page && characterStoreTutorData.tt_tutor != null) {
				characterStoreTutorData.tt_tutor.Reset ();
				characterStoreTutorData.tt_tutor.Play (true);
			}
		}
		CharacterShopController.CharacterStoreTutorData shownPage = this.characterStoreTutorData [page];
		// A page with a shadow start re-aims the shadow tween from start to end and replays it. A
		// page without one leaves the shadow as it was.
		if (shownPage.characterShadowStart != null) {
			if (!this.tt_shadowPage.gameObject.active) {
				this.tt_shadowPage.gameObject.SetActive (true);
			}
			this.tt_shadowPage.from = shownPage.characterShadowStart;
			this.tt_shadowPage.to = shownPage.characterShadowEnd;
			this.tt_shadowPage.Reset ();
			this.tt_shadowPage.Play (true);
		}
	}
	
	public void clickedTutorNextPage ()
	{
		// Called by CharacterStoreTutorBtn. After the last page, this ends the walkthrough.
		this._currentTutorPage++;
		this.activeTutor (this._currentTutorPage);
	}
	
	public void inputEvent (InputController.inputAction action)
	{
		// Swipes act only in the store state and after the first-visit walkthrough. Swiping right
		// goes to the previous character, and swiping left goes to the next.
		if (this.gameController.currentGameState != GameController.gameState.characterStore) {
			return;
		}
		if (PlayerData.isFirstTimeInCharStore) {
			return;
		}
		switch (action) {
		case InputController.inputAction.swipeRight:
			if (!this.previousBtnColl.enabled) {
				return;
			}
			FlurryController.LogEvent("@ Char Store Previous Page Btn");
			CharacterShopController.GetInstance().switchToPreviousCharacter();
			break;
		case InputController.inputAction.swipeLeft:
			if (!this.nextBtnColl.enabled) {
				return;
			}
			FlurryController.LogEvent("@ Char Store Next Page Btn");
			CharacterShopController.GetInstance().switchToNextCharacter();
			break;
		}
	}
	
	/// <summary>
	/// Inspector entry linking a character type to its model and to two camera targets: the normal
	/// view and the upgrade view.
	/// </summary>
	[System.Serializable]
	public class CharacterData
	{
		public string charType;
		public PlayerController playerController;
		public Transform camFocusPoint;
		public Transform camFocusPoint_upgrade;
	}
	/// <summary>
	/// One walkthrough page, with an optional intro tween and an optional shadow motion from
	/// characterShadowStart to characterShadowEnd.
	/// </summary>
	[System.Serializable]
	public class CharacterStoreTutorData
	{
		public GameObject characterTutorPage;
		public Transform characterShadowStart;
		public Transform characterShadowEnd;
		public TweenTransform tt_tutor;
	}
	public delegate void UpgradePanelStateEventHandler ();
}
