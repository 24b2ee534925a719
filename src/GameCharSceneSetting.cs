/*
 * Keeps one persistent instance that turns the inspector-edited list of per-app entries into
 * lookup tables and answers pricing, package and achievement queries for the running app. Awake
 * rejects duplicates, reads the seasonal flag from Muneris cargo, indexes entries by bundle ID and
 * pushes the current app's languages into the Localization component. Start then selects the
 * current entry, indexes its character pricing and mission achievements, and sorts every entry's
 * consumable packages. Lookups by the current bundle ID throw if the app config names an ID absent
 * from the list, so every app needs an entry. The context-menu methods are editor tools that write
 * default or replacement values into the serialized list.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;


public class GameCharSceneSetting : MonoBehaviour
{

	/// <summary>
	/// Receives the current entry's language list in Awake; if it is not assigned in the inspector,
	/// updateLocalization throws a NullReferenceException.
	/// </summary>
	public Localization localization;

    /// <summary>
    /// Serialized source data with one entry per app; every map below is built from it at startup
    /// and is not kept in sync with later edits.
    /// </summary>
    public List<GameCharSceneInfo> GameCharSceneInfoList;

	//=== OutPut
	public bool isDefaultXmasPuppy{get ; private set;}
	/// <summary>
	/// Keyed by bundle ID and filled in Awake; when two entries share an ID, the first one in the
	/// list is kept and the later one only logs a warning.
	/// </summary>
	public Dictionary<string ,GameCharSceneInfo > GameCharSceneMaps = new Dictionary<string ,GameCharSceneInfo  > ();
    /// <summary>
    /// Entry for the running app, set in Start; it is null until then, so getGameCharSceneInfo
    /// returns null and getGameSeriesType throws if called earlier.
    /// </summary>
    private GameCharSceneInfo currentGameCharSceneInfo;
    /// <summary>
    /// Character type to pricing for the current app only, filled in Start; for duplicate types the
    /// first entry is kept.
    /// </summary>
    public Dictionary<string, CharPricingInfo> PricingMaps = new Dictionary<string, CharPricingInfo>();
	/// <summary>
	/// Mission to achievement data for the current app, filled in Start with the same first-wins
	/// rule.
	/// </summary>
	public Dictionary<MissionsController.MissionList ,MissionAchievement  > missionAchievementMaps = new Dictionary<MissionsController.MissionList ,MissionAchievement > ();

	/// <summary>
	/// Set only by the surviving instance in Awake; GetGameCharSceneSetting returns null before
	/// then.
	/// </summary>
	private static GameCharSceneSetting _Instance;
	void Awake() {
		// The count includes this component, so more than one means another instance already
		// exists; only the component is destroyed, not its GameObject.
		if(FindObjectsOfType(typeof(GameCharSceneSetting)).Length>1) {
			DestroyImmediate(this);
			UnityEngine.Debug.Log("Double GameCharSceneSetting");
		}else{
			_Instance = this;
			DontDestroyOnLoad(gameObject);

			// init must run before updateLocalization, because updateLocalization reads
			// GameCharSceneMaps, which init builds.
			init ();
			updateLocalization();
		}
	}

	public static GameCharSceneSetting GetGameCharSceneSetting()
	{
		return _Instance;
	}


	void Start () {
        // Both calls read GameCharSceneMaps built in Awake and index it with the current bundle
        // ID, throwing KeyNotFoundException when no entry matches.
        initCurrentGameCharSceneInfo();
        initAchievementList ();

		// Sorts the packages of every entry in place, not just the current one: first by the name
		// of type, then by ascending quantity. For example, two entries of the same type with
		// quantities 90000 and 30000 end up with 30000 first.
		foreach(GameCharSceneInfo gci in GameCharSceneInfoList)
		{
			Array.Sort (gci.consumablePackageMappings, 
				(ConsumablePackageMapping arg1, ConsumablePackageMapping arg2) =>
			{
				int r=0;
				if((r =arg1.type.ToString().CompareTo (arg2.type.ToString())) == 0)
				{
					return arg1.quantity.CompareTo(arg2.quantity);
				}

				return r;
			});
		}
	}

    private void initCurrentGameCharSceneInfo()
    {
        this.currentGameCharSceneInfo = this.GameCharSceneMaps[AppConfigController.GetCurrentAppConfig().bundleID];

        // The first pricing entry for a character type wins and later duplicates are skipped with
        // a warning, so getter results come from the earliest list position.
        for (int i = 0; i < this.currentGameCharSceneInfo.charPricing.Count; i++)
        {
            if (!this.PricingMaps.ContainsKey(this.currentGameCharSceneInfo.charPricing[i].charType))
            {
                this.PricingMaps.Add(this.currentGameCharSceneInfo.charPricing[i].charType, this.currentGameCharSceneInfo.charPricing[i]);
            }
            else
            {
                UnityEngine.Debug.LogWarning("Repeated char pricing");
            }
        }
    }

	void init (){

		isDefaultXmasPuppy = false;
		// The empty table is replaced at once by the cargo result, which may be null.
		Hashtable cargo = new Hashtable();
		cargo = Muneris.Muneris.GetCargo();
		UnityEngine.Debug.Log("c " + cargo);
		
		// The flag stays false unless cargo exists and has an xmas_mode key. bool.Parse accepts
		// only true or false in any letter case and throws otherwise, which would abort Awake
		// before the maps are built.
		if(cargo!=null && cargo.ToString() != String.Empty && cargo != new Hashtable() && cargo.ContainsKey("xmas_mode"))
		{
			isDefaultXmasPuppy = bool.Parse(cargo["xmas_mode"].ToString());
    	}

		for(int i = 0 ;  i< GameCharSceneInfoList.Count; i++)
		{
			if(!GameCharSceneMaps.ContainsKey(GameCharSceneInfoList[i].bundleID))
			{
				GameCharSceneMaps.Add(GameCharSceneInfoList[i].bundleID, GameCharSceneInfoList[i]);
			}
			else
			{
				UnityEngine.Debug.LogWarning("Repeated Bundle ID");
			}
		}
	}

	void initAchievementList(){

		// Looks the entry up in the map rather than using currentGameCharSceneInfo; Start calls
		// this after initCurrentGameCharSceneInfo, so both refer to the same entry.
		List<MissionAchievement> ma = GameCharSceneMaps [AppConfigController.GetCurrentAppConfig ().bundleID].missionAchievementList;
		for (int i = 0; i < ma.Count; i ++){
			if(!missionAchievementMaps.ContainsKey(ma[i].missionKey)){
				missionAchievementMaps.Add(ma[i].missionKey, ma[i]);
			}else{
				UnityEngine.Debug.LogWarning ("Repeated mission Key");
			}
		}
	}

	void updateLocalization()
	{
        // Runs in Awake, before any Start in the same scene, so components that localize in Start
        // see the app's languages.
        localization.languages = this.GameCharSceneMaps[AppConfigController.GetCurrentAppConfig().bundleID].language;
	}

    public GameCharSceneInfo getGameCharSceneInfo()
    {
        return this.currentGameCharSceneInfo;
    }

    /// <summary>
    /// Unlike the getters below, this indexes the map directly and throws KeyNotFoundException for
    /// an unknown character instead of returning a default.
    /// </summary>
    public CurrencyType getBuyCharCurrencyType(string pp)
    {

        return this.PricingMaps[pp].currencyType;
    }

    /// <summary>
    /// Unknown characters give null here and in getPurchaseCharIAPIndex, and 0 in getCharPricing,
    /// so a zero price cannot be told apart from a missing entry.
    /// </summary>
    public string getCharIAPPricing(string pp)
    {
        if (!this.PricingMaps.ContainsKey(pp))
            return null;
        return this.PricingMaps[pp].iapPricing;
    }
    public string getPurchaseCharIAPIndex(string pp)
    {
        if (!this.PricingMaps.ContainsKey(pp))
            return null;
        return this.PricingMaps[pp].iapIndex;
    }
    public int getCharPricing(string pp)
    {
        if (!this.PricingMaps.ContainsKey(pp))
            return 0;
        return this.PricingMaps[pp].price;
    }
	
	//product id to char
	public string productIdToChar(string itemName){
        foreach (KeyValuePair<string, CharPricingInfo> keyValue in this.PricingMaps)
            if (keyValue.Value.productId == itemName)
                return keyValue.Key;
        return null;
	}
	
	//char to package id
	public string charToPackageId(string charId){
        if (this.PricingMaps.ContainsKey(charId))
            return this.PricingMaps[charId].iapIndex;
        return null;
	}

	
	/// <summary>
	/// Returns null for missions that have no achievement entry in the current app.
	/// </summary>
	public string getAchievementGoogleKey(MissionsController.MissionList ml){
		if (!missionAchievementMaps.ContainsKey (ml))
			return null;
		return missionAchievementMaps [ml].missionGoogleKey;
	}
	
	/// <summary>
	/// Needs no map entry: the key is the enum member's name, so it is never null and is the same
	/// for every app.
	/// </summary>
	public string getAchievementAmazonKey(MissionsController.MissionList ml){
		return ml.ToString();
	}
	
	/// <summary>
	/// Returns null when the mission has no entry, so callers get no reward object for unmapped
	/// missions.
	/// </summary>
	public MissionReward getMissionReward(MissionsController.MissionList ml){
		if (!missionAchievementMaps.ContainsKey (ml))
			return null;
		return missionAchievementMaps [ml].missionReward;
	}
    public GameSeries getGameSeriesType()
    {
        return this.currentGameCharSceneInfo.gameSeries;
    }
	
	/// <summary>
	/// Editor tool that fills only arrays that are empty and leaves configured ones untouched, so
	/// rerunning it never overwrites existing values.
	/// </summary>
	[ContextMenu("Add Default Values")]
	void addDefaultValues()
	{
		foreach(GameCharSceneInfo charSceneInfo in GameCharSceneInfoList)
		{
			#region consumablePackageMappings
			// Five coin packages with ids 1 to 5 and increasing amounts; Start later re-sorts them
			// by type and quantity.
			if(charSceneInfo.consumablePackageMappings.Length == 0)
			{
				List<ConsumablePackageMapping> tmpList =new List<ConsumablePackageMapping>();

				tmpList.Add(new ConsumablePackageMapping("1",CurrencyType.Coin,30000,string.Empty));
				tmpList.Add(new ConsumablePackageMapping("2",CurrencyType.Coin,90000,string.Empty));
				tmpList.Add(new ConsumablePackageMapping("3",CurrencyType.Coin,420000,string.Empty));
				tmpList.Add(new ConsumablePackageMapping("4",CurrencyType.Coin,1120000,string.Empty));
				tmpList.Add(new ConsumablePackageMapping("5",CurrencyType.Coin,2400000,string.Empty));
				
				charSceneInfo.consumablePackageMappings = tmpList.ToArray();
			}
			#endregion
			
			#region Powerup
			// Five power-up types at five levels give 25 entries: level 1 costs 0, levels 2, 3 and
			// 5 cost coins, and level 4 costs 5 gems.
			if(charSceneInfo.powerupMappings.Length == 0)
			{
				List<PowerupMapping> tmpList =new List<PowerupMapping>();
				
				//Level 1
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.Boost,1,CurrencyType.Coin,0));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.CoinValue,1,CurrencyType.Coin,0));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.Invisible,1,CurrencyType.Coin,0));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.Magnet,1,CurrencyType.Coin,0));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.MegaCoin,1,CurrencyType.Coin,0));
				
				//Level 2
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.Boost,2,CurrencyType.Coin,4500));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.CoinValue,2,CurrencyType.Coin,4500));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.Invisible,2,CurrencyType.Coin,4500));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.Magnet,2,CurrencyType.Coin,4500));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.MegaCoin,2,CurrencyType.Coin,4500));
				
				//Level 3
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.Boost,3,CurrencyType.Coin,9000));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.CoinValue,3,CurrencyType.Coin,9000));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.Invisible,3,CurrencyType.Coin,9000));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.Magnet,3,CurrencyType.Coin,9000));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.MegaCoin,3,CurrencyType.Coin,9000));
				
				//Level 4
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.Boost,4,CurrencyType.Gem,5));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.CoinValue,4,CurrencyType.Gem,5));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.Invisible,4,CurrencyType.Gem,5));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.Magnet,4,CurrencyType.Gem,5));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.MegaCoin,4,CurrencyType.Gem,5));
				
				//Level 5
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.Boost,5,CurrencyType.Coin,18000));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.CoinValue,5,CurrencyType.Coin,18000));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.Invisible,5,CurrencyType.Coin,18000));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.Magnet,5,CurrencyType.Coin,18000));
				tmpList.Add(new PowerupMapping(PowerupsController.PowerupType.MegaCoin,5,CurrencyType.Coin,18000));
				
				charSceneInfo.powerupMappings = tmpList.ToArray();
			}
			#endregion
			
			#region Util
			// Ahead2500 gets two entries, so the array holds both a coin price and a gem price for
			// it.
			if(charSceneInfo.utilMappings.Length == 0)
			{
				List<UtilMapping> tmpList =new List<UtilMapping>();
				
				tmpList.Add(new UtilMapping(StoreUtil.UtilityType.Ahead1000,CurrencyType.Coin,2000));
				tmpList.Add(new UtilMapping(StoreUtil.UtilityType.Ahead2500,CurrencyType.Coin,20000));
				tmpList.Add(new UtilMapping(StoreUtil.UtilityType.Ahead2500,CurrencyType.Gem,2));
				
				charSceneInfo.utilMappings = tmpList.ToArray();
			}
			#endregion
			
			// Upgrade defaults are stored on each character, not on the app entry, so every
			// character with an empty upgrade array gets its own 15-entry list.
			foreach(CharPricingInfo charPriceInfo in charSceneInfo.charPricing)
			{
				#region UpgradeMappings
				if(charPriceInfo.upgradeMappings.Length == 0)
				{
					
					List<UpgradeMapping> upgradeMapping = new List<UpgradeMapping> ();

					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Boots, 1, CurrencyType.Coin, 3000));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Helmet, 1, CurrencyType.Coin, 3000));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Shield, 1, CurrencyType.Coin, 3000));

					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Boots, 2, CurrencyType.Coin, 6000));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Helmet, 2, CurrencyType.Coin, 6000));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Shield, 2, CurrencyType.Coin, 6000));
					
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Boots, 3, CurrencyType.Coin, 12000));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Helmet, 3, CurrencyType.Coin, 12000));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Shield, 3, CurrencyType.Coin, 12000));

					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Boots, 4, CurrencyType.Gem, 10));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Helmet, 4, CurrencyType.Gem, 10));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Shield, 4, CurrencyType.Gem, 10));

					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Boots, 5, CurrencyType.Coin, 18000));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Helmet, 5, CurrencyType.Coin, 18000));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Shield, 5, CurrencyType.Coin, 18000));

					charPriceInfo.upgradeMappings = upgradeMapping.ToArray(); 
				}
				#endregion

			}
			#region Daily Reward
			// Here daily rewards are identified only by name strings.
			if(charSceneInfo.dailyRewardMappings.Length == 0)
			{
				List<DailyRewardMapping> dailyRewardMapping = new List<DailyRewardMapping> ();
				dailyRewardMapping.Add (new DailyRewardMapping("Resurrect"));
				dailyRewardMapping.Add (new DailyRewardMapping("Ahead1000"));
				dailyRewardMapping.Add (new DailyRewardMapping("Ahead2500"));
				charSceneInfo.dailyRewardMappings = dailyRewardMapping.ToArray();
			}
			#endregion
		}
	}

	/// <summary>
	/// Unlike addDefaultValues, this overwrites every character's upgrades unconditionally, but
	/// only in the first entry whose bundle ID matches the literal; the break stops the search
	/// after that entry.
	/// </summary>
	[ContextMenu("CoverCurrentCoinsMapping")]
	public void cppItunesCoinsMapping()
	{
		foreach(GameCharSceneInfo charSceneInfo in GameCharSceneInfoList)
		{
			if(charSceneInfo.bundleID.Equals("com.daltanor.google.cutepetpuppies"))
			{
				foreach(CharPricingInfo charPriceInfo in charSceneInfo.charPricing)
				{
					// Levels 1 to 3 all cost 1000 coins, and level 4 costs coins rather than the
					// gems used by the defaults.
					List<UpgradeMapping> upgradeMapping = new List<UpgradeMapping> ();
					
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Boots, 1, CurrencyType.Coin, 1000));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Helmet, 1, CurrencyType.Coin, 1000));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Shield, 1, CurrencyType.Coin, 1000));
					
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Boots, 2, CurrencyType.Coin, 1000));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Helmet, 2, CurrencyType.Coin, 1000));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Shield, 2, CurrencyType.Coin, 1000));
					
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Boots, 3, CurrencyType.Coin, 1000));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Helmet, 3, CurrencyType.Coin, 1000));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Shield, 3, CurrencyType.Coin, 1000));
					
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Boots, 4, CurrencyType.Coin, 9000));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Helmet, 4, CurrencyType.Coin, 9000));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Shield, 4, CurrencyType.Coin, 9000));
					
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Boots, 5, CurrencyType.Coin, 18000));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Helmet, 5, CurrencyType.Coin, 18000));
					upgradeMapping.Add(new UpgradeMapping(UpgradeBtnController.UtilityType.Shield, 5, CurrencyType.Coin, 18000));
					
					charPriceInfo.upgradeMappings = upgradeMapping.ToArray(); 
				}
				break;
			}
		}
	}

	[ContextMenu ("Clone Info")]
	public void CloneInfo(){
		// Appends a copy of the entry at index 17 and throws ArgumentOutOfRangeException if the
		// list holds fewer than 18 entries.
		this.GameCharSceneInfoList.Add ((GameCharSceneInfo)this.GameCharSceneInfoList [17].Clone ());
	}

	[ContextMenu ("Repair Mission Achievement List")]
	public void RepairAchievementList(){
		// Works only on the entry at index 17, with the same bound as CloneInfo. Every existing
		// Google key in it is overwritten by the mission enum name with spaces removed.
		GameCharSceneInfo gameCharSceneInfo = GameCharSceneInfoList[17];

		foreach (MissionAchievement ma in gameCharSceneInfo.missionAchievementList) 
		{
			ma.missionGoogleKey = ma.missionKey.ToString().Replace(" ", string.Empty);
		}
	}
}
