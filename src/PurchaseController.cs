/*
 * Persistent singleton that handles real-money store purchases and in-game spending of coins and
 * gems. On game init it queries product packages and stores localized prices and bundle quantities
 * in PlayerData. A failed query is retried a limited number of times, counted in PlayerPrefs, and
 * OnPriceUpdated is raised afterwards. Purchase, message and restore callbacks from the store feed
 * interpretIAPSucceed, which turns product ids into money or gem events or a character unlock. The
 * try* methods check a balance, deduct the cost, increment PlayerData counters and raise static
 * events; when the balance is too short they raise a "not enough" event and log an analytics event
 * instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Muneris;
using Muneris.VirtualStore;
using Muneris.Takeover;

public class PurchaseController : MonoBehaviour,IMunerisCallback,IProductMessageCallback,IPurchaseStatusCallback ,IVirtualStoreCallback{
	/// <summary>
	/// A plain Action field, not an event, so other code may assign it outright. It is raised both
	/// after an IAP character unlock and after a coin or gem character purchase.
	/// </summary>
	public static System.Action<String> OnFinishPurchaseChar;
	public static event System.Action OnPurchaseLoading;
	public static event System.Action OnPurchaseFinished;
	public static event System.Action OnPurchaseFailed;
	public static event System.Action OnPurchaseCancelled;
	public static event System.Action<int,string> OnMoneyReceived;
	public static event System.Action<int,string> OnGemReceived;
	public static event System.Action OnPurchasedCharNotEnoughCoins;
	public static event System.Action OnReadyPurchaseChar;
	public static event System.Action OnPurchasedCharNotEnoughGems;
	public static event System.Action OnPurchaseStoreNotEnoughCoins;
	public static event System.Action OnPurchasePowerUpNotEnoughCoins;
	public static event System.Action OnPurchaseUpgradeNotEnoughCoins;
	public static event System.Action OnPurchaseStoreNotEnoughGems;
	public static event System.Action OnPurchasePowerUpNotEnoughGems;
	public static event System.Action OnPurchaseUpgradeNotEnoughGems;
	
	public static event Action<StoreUtil.UtilityType> OnUtilUpgraded;
	public static event Action<PowerupsController.PowerupType> OnPowerupUpgraded;
	public static event Action<UpgradeBtnController.UtilityType> OnCharUpgraded;
	public static event Action OnPriceUpdated;


	/// <summary>
	/// Assigned in Awake; it stays null until the first PurchaseController has woken.
	/// </summary>
	private static PurchaseController _Instance;
	
	/// <summary>
	/// Indexed directly by getPackage, so an index outside the array throws
	/// IndexOutOfRangeException.
	/// </summary>
	public int[] purchaseAmount;
	/// <summary>
	/// Coin price charged by tryBuyWinPrize; it can be changed per instance.
	/// </summary>
	public int drawCoinsCost = 500;

	#region  Unity methods
	void Awake() {
		// The found objects include this one, so a count above 1 means another instance already
		// exists. The duplicate destroys its own GameObject and returns before it takes _Instance
		// or registers as a callback. Its OnDestroy still runs removeListeners, and removing a
		// handler that was never added has no effect.
		if (FindObjectsOfType(typeof (PurchaseController)).Length > 1) {
			Debug.LogWarning("More than 1 PurchaseController?");
			DestroyImmediate(this.gameObject);
			return;
		}
		
		_Instance = this;
		// Keeps the instance across scene loads, so its callback registration and its OnGameInit
		// subscription survive scene changes.
		DontDestroyOnLoad(this.gameObject);

		Muneris.Muneris.AddCallback(this);
		
		addListeners ();

	}

	/// <summary>
	/// Unsubscribes from the static GameController event so that event does not keep calling a
	/// destroyed instance.
	/// </summary>
	void OnDestroy() {
		removeListeners ();
	}
	
	void addListeners(){
		GameController.OnGameInit += onGameInit;
	}
	
	void removeListeners(){
		GameController.OnGameInit -= onGameInit;
	}
	
	void onGameInit(){
		if (MunerisController.GetInstance ().enabled) {
			// Resets the retry budget that OnProductPackagesQuery uses whenever the game
			// initializes with Muneris enabled.
			PlayerPrefs.SetInt("ProductPackagesQueryTimes", 2);
			LocalizeIAPPrices ();
		}
	}
	
	/// <summary>
	/// Called again by name through Invoke when a query fails, so renaming this method would
	/// silently stop the retries.
	/// </summary>
	void LocalizeIAPPrices() {
		VirtualStore.QueryProductPackages  (new ProductPackageQuery());
		VirtualStore.QueryProductPackages  (new ProductPackageQuery());
	}
	#endregion
	public static PurchaseController GetInstance() {
		
		return _Instance;
	}
	
	public int getPackage(int packNum) {
		return purchaseAmount[packNum];
	}
	
	/// <summary>
	/// Static, so it goes through MunerisController rather than this instance. Subscribers to
	/// OnPurchaseLoading are notified before the request is made.
	/// </summary>
	public static void PurchaseInAppProduct(string productIndex){
		if(OnPurchaseLoading!=null)
			OnPurchaseLoading();
		
		MunerisController.GetInstance ().RequestPurchase (productIndex);
		
		// The suffix ends in an open quote that is closed here. For example, on iPhone with SKU
		// prefix "sku." and index "p1" the event is: itunesiap: package "sku.p1" selected.
		FlurryController.LogEvent(GetPurchaseFlurryEventSuffix(productIndex)+"\" selected" );
	}
	
	#region IProductMessageCallback implementation

	public void OnProductMessageReceive (ProductMessage productMessage)
	{
		// A delivered product message is what grants coins, gems or characters; the grant happens
		// before the log line.
		interpretIAPSucceed (productMessage);
		LogController.Log ("OnProductMessageReceive: " + productMessage.ToString ());
	}
	
	#endregion

	#region IVirtualStoreCallback implementation

	public void OnProductsQuery (List<Product> products, VirtualStoreException exception)
	{
		if (exception == null) {  
			Debug.Log ("OnProductsQueryComplete");
		} else {
			Debug.Log ("OnProductsQueryFail");
		}
	}
	
	/// <summary>
	/// For each package, a non-empty local price string is stored. If AppStoreInfo is null, "USD "
	/// plus Price is stored instead. If AppStoreInfo exists but its price is null or empty, nothing
	/// is stored and any earlier price stays.
	/// </summary>
	public void OnProductPackagesQuery (List<ProductPackage> productPackages, VirtualStoreException exception)
	{
		Debug.Log ("OnProductPackagesQuery Callback");
		if (exception == null) {
			Debug.Log ("OnProductPackagesQueryComplete");
			foreach (ProductPackage p in productPackages) {
				
				if (p.AppStoreInfo != null) {
					Debug.Log (p.Name + ": " + p.AppStoreInfo.LocalPriceWithCurrency + ".");
				
					if (p.AppStoreInfo.LocalPriceWithCurrency!=null && p.AppStoreInfo.LocalPriceWithCurrency!=string.Empty){
						PlayerData.setPriceById (p.PackageId, p.AppStoreInfo.LocalPriceWithCurrency);
						Debug.Log ("Can Load Price");
					}
				} else {
					Debug.Log ("AppStoreInfo is null");
					PlayerData.setPriceById (p.PackageId, "USD " + p.Price.ToString ());
					Debug.Log ("Cannot Load Price, using Envars price: USD" + p.Price.ToString ());
				}
				foreach (ProductPackageBundle ppb in p.ProductPackageBundles) {
					int q;
					// A null Quantity counts as 0, and only positive quantities are written. When
					// several bundles are positive, the last one written is the one that remains
					// for the package.
					q = ppb.Quantity ?? 0;
					Debug.Log ("Quantity" + (ppb.Quantity == null ? "(null)" : string.Empty) + ": " + q);
					if (q > 0) {
						PlayerData.setQuantityById (p.PackageId, q);
					}
				}
			}
		} else {
			Debug.Log ("OnProductPackagesQueryFail");
			
			// Each failed callback spends one retry while the counter is above 0, defaulting to 2,
			// and schedules a new query 3 seconds later. It returns early so OnPriceUpdated is not
			// raised yet.
			if (PlayerPrefs.GetInt("ProductPackagesQueryTimes",2) > 0){
				PlayerPrefs.SetInt("ProductPackagesQueryTimes", PlayerPrefs.GetInt("ProductPackagesQueryTimes",2) - 1);
				Invoke("LocalizeIAPPrices",3);
				return;
			}
		}
		// Reached after a successful query or after the retries run out. Subscribers may therefore
		// find prices that were never set.
		if (OnPriceUpdated != null)
			OnPriceUpdated();
	}
	
	/// <summary>
	/// Only notifies and logs; this callback grants no currency or character.
	/// </summary>
	public void OnProductPurchaseComplete (ProductPackage productPackage)
	{
		if(OnPurchaseFinished!=null)
			OnPurchaseFinished();
		
		LogController.Log ("OnProductPurchaseComplete: " + productPackage.ToString ());
		FlurryController.LogEvent("@ Purchase success, Package "+productPackage.PackageId+" from "+GameController.GetInstance().currentGameState);
	}
	
	public void OnProductPurchaseFail (ProductPackage productPackage, VirtualStoreException e)
	{
		if(OnPurchaseFailed!=null)
			OnPurchaseFailed();
		
		// Shows the failure popup and logs the analytics event before the exception is logged.
		interpretIAPFailed (productPackage);
		LogController.Log(e.ToString());
		LogController.Log ("OnProductPurchaseFail: " + productPackage.ToString ());
		Localization loc=Localization.instance;
			}

	public void OnProductPurchaseCancel (ProductPackage productPackage)
	{
		if(OnPurchaseCancelled!=null)
			OnPurchaseCancelled();
		LogController.Log ("OnProductPurchaseCancel: " + productPackage.ToString ());
    }
    
    /// <summary>
    /// Each element is cast to ProductPackage by the foreach, so any other element type throws
    /// InvalidCastException. Every restored bundle is granted again through interpretIAPSucceed
    /// with no message text.
    /// </summary>
    public void OnProductRestoreComplete (System.Collections.ArrayList productPackages)
    {
        foreach (ProductPackage p in productPackages) {
			LogController.Log (p.ToString ());

            foreach (ProductPackageBundle bundle in p.ProductPackageBundles)
            {
                interpretIAPSucceed(bundle.Product.ProductId, bundle.Quantity, null);
            }
        }
	
        LogController.Log ("OnProductRestoreComplete: ");
    }
    
    public void OnProductRestoreFail (VirtualStoreException e)
    {
		LogController.Log("OnProductRestoreFail: " + e);
    }
    
    /// <summary>
    /// A single result callback that combines three cases. A null exception is success, a
    /// VirtualStorePurchaseCancelException is a cancel, and any other exception takes the failure
    /// path with its popup.
    /// </summary>
    public void OnProductPackagePurchase (ProductPackage productPackage, VirtualStoreException exception)
	{
		if(exception == null)
		{
			if(OnPurchaseFinished!=null)
				OnPurchaseFinished();
			
			LogController.Log ("OnProductPurchaseComplete: " + productPackage.ToString ());
			FlurryController.LogEvent("@ Purchase success, Package "+productPackage.PackageId+" from "+GameController.GetInstance().currentGameState);
		}
		else{
			if (exception is VirtualStorePurchaseCancelException)
			{
				if(OnPurchaseCancelled!=null)
					OnPurchaseCancelled();
				LogController.Log ("OnProductPurchaseCancel: " + productPackage.ToString ());
			}else{
			if(OnPurchaseFailed!=null)
				OnPurchaseFailed();
			
			interpretIAPFailed (productPackage);
			LogController.Log(exception.ToString());
			LogController.Log ("OnProductPurchaseFail: " + productPackage.ToString ());
			Localization loc=Localization.instance;
			}
		}
	}
	
	
	/// <summary>
	/// A deferred purchase reaches listeners as a cancel.
	/// </summary>
	public void OnProductPackageDefer (ProductPackage productPackage, VirtualStoreException exception)
	{
		if(OnPurchaseCancelled!=null)
			OnPurchaseCancelled();
		LogController.Log ("OnProductPackageDefer: " + productPackage.ToString ());
	}
	
	/// <summary>
	/// Grants every bundle of every listed package, the same way as OnProductRestoreComplete.
	/// </summary>
	public void OnProductPackageRestore (List<ProductPackage> productPackages, VirtualStoreException exception)
	{
		foreach (ProductPackage p in productPackages) {
			LogController.Log (p.ToString ());
			
			foreach (ProductPackageBundle bundle in p.ProductPackageBundles)
			{
				interpretIAPSucceed(bundle.Product.ProductId, bundle.Quantity, null);
			}
		}
		
		LogController.Log ("OnProductRestoreComplete: ");
	}

	/// <summary>
	/// Ids are compared case-sensitively. "Coins" or "Money" raise OnMoneyReceived and "Gem" or
	/// "GamePoint" raise OnGemReceived; for example, ("Gem", 50, null) raises OnGemReceived(50,
	/// null). This class adds no currency itself, so only subscribers apply the amount.
	/// </summary>
	void interpretIAPSucceed(string productId, int? quantity, string msg)
	{
		if (productId == "Coins" || productId == "Money" || productId == "Gem" || productId == "GamePoint")
		{
			int value = quantity ?? 0;
			if (productId == "Coins" || productId == "Money")
			{
				if(OnMoneyReceived!=null)
					OnMoneyReceived(value, msg);
			}
			else if (productId == "Gem" || productId == "GamePoint")
			{
				if(OnGemReceived!=null)
					OnGemReceived(value, msg);
			}
		} else {
			// Any other id is looked up as a character. An id with no match is logged and dropped;
			// a match is marked unlocked in PlayerData before OnFinishPurchaseChar is raised.
			string charName = GameCharSceneSetting.GetGameCharSceneSetting().productIdToChar(productId);
			if (charName == null)
			{
				LogController.Log ("unknown productID");
				return;
			}
			
			LogController.Log ("finish purchase character: " + charName);
			PlayerData.setCharacterUnlocked(charName,true);
			if(OnFinishPurchaseChar != null)
				OnFinishPurchaseChar(charName);
		}
	}
	
	void interpretIAPSucceed(ProductMessage p)
	{
		foreach (ProductPackageBundle pb in p.ProductPackageBundles) {
			// Each bundle in the message is granted along with the message text.
			interpretIAPSucceed(pb.Product.ProductId, pb.Quantity, p.GetText(string.Empty));
		}
	}
	
	void interpretIAPSucceed(ProductPackage p)
	{
		foreach (ProductPackageBundle pb in p.ProductPackageBundles) {
			interpretIAPSucceed(pb.Product.ProductId, pb.Quantity, null);
		}
	}
	
	void interpretIAPFailed(ProductPackage p)
	{
		// The popup is shown only when a MenuController instance exists, while the analytics event
		// and the log line run either way.
		if (MenuController.GetInstance()!=null){
			Localization loc=Localization.instance;
			MenuController.ShowPopUP(loc.Get ("Purchase Failed"));
		}
		FlurryController.LogEvent(GetPurchaseFlurryEventSuffix(p.PackageId)+"\" failed");
		Debug.Log("Purchase Failed: "+p.PackageId);
	}
	
	#endregion
	
	/// <summary>
	/// Android is split by the app config's platform: Amazon or Google. The prefix ends with an
	/// open quote that callers close after the product index.
	/// </summary>
	public static string GetPurchaseFlurryEventSuffix(string productIndex){
		string prefix =string.Empty;
		
		if (Application.platform==RuntimePlatform.Android){
			if (AppConfigController.GetCurrentAppConfig().platform==Platform.Amazon){
				prefix="amazoniap: package \"";
			}else{
				prefix="googleiap: package \"";
			}
		}else if (Application.platform==RuntimePlatform.IPhonePlayer){
			prefix="itunesiap: package \"";
		}else if(Application.platform==RuntimePlatform.OSXEditor || Application.platform==RuntimePlatform.WindowsEditor){
			prefix="editoriap: package \"";
		}else {
			prefix="iap: package \"";
		}
		
		return prefix+AppConfigController.GetCurrentAppConfig().productSKUPrefix+productIndex;
	}
	
	/// <summary>
	/// Branches on the character's currency type, which is fetched again for each comparison. An
	/// already unlocked character costs 0, so it passes the check and is unlocked again with
	/// nothing deducted. For example, a price of 300 with 250 coins raises
	/// OnPurchasedCharNotEnoughCoins and returns false.
	/// </summary>
	public bool purchaseCharacter(string character){
		if ( GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(character)== CurrencyType.Coin) {
			int currentMoney= PlayerData.currency;
			int price=getRequiredPriceForPurchase(character);
			if (price > currentMoney)
			{
				Debug.Log ("Not enough money");
				if(OnPurchasedCharNotEnoughCoins != null)
					OnPurchasedCharNotEnoughCoins();
				FlurryController.LogEvent("Not Enough Coins", "From Character Store Buy Char", character.ToString());
				return false;
			}
			else
			{
				PlayerData.currency -= price;
				PlayerData.setCharacterUnlocked (character,true);
				if(OnFinishPurchaseChar!=null)
					OnFinishPurchaseChar(character);
				return true;
			}
		}
		else {
			if( GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(character)==CurrencyType.IAP){
				string productIndex=GameCharSceneSetting.GetGameCharSceneSetting().getPurchaseCharIAPIndex(character);
				// The IAP index only gates this branch. The purchase itself uses the package id,
				// and OnReadyPurchaseChar fires even when that id turns out empty.
				if (!string.IsNullOrEmpty(productIndex)){
					if(OnReadyPurchaseChar!=null)
						OnReadyPurchaseChar();
					string packageIndex=GameCharSceneSetting.GetGameCharSceneSetting().charToPackageId(character);	
					if (!string.IsNullOrEmpty(packageIndex))
						PurchaseInAppProduct(packageIndex);
				}
			}else if( GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(character)==CurrencyType.Gem){
				int currentGems= PlayerData.gems;
				int price=getRequiredPriceForPurchase(character);
				if (price > currentGems)
				{
					Debug.Log ("Not enough gems");
					if(OnPurchasedCharNotEnoughGems != null)
						OnPurchasedCharNotEnoughGems();
					FlurryController.LogEvent("Not Enough Gems", "From Character Store Buy Char", character.ToString());
					return false;
				}
				else
				{
					PlayerData.gems -= price;
					PlayerData.setCharacterUnlocked (character,true);
					if(OnFinishPurchaseChar!=null)
						OnFinishPurchaseChar(character);
					return true;
				}
			}
			// The IAP path also ends here: it returns false because any unlock arrives later
			// through the store callbacks.
			return false;
		}
	}

	/// <summary>
	/// Returns 0 for an unlocked character, which makes a repeat coin or gem purchase free.
	/// </summary>
	public int getRequiredPriceForPurchase(string character){
		if (PlayerData.getCharacterUnlocked (character))
			return 0;
		else
			return GameCharSceneSetting.GetGameCharSceneSetting().getCharPricing(character);
	}
	
	

	/// <summary>
	/// Returns null for an unlocked character, otherwise the configured IAP price.
	/// </summary>
	public string getRequiredIAPForPurchase(string character){
		if (PlayerData.getCharacterUnlocked (character))
			return null;
		else
			return GameCharSceneSetting.GetGameCharSceneSetting().getCharIAPPricing(character);
	}
	
	
	
	
	public void tryBuyUtil(UtilMapping map)
	{
		// Coin costs are checked against coins and every other currency against gems. The test is
		// strictly greater, so a balance equal to the cost passes: 200 coins can buy an item
		// costing 200.
		if (map.cost > ((map.currency==CurrencyType.Coin) ? PlayerData.currency: PlayerData.gems))
		{
			switch(map.currency){
			case CurrencyType.Coin:
				if(OnPurchaseStoreNotEnoughCoins != null)
					OnPurchaseStoreNotEnoughCoins();
				FlurryController.LogEvent("Not Enough Coins", "From Store Utility", map.type.ToString());
				break;
				
			case CurrencyType.Gem:
			if(OnPurchaseStoreNotEnoughGems != null)
					OnPurchaseStoreNotEnoughGems();
				FlurryController.LogEvent("Not Enough Gems", "From Store Utility", map.type.ToString());
				break;
			}
		}
		else
		{
			if (map.currency==CurrencyType.Coin)
			{
				PlayerData.currency -= map.cost;
			}
			else if (map.currency==CurrencyType.Gem)
			{
				PlayerData.gems -= map.cost;
			}
			// Utility types other than these three are still charged and still raise
			// OnUtilUpgraded, but no counter is incremented.
			switch (map.type)
			{
			case StoreUtil.UtilityType.Ahead1000:
				PlayerData.utilsAhead1000 += 1;
				break;
			case StoreUtil.UtilityType.Ahead2500:
				PlayerData.utilsAhead2500 += 1;
				break;
			case StoreUtil.UtilityType.Resurrect:
				PlayerData.utilsResurrect += 1;
				break;
			}
		        FlurryController.LogEvent("Utility Upgrade", "Type", map.type.ToString());
			if(OnUtilUpgraded!=null)
				OnUtilUpgraded(map.type);
		}
	}
	
	/// <summary>
	/// map.level is the target level and must be above the current one; a purchase raises the level
	/// by exactly one. For example, Magnet at level 2 with map.level 3, a cost of 1000 gems and
	/// 1200 gems held ends with 200 gems and Magnet at level 3.
	/// </summary>
	public void tryBuyPowerup(PowerupMapping map)
	{
		int currentPowerupLvl = 0;
		switch (map.type)
		{
		case PowerupsController.PowerupType.Boost:
			currentPowerupLvl = PlayerData.powerupBoost;
			break;
			
		case PowerupsController.PowerupType.CoinValue:
			currentPowerupLvl = PlayerData.powerupCoinValues;
			break;
			
		case PowerupsController.PowerupType.Invisible:
			currentPowerupLvl = PlayerData.powerupInvisibility;
			break;
			
		case PowerupsController.PowerupType.Magnet:
			currentPowerupLvl = PlayerData.powerupMagnet;
			break;
			
		case PowerupsController.PowerupType.MegaCoin:
			currentPowerupLvl = PlayerData.powerupMegaCoin;
			break;
			
		// An unsupported type returns before any balance check, so nothing is charged.
		default:
			Debug.LogError("unsupported powerup type");
			return;
		}
		if (currentPowerupLvl >= map.level)
		{
			Debug.LogError("currentPowerupLvl >= map.level");
			return;
		}
		
		if (map.cost > ((map.currency==CurrencyType.Coin) ? PlayerData.currency: PlayerData.gems))
		{
			switch(map.currency){
			case CurrencyType.Coin:
				if(OnPurchasePowerUpNotEnoughCoins != null)
					OnPurchasePowerUpNotEnoughCoins();
				FlurryController.LogEvent("Not Enough Coins", "From Store PowerUp upgrade", map.type.ToString());
				break;
				
			case CurrencyType.Gem:
			if(OnPurchasePowerUpNotEnoughGems != null)
					OnPurchasePowerUpNotEnoughGems();
				FlurryController.LogEvent("Not Enough Gems", "From Store PowerUp upgrade", map.type.ToString());
				break;
			}
		}
		else
		{
			if (map.currency==CurrencyType.Coin)
			{
				PlayerData.currency -= map.cost;
			}
			else if (map.currency==CurrencyType.Gem)
			{
				PlayerData.gems -= map.cost;
			}
			switch (map.type)
			{
			case PowerupsController.PowerupType.Boost:
				PlayerData.powerupBoost += 1;
				break;
			case PowerupsController.PowerupType.CoinValue:
				PlayerData.powerupCoinValues += 1;
				break;
			case PowerupsController.PowerupType.Invisible:
				PlayerData.powerupInvisibility += 1;
				break;
			case PowerupsController.PowerupType.Magnet:
				PlayerData.powerupMagnet += 1;
				break;
			case PowerupsController.PowerupType.MegaCoin:
				PlayerData.powerupMegaCoin += 1;
				break;
			}
			
			// The logged level is map.level - 1, which is one below the target level.
			FlurryController.LogEvent("Powerup Upgrade - " + map.type.ToString() + " (since v1.1.1)", "level", (map.level-1).ToString() );
			if(OnPowerupUpgraded!=null)
				OnPowerupUpgraded(map.type);

		}
	}
	
	public bool tryBuyUpgrade(UpgradeMapping map)
	{
		int currentPowerupLvl = 0;
		bool Success  = false;
		// A type outside these three cases keeps level 0, so the level check passes whenever
		// map.level is positive.
		switch (map.type)
		{
			case UpgradeBtnController.UtilityType.Boots:
				currentPowerupLvl = PlayerData.utilsBoots;
			break;
			
			case UpgradeBtnController.UtilityType.Helmet:
				currentPowerupLvl = PlayerData.utilsHelmet;
			break;
			
			case UpgradeBtnController.UtilityType.Shield:
				currentPowerupLvl = PlayerData.utilsShield;
			break;
		}
		
		if (currentPowerupLvl >= map.level)
		{
			Debug.LogError("currentPowerupLvl >= map.level");
			return false;
		}
		
		if (map.cost > ((map.currency==CurrencyType.Coin) ? PlayerData.currency: PlayerData.gems))
		{
			switch(map.currency){
			case CurrencyType.Coin:
				if(OnPurchaseUpgradeNotEnoughCoins != null)
					OnPurchaseUpgradeNotEnoughCoins();
				FlurryController.LogEvent("Not Enough Coins", "From Character Store Upgrade "+PlayerData.currentCharacter, map.type.ToString()+"_"+(map.level-1));
				Success = false;
				break;
				
			case CurrencyType.Gem:
			if(OnPurchaseUpgradeNotEnoughGems != null)
					OnPurchaseUpgradeNotEnoughGems();
				FlurryController.LogEvent("Not Enough Gems", "From Character Store Upgrade "+PlayerData.currentCharacter, map.type.ToString()+"_"+(map.level-1));
				Success = false;
				break;
			}			
		}
		else
		{
			Success = true;
			if (map.currency==CurrencyType.Coin)
			{
				PlayerData.currency -= map.cost;
			}
			else if (map.currency==CurrencyType.Gem)
			{
				PlayerData.gems -= map.cost;
			}
			switch (map.type)
			{
			case UpgradeBtnController.UtilityType.Boots:
				PlayerData.utilsBoots += 1;
				break;
			case UpgradeBtnController.UtilityType.Helmet:
				PlayerData.utilsHelmet += 1;
				break;
			case UpgradeBtnController.UtilityType.Shield:
				PlayerData.utilsShield += 1;
				break;
			}
			FlurryController.LogEvent("Character Upgrade - " + map.type.ToString() + " (since v1.1.1)", "level", map.level.ToString() );
			if(OnCharUpgraded!=null)
				OnCharUpgraded(map.type);
		}
		// True only when the cost was deducted; a failed level check or a short balance returns
		// false.
		return Success;
	}
	
	/// <summary>
	/// Costs 1 gem and adds 5 energy to the current amount, whereas the video reward sets energy to
	/// exactly 5.
	/// </summary>
	public bool tryBuyEnergy()
	{
		if (PlayerData.gems < 1)
		{
			if(OnPurchaseStoreNotEnoughGems != null)
				OnPurchaseStoreNotEnoughGems();
			return false;
		}
		
		PlayerData.gems -= 1;
		PlayerData.energy += 5;
		return true;
	}
	
	public bool tryBuyEnergyWithCoins()
	{
		// A fixed price of 500 coins that does not depend on drawCoinsCost; holding exactly 500
		// passes because the test is strictly less-than.
		if (PlayerData.currency < 500)
		{
			if(OnPurchaseStoreNotEnoughCoins != null)
				OnPurchaseStoreNotEnoughCoins();
			return false;
		}
		
		PlayerData.currency -= 500;
		return true;
	}
	
	public bool tryBuyWinPrize()
	{
		// Holding exactly drawCoinsCost is enough, because the test is strictly greater.
		if (drawCoinsCost > PlayerData.currency)
		{
			if(OnPurchaseStoreNotEnoughCoins != null)
				OnPurchaseStoreNotEnoughCoins();
			return false;
		}
		PlayerData.currency -= drawCoinsCost;
		return true;
	}
	
	public void c_buy (string package)
	{
		PurchaseInAppProduct(package);
	}
}
