/*
 * Stores the player's progress and settings in Unity PlayerPrefs, mostly as text encrypted with a
 * TEA instance under a per-install key. InitSaves must run first: it sets that key from the
 * Muneris install id and, on first launch or from save version "1", re-encrypts the known keys
 * from the old key to the new one. Most properties share one pattern: the getter decrypts and
 * parses the value, returning a fixed default when the key is missing or unparsable, and the
 * setter encrypts, writes and calls PlayerPrefs.Save at once. Coins and gems also store a two-step
 * MD5 chain, so a value that was edited outside this code reads as zero. Per-character upgrade
 * slots are keyed by currentCharacter, so their results depend on which character is current.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public static class PlayerData
{
	/// <summary>
	/// Key for every Encrypt and Decrypt call in this class; it stays null until InitSaves assigns
	/// the install id.
	/// </summary>
	private static string _key = null;
	/// <summary>
	/// Key that convertSaveData decrypts old values with; InitSaves sets it before converting.
	/// </summary>
	private static string _oldkey = "OLD_SAVE_KEY_PLACEHOLDER";
	/// <summary>
	/// Fixed keys to re-encrypt during migration; convertSaveData appends per-character, mission
	/// and review keys to this shared list before it walks it.
	/// </summary>
	private static List<string> _allPrefKeys = new List<string>()
	{
		"highestScore",
		"pendToPostHighestScore",
		"longestRun",
		"lastRun",
		"mostCoins",
		"totalGames",
		"totalDistance",
		"totalCoins",
		"aCoins",
		"totalGems",
		"aGems",
		"highestMultiplier",
		"settingsSensitivity",
		"settingsSoundVolume",
		"settingsMusicVolume",
		"currentRoadTutorialProgress",
		"powerupMagnet",
		"powerupMegaCoin",
		"powerupInvisibility",
		"powerupBoost",
		"powerupCoinValues",
		"utilsResurrect",
		"utilsAhead1000",
		"utilsAhead2500",
		"isFirstTimeInCharStore",
		"lastPromotionTime",
		"lastBoughtCharTime",
		"firstTimeLoginDate",
		"collectedStamp",
		"nextCollectStampTime",
		"numKillsBySlideFail",
		"numKillsByGap",
		"numOfKillsByCrash",
		"numCharactersUnlocked",
		"nextReviewTime",
		"lastTimeHaveSentAchievement",
		"energy",
		"energyChargeStartTime",
		"lastTimeCheckReferral",
		"referralCode",
		"referredFriends",
		"referralCodeEntered"
	}; 
	/// <summary>
	/// Character names used to build the per-character keys to migrate, such as "utilsBoots_panda"
	/// and the bare "panda" unlock flag.
	/// </summary>
	private static string[] _charKeySuffixes = new string[]
	{
		"penguin",
		"lizard",
		"penguin_xmas",
		"rabbit",
		"panda",
		"hamster",
		"AstroBoy",
		"Atom2",
		"Atom3",
		"Uran"
	}; 
	/// <summary>
	/// Setters raise these after PlayerPrefs.Save, so a handler that reads the property back sees
	/// the new value.
	/// </summary>
	public static event Action<float> OnSoundVolumeChanged;
	public static event Action<int> OnCurrencyChanged;
	public static event Action<int> OnGemChanged;
	public static event Action<int> OnUtilsAhead1000Changed;
	public static event Action<int> OnUtilsAhead2500Changed;
	public static event Action<int> OnUtilsResurrectChanged;
	public static event Action<int> OnEnergyChanged;

	/// <summary>
	/// Template for the encrypted int properties below: a missing key or text that does not parse
	/// as an int after decryption both give 0, and every set writes to disk at once.
	/// </summary>
	public static int highestScore
	{
		get
		{
			if(PlayerPrefs.HasKey("highestScore"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("highestScore")), out result))
					return 0;
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("highestScore", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}
	/// <summary>
	/// InitSaves resets this to 0 on a first launch, right after migration.
	/// </summary>
	public static int pendToPostHighestScore
	{
		get
		{
			if(PlayerPrefs.HasKey("pendToPostHighestScore"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("pendToPostHighestScore")), out result))
					return 0;
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("pendToPostHighestScore", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static int longestRun
	{
		get
		{
			if(PlayerPrefs.HasKey("longestRun"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("longestRun")), out result))
					return 0;
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("longestRun", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static int lastRun
	{
		get
		{
			if(PlayerPrefs.HasKey("lastRun"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("lastRun")), out result))
					return 0;
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("lastRun", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static int mostCoins
	{
		get
		{
			if(PlayerPrefs.HasKey("mostCoins"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("mostCoins")), out result))
					return 0;
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("mostCoins", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static int totalGames
	{
		get
		{
			if(PlayerPrefs.HasKey("totalGames"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("totalGames")), out result))
					return 0;
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("totalGames", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static int totalDistance
	{
		get
		{
			if(PlayerPrefs.HasKey("totalDistance"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("totalDistance")), out result))
					return 0;
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("totalDistance", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static int totalCoins
	{
		get
		{
			if(PlayerPrefs.HasKey("totalCoins"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("totalCoins")), out result))
					return 0;
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("totalCoins", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// The coin balance lives in three keys: aCoins holds the encrypted value, cCoins the MD5 of
	/// its text, and eeset the MD5 of cCoins. A read only counts if both links of that chain match.
	/// </summary>
	public static int currency
	{
		get
		{
			int result = 0;
			// With no cCoins the save is in the old format. The old availableCoins value is read
			// once and written back through the setter, which creates cCoins so this branch never
			// runs again. If availableCoins does not parse, TryParse leaves 0 and nothing is
			// written, so the next read tries the conversion again.
			if(!PlayerPrefs.HasKey("cCoins"))
			{
				// convert the old data into new data
				if(PlayerPrefs.HasKey("availableCoins"))
				{
					// Parse the old data
				
					if(!int.TryParse(Decrypt(PlayerPrefs.GetString("availableCoins")), out result))
						return result;

					// Values above 500000000 are replaced by 500, not clamped: an old balance of
					// 600000000 migrates as 500.
					if(result > 500000000)
					{
						result = 500;
					}

					// Convert to new data
					currency = result;
				}
			}
			else
			{
				// using the new data

				if(PlayerPrefs.HasKey("aCoins"))
				{
					string strCoins = Decrypt(PlayerPrefs.GetString("aCoins"));

					if(!int.TryParse(strCoins, out result))
						result = 0;

					Debug.Log("PLAYERDATA: currency: has aCoins");

					// verify md5 hashs
					if( !GameController.VerifyMd5Hash(strCoins, PlayerPrefs.GetString("cCoins", "0")) ||
						!GameController.VerifyMd5Hash(PlayerPrefs.GetString("cCoins", "0"), PlayerPrefs.GetString("eeset", "0")) )
					{
						// A failed hash check gives 0 without changing the stored keys. A cCoins
						// with no aCoins also falls through to 0.
						result = 0;
					}
				}
			}

			return result;
		}
		// Writes the value first, then cCoins as MD5 of the value text, then eeset as MD5 of
		// cCoins read back. That order matches the two checks in the getter. The same cap applies
		// here, so setting 500000001 stores 500.
		set
		{
			// check max value
			var result = value;

			if(result > 500000000)
				result = 500;

			// value
			PlayerPrefs.SetString("aCoins", Encrypt(result.ToString()));
			Debug.Log("PLAYERDATA: currency: aCoins");

			// md5 hash
			PlayerPrefs.SetString("cCoins", GameController.GetMd5Hash(result.ToString()));
			Debug.Log("PLAYERDATA: currency: cCoins md5 tobesaved");

			// md5 hash
			PlayerPrefs.SetString("eeset", GameController.GetMd5Hash(PlayerPrefs.GetString("cCoins")));
			Debug.Log("PLAYERDATA: currency: eeset ,d5 tobesaved");

			PlayerPrefs.Save();

			// Listeners get the stored value after the cap, which is not always the value that was
			// assigned.
			if(OnCurrencyChanged != null)
				OnCurrencyChanged(result);
		}
	}

	public static int totalGems
	{
		get
		{
			if(PlayerPrefs.HasKey("totalGems"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("totalGems")), out result))
					return 0;
				return result;

			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("totalGems", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	// gems after calculation
	public static int gems
	{
		// Mirrors currency with the keys aGems, cGems and eeset_gem, and converts the old
		// availableGems value the same way.
		get
		{
			int result = 0;

			if(!PlayerPrefs.HasKey("cGems"))
			{
				if(PlayerPrefs.HasKey("availableGems"))
				{
					
					// Unlike currency, an old gem value that does not parse is written back as 0
					// through the setter. This creates cGems and ends the conversion for good.
					if(!int.TryParse(Decrypt(PlayerPrefs.GetString("availableGems")), out result))
						return gems=0;

					// max checking
					if(result > 500000000)
					{
						result = 500;
					}

					// save the result
					gems = result;
				}
			}
			else
			{
				// has new cGems
				if(PlayerPrefs.HasKey("aGems"))
				{
					// A missing cGems or eeset_gem reads as an empty string from PlayerPrefs, so
					// the hash checks fail and the result is 0.
					string strGems = Decrypt(PlayerPrefs.GetString("aGems"));

					if(!int.TryParse(strGems, out result))
						result = 0;

					// verify md5 hashs
					if( !GameController.VerifyMd5Hash(strGems, PlayerPrefs.GetString("cGems")) ||
						!GameController.VerifyMd5Hash(PlayerPrefs.GetString("cGems"), PlayerPrefs.GetString("eeset_gem")) )
					{
						result = 0;
					}
				}
			}

			return result;
		}
		// Same three-key write as currency: aGems, then cGems as MD5 of the text, then eeset_gem
		// as MD5 of cGems.
		set
		{
			// check max value
			var result = value;

			// max checking
			if(result > 500000000)
				result = 500;


			// value
			PlayerPrefs.SetString("aGems", Encrypt(result.ToString()));

			// md5 cGems <gems>
			PlayerPrefs.SetString("cGems", GameController.GetMd5Hash(result.ToString()));

			// md5 eeset_gem <cGems <gems>>
			PlayerPrefs.SetString("eeset_gem", GameController.GetMd5Hash(PlayerPrefs.GetString("cGems")));

			PlayerPrefs.Save();

			if(OnGemChanged != null)
				OnGemChanged(result);
		}
	}

	public static int highestMultiplier
	{
		get
		{
			if(PlayerPrefs.HasKey("highestMultiplier"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("highestMultiplier")), out result))
					return 0;
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("highestMultiplier", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Float settings are stored as float.ToString text; anything missing or unparsable reads as 1.
	/// </summary>
	public static float settingsSensitivity
	{
		get
		{
			if(PlayerPrefs.HasKey("settingsSensitivity"))
			{
				float result;
				if(!float.TryParse(Decrypt(PlayerPrefs.GetString("settingsSensitivity")), out result))
					return 1f;
				return result;
			}
			else
				return 1f;
		}
		set
		{
			PlayerPrefs.SetString("settingsSensitivity", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static float settingsSoundVolume
	{
		get
		{
			if(PlayerPrefs.HasKey("settingsSoundVolume"))
			{
				float result;
				if(!float.TryParse(Decrypt(PlayerPrefs.GetString("settingsSoundVolume")), out result))
					return 1f;
				return result;
			}
			else
				return 1f;
		}
		set
		{
			PlayerPrefs.SetString("settingsSoundVolume", Encrypt(value.ToString()));
			PlayerPrefs.Save();
			// Raised with the assigned value, after the save.
			if(OnSoundVolumeChanged != null)
				OnSoundVolumeChanged(value);			
		}
	}

	public static float settingsMusicVolume
	{
		get
		{
			if(PlayerPrefs.HasKey("settingsMusicVolume"))
			{
				float result;
				if(!float.TryParse(Decrypt(PlayerPrefs.GetString("settingsMusicVolume")), out result))
					return 1f;
				return result;
			}
			else
				return 1f;
		}
		set
		{
			PlayerPrefs.SetString("settingsMusicVolume", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// The default is -1, not 0, so an absent key reads differently from a stored 0.
	/// </summary>
	public static int currentRoadTutorialProgress
	{
		get
		{
			if(PlayerPrefs.HasKey("currentRoadTutorialProgress"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("currentRoadTutorialProgress")), out result))
					return -1;
				return result;
			}
			else
				return -1;
		}
		set
		{
			PlayerPrefs.SetString("currentRoadTutorialProgress", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Power-up levels default to 1 when absent or unparsable, unlike the counters that default to
	/// 0.
	/// </summary>
	public static int powerupMagnet
	{
		get
		{
			if(PlayerPrefs.HasKey("powerupMagnet"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("powerupMagnet")), out result))
					return 1;
				return result;
			}
			else
				return 1;
		}
		set
		{
			PlayerPrefs.SetString("powerupMagnet", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static int powerupMegaCoin
	{
		get
		{
			if(PlayerPrefs.HasKey("powerupMegaCoin"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("powerupMegaCoin")), out result))
					return 1;
				return result;
			}
			else
				return 1;
		}
		set
		{
			PlayerPrefs.SetString("powerupMegaCoin", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static int powerupInvisibility
	{
		get
		{
			if(PlayerPrefs.HasKey("powerupInvisibility"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("powerupInvisibility")), out result))
					return 1;
				return result;
			}
			else
				return 1;
		}
		set
		{
			PlayerPrefs.SetString("powerupInvisibility", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static int powerupBoost
	{
		get
		{
			if(PlayerPrefs.HasKey("powerupBoost"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("powerupBoost")), out result))
					return 1;
				return result;
			}
			else
				return 1;
		}
		set
		{
			PlayerPrefs.SetString("powerupBoost", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}
	// coin values
	public static int powerupCoinValues
	{
		get
		{
			if(PlayerPrefs.HasKey("powerupCoinValues"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("powerupCoinValues")), out result))
					return 1;
				return result;
			}
			else
				return 1;
		}
		set
		{
			PlayerPrefs.SetString("powerupCoinValues", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static int utilsResurrect
	{
		get
		{
			if(PlayerPrefs.HasKey("utilsResurrect"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("utilsResurrect")), out result))
					return 0;
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("utilsResurrect", Encrypt(value.ToString()));
			PlayerPrefs.Save();
			if(OnUtilsResurrectChanged != null)
				OnUtilsResurrectChanged(value);
		}
	}

	public static int utilsAhead1000
	{
		get
		{
			if(PlayerPrefs.HasKey("utilsAhead1000"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("utilsAhead1000")), out result))
					return 0;
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("utilsAhead1000", Encrypt(value.ToString()));
			PlayerPrefs.Save();
			if(OnUtilsAhead1000Changed != null)
			OnUtilsAhead1000Changed(value);
		}
	}

	public static int utilsAhead2500
	{
		get
		{
			if(PlayerPrefs.HasKey("utilsAhead2500"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("utilsAhead2500")), out result))
					return 0;
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("utilsAhead2500", Encrypt(value.ToString()));
			PlayerPrefs.Save();
			if(OnUtilsAhead2500Changed != null)
			OnUtilsAhead2500Changed(value);
		}
	}

	// utils upgrade per character
	public static int utilsHelmet
	{
		// The key is rebuilt on every access from currentCharacter; switching the character
		// switches which slot this reads and writes.
		get
		{
			// For example, with currentCharacter "rabbit" this reads "utilsHelmet_rabbit".
			if(PlayerPrefs.HasKey("utilsHelmet_" + currentCharacter))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("utilsHelmet_" + currentCharacter)), out result))
					return 0;
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("utilsHelmet_" + currentCharacter, Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static int utilsBoots
	{
		get
		{
			if(PlayerPrefs.HasKey("utilsBoots_" + currentCharacter))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("utilsBoots_" + currentCharacter)), out result))
					return 0;
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("utilsBoots_" + currentCharacter, Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static int utilsShield
	{
		get
		{
			if(PlayerPrefs.HasKey("utilsShield_" + currentCharacter))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("utilsShield_" + currentCharacter)), out result))
					return 0;
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("utilsShield_" + currentCharacter, Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static bool isUtilsHelmetEquipied
	{
		// Equip flags default to true, so a character with no saved flag counts as equipped.
		get
		{
			if(PlayerPrefs.HasKey("isUtilsHelmetEquipied_" + currentCharacter))
			{
				bool result;
				if(!bool.TryParse(Decrypt(PlayerPrefs.GetString("isUtilsHelmetEquipied_" + currentCharacter)), out result)) 
					return true;
				return result;
			}
			else
				return true;
		}
		set
		{
			PlayerPrefs.SetString("isUtilsHelmetEquipied_" + currentCharacter, Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static bool isUtilsBootsEquipied
	{
		get
		{
			if(PlayerPrefs.HasKey("isUtilsBootsEquipied_" + currentCharacter))
			{
				bool result;
				if(!bool.TryParse(Decrypt(PlayerPrefs.GetString("isUtilsBootsEquipied_" + currentCharacter)), out result)) 
					return true;
				return result;
			}
			else
				return true;
		}
		set
		{
			PlayerPrefs.SetString("isUtilsBootsEquipied_" + currentCharacter, Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static bool isUtilsShieldEquipied
	{
		get
		{
			if(PlayerPrefs.HasKey("isUtilsShieldEquipied_" + currentCharacter))
			{
				bool result;
				if(!bool.TryParse(Decrypt(PlayerPrefs.GetString("isUtilsShieldEquipied_" + currentCharacter)), out result)) 
					return true;
				return result;
			}
			else
				return true;
		}
		set
		{
			PlayerPrefs.SetString("isUtilsShieldEquipied_" + currentCharacter, Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static bool isFirstTimeInCharStore
	{
		get
		{
			if(PlayerPrefs.HasKey("isFirstTimeInCharStore"))
			{
				bool result;
				if(!bool.TryParse(Decrypt(PlayerPrefs.GetString("isFirstTimeInCharStore")), out result))
				{
					return true;
				}

				return result;
			}
			else
				return true;
		}
		set
		{
			PlayerPrefs.SetString("isFirstTimeInCharStore", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// The key is the enum member's name, so renaming a MissionList member orphans its saved state.
	/// </summary>
	public static bool getMission(MissionsController.MissionList mission)
	{
		// get the value
		string key = mission.ToString();
		if(!PlayerPrefs.HasKey(key))
		{
			return false;
		}

		bool result;

		if(!bool.TryParse(Decrypt(PlayerPrefs.GetString(key)), out result))
			return false;

		return result;
	}
	public static void setMission(MissionsController.MissionList mission, bool value)
	{
		// save the value
		PlayerPrefs.SetString(mission.ToString(), Encrypt(value.ToString()));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Walks the integer indexes 0 to Length-1 and casts each to MissionList, which relies on the
	/// enum's values running from 0 without gaps.
	/// </summary>
	public static int getAchievedMissionCount()
	{
		var missions = Enum.GetValues(typeof(MissionsController.MissionList));
		int count = 0;
		for(int i = 0 ; i < missions.Length ; i++)
		{
			if(getMission((MissionsController.MissionList) i) )
			{
				count ++;
			}
		}
		return count;
	}

	/// <summary>
	/// Returns the first index, in that order, whose flag is not true; if every flag is true it
	/// returns END_MISSIONS.
	/// </summary>
	public static MissionsController.MissionList getNextMission()
	{
		var missions = Enum.GetValues(typeof(MissionsController.MissionList));
		for(int i = 0 ; i < missions.Length ; i++)
		{
			if(!getMission((MissionsController.MissionList) i) )
			{
				return (MissionsController.MissionList) i;
			}
		}
		return MissionsController.MissionList.END_MISSIONS;
	}

	/// <summary>
	/// Times are kept as opaque encrypted strings; callers format and parse them, and an absent key
	/// gives string.Empty.
	/// </summary>
	public static string lastPromotionTime
	{
		get
		{
			if(PlayerPrefs.HasKey("lastPromotionTime"))
			{
				return Decrypt(PlayerPrefs.GetString("lastPromotionTime"));
			}
			else
				return string.Empty;
		}
		set
		{
			PlayerPrefs.SetString("lastPromotionTime", Encrypt(value));
			PlayerPrefs.Save();
		}
	}

	public static string lastBoughtCharTime
	{
		get
		{
			if(PlayerPrefs.HasKey("lastBoughtCharTime"))
			{
				return Decrypt(PlayerPrefs.GetString("lastBoughtCharTime"));
			}
			else
				return string.Empty;
		}
		set
		{
			PlayerPrefs.SetString("lastBoughtCharTime", Encrypt(value));
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// True only if the stored text parses as a DateTime under the current culture; a key that
	/// exists but holds bad text gives false.
	/// </summary>
	public static bool HasFirstTimeLoginDate
	{
		get
		{
			if(PlayerPrefs.HasKey("firstTimeLoginDate"))
			{
				System.DateTime result;
				return DateTime.TryParse(firstTimeLoginDate, out result);
			}
			return false;
		}
	}

	/// <summary>
	/// Stored and read as plain text, without Encrypt or Decrypt, unlike the other time strings.
	/// </summary>
	public static string firstTimeLoginDate
	{
		get
		{
			if(PlayerPrefs.HasKey("firstTimeLoginDate"))
			{
				return PlayerPrefs.GetString("firstTimeLoginDate");
			}
			else
				return string.Empty;
		}
		set
		{
			PlayerPrefs.SetString("firstTimeLoginDate", value);
			PlayerPrefs.Save();
		}
	}

	public static int numCollectedStamp
	{
		get
		{
			if(PlayerPrefs.HasKey("collectedStamp"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("collectedStamp")), out result))
				{
					return 0;
				}
				return result;
			}
			else 
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("collectedStamp", Encrypt(value.ToString()));
			PlayerPrefs.Save();

		}
	}

	public static string nextCollectStampTime
	{
		get
		{
			if(PlayerPrefs.HasKey("nextCollectStampTime"))
			{
				return Decrypt(PlayerPrefs.GetString("nextCollectStampTime"));
			}
			else
				return string.Empty;
		}
		set
		{
			PlayerPrefs.SetString("nextCollectStampTime", Encrypt(value));
			PlayerPrefs.Save();
		}
	}

	public static int numKillsBySlideFail
	{
		get
		{
			if(PlayerPrefs.HasKey("numKillsBySlideFail"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("numKillsBySlideFail")), out result))
				{
					return 0;
				}
				return result;
			}
			else 
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("numKillsBySlideFail", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static int numKillsByGap
	{
		get
		{
			if(PlayerPrefs.HasKey("numKillsByGap"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("numKillsByGap")), out result))
				{
					return 0;
				}
				return result;
			}
			else 
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("numKillsByGap", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}
	
	public static int numOfKillsByCrash
	{
		get
		{
			if(PlayerPrefs.HasKey("numOfKillsByCrash"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("numOfKillsByCrash")), out result))
				{
					return 0;
				}
				return result;
			}
			else 
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("numOfKillsByCrash", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Plain text. The fallback below is not saved, so every read without a stored key recomputes
	/// it from the scene settings.
	/// </summary>
	public static string currentCharacter
	{
		get
		{
			if(PlayerPrefs.HasKey("currentCharacter"))
			{
				return PlayerPrefs.GetString("currentCharacter");
			}
			else
			{
				// When no character is stored, the scene settings choose the default.
				var charInfo = GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo();
				
				//Hack for xmas
				if(charInfo.hasXmasOrder)
				{
					if(GameCharSceneSetting.GetGameCharSceneSetting().isDefaultXmasPuppy )
					{
						// Reading the default can write data: it unlocks "Puppy_Cos_8" and raises
						// numCharactersUnlocked the first time.
						if(!getCharacterUnlocked("Puppy_Cos_8"))
						{
							setCharacterUnlocked("Puppy_Cos_8", true);
						}
						return "Puppy_Cos_8";
					}
					else
					{
						return GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().ownedChar;
					}
				}
				else
				{
					return GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().ownedChar;
				}
			}
		}
		set
		{
			PlayerPrefs.SetString("currentCharacter", value);
			PlayerPrefs.Save();
		}
	}

	public static int numCharactersUnlocked
	{
		get
		{
			if(PlayerPrefs.HasKey("numCharactersUnlocked"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("numCharactersUnlocked")), out result))
					return 0;
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("numCharactersUnlocked", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Reads the isCharacterBuyable_ flag, which only setCharacterUnlocked writes.
	/// </summary>
	public static bool isCharacterBuyable(string character)
	{
		// get the value
		string s = character;
		if(!PlayerPrefs.HasKey("isCharacterBuyable_" + s))
		{
			return false;
		}
		
		bool result;
		
		if(!bool.TryParse(Decrypt(PlayerPrefs.GetString("isCharacterBuyable_" + s)), out result))
			return false;
		
		return result;
	}
	
	/// <summary>
	/// The unlock flag uses the bare character name as its key.
	/// </summary>
	public static bool getCharacterUnlocked(string character)
	{
		// get the value
		string s = character;
		if(!PlayerPrefs.HasKey(s))
		{
			return false;
		}

		bool result;

		if(!bool.TryParse(Decrypt(PlayerPrefs.GetString(s)), out result))
			return false;

		return result;
	}
	/// <summary>
	/// Keeps numCharactersUnlocked in step with the flags by changing it only when the state
	/// actually flips.
	/// </summary>
	public static void setCharacterUnlocked(string character, bool value)
	{
		// Setting true twice for "panda" raises the count once; setting false on a locked
		// character leaves it unchanged.
		if(value && !getCharacterUnlocked(character))
		{
			numCharactersUnlocked++;
		}
		else if(!value && getCharacterUnlocked(character))
		{
			numCharactersUnlocked--;
		}

		// save the value
		PlayerPrefs.SetString("isCharacterBuyable_" + character.ToString(), Encrypt(value.ToString()));
		// The same value is written to the isCharacterBuyable_ key and to the bare-name key, so
		// both getters agree.
		PlayerPrefs.SetString(character.ToString(), Encrypt(value.ToString()));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Play count for the current character; the same key scheme as GetNumCharacterUsed, which
	/// takes an explicit name.
	/// </summary>
	public static int numCharacterUsed
	{
		get
		{
			string key = "numCharacterUsedInGame_" + currentCharacter;
			if(PlayerPrefs.HasKey(key))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString(key)), out result))
					return 0;
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("numCharacterUsedInGame_" + currentCharacter, Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Reads another character's levels without changing currentCharacter. int.Parse throws
	/// FormatException on decrypted text that is not a number, where the property getters would
	/// return 0.
	/// </summary>
	public static CharactarData GetCharacterData(string playerCharacter)
	{
		CharactarData data = new CharactarData()
		{
			helmetLv = PlayerPrefs.HasKey("utilsHelmet_" + playerCharacter) ? int.Parse(Decrypt(PlayerPrefs.GetString("utilsHelmet_" + playerCharacter))) : 0,
			bootsLv = PlayerPrefs.HasKey("utilsBoots_" + playerCharacter) ? int.Parse(Decrypt(PlayerPrefs.GetString("utilsBoots_" + playerCharacter))) : 0,
			shieldLv = PlayerPrefs.HasKey("utilsShield_" + playerCharacter) ? int.Parse(Decrypt(PlayerPrefs.GetString("utilsShield_" + playerCharacter))) : 0
		};

		return data;
	}

	/// <summary>
	/// Same lookup as numCharacterUsed but for a named character; a missing or unparsable key gives
	/// 0.
	/// </summary>
	public static int GetNumCharacterUsed(string playerCharacter)
	{
		string key = "numCharacterUsedInGame_" + playerCharacter;
		if(PlayerPrefs.HasKey(key))
		{
			int result;
			if(!int.TryParse(Decrypt(PlayerPrefs.GetString(key)), out result))
				return 0;
			return result;
		}
		else
			return 0;
	}

	public static string nextReviewTime
	{
		get
		{
			if(PlayerPrefs.HasKey("nextReviewTime"))
			{
				return Decrypt(PlayerPrefs.GetString("nextReviewTime"));
			}
			else
				return string.Empty;
		}
		set
		{
			PlayerPrefs.SetString("nextReviewTime", Encrypt(value));
			PlayerPrefs.Save();
		}
	}

	public static int AskForReviewTimes
	{
		get
		{
			if(PlayerPrefs.HasKey("AskForReviewTimes"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("AskForReviewTimes")), out result))
				{
					Debug.Log("PLAYERDATA: AskForReviewTimes: has key try parse false");
					return 0;
				}
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("AskForReviewTimes", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// The key includes the current app config version, so after a version change this reads false
	/// until it is set again.
	/// </summary>
	public static bool isReviewed
	{
		get
		{
			if(PlayerPrefs.HasKey("isReviewed_" + AppConfigController.GetCurrentAppConfig().version.ToString()))
			{
				bool result;
				if(!bool.TryParse(Decrypt(PlayerPrefs.GetString("isReviewed_" + AppConfigController.GetCurrentAppConfig().version.ToString())), out result))
				{
					return false;
				}
				return result;
			}
			else
				return false;
		}
		set
		{
			PlayerPrefs.SetString("isReviewed_" + AppConfigController.GetCurrentAppConfig().version.ToString(), Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static string lastTimeCheckReferral
	{
		get
		{
			if(PlayerPrefs.HasKey("lastTimeCheckReferral"))
			{
				return Decrypt(PlayerPrefs.GetString("lastTimeCheckReferral"));
			}
			else
				return string.Empty;
		}
		set
		{
			PlayerPrefs.SetString("lastTimeCheckReferral", Encrypt(value));
			PlayerPrefs.Save();
		}
	}

	public static string referralCode
	{
		get
		{
			if(PlayerPrefs.HasKey("referralCode"))
			{
				return Decrypt(PlayerPrefs.GetString("referralCode"));
			}
			else
				return string.Empty;
		}
		set
		{
			PlayerPrefs.SetString("referralCode", Encrypt(value));
			PlayerPrefs.Save();
		}
	}

	public static int referredFriends
	{
		get
		{
			if(PlayerPrefs.HasKey("referredFriends"))
			{
				int result;
				if(!int.TryParse(Decrypt(PlayerPrefs.GetString("referredFriends")), out result))
				{
					Debug.Log("PLAYERDATA: referredFriends: has key try parse false");
					return 0;
				}
				return result;
			}
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString("referredFriends", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static bool referralCodeEntered
	{
		get
		{
			if(PlayerPrefs.HasKey("referralCodeEntered"))
			{
				bool result;
				if(!bool.TryParse(Decrypt(PlayerPrefs.GetString("referralCodeEntered")), out result))
				{
					return false;
				}
				return result;
			}
			else
				return false;
		}
		set
		{
			PlayerPrefs.SetString("referralCodeEntered", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static bool referralCodeShared
	{
		get
		{
			if(PlayerPrefs.HasKey("referralCodeShared"))
			{
				bool result;
				if(!bool.TryParse(Decrypt(PlayerPrefs.GetString("referralCodeShared")), out result))
				{
					return false;
				}
				return result;
			}
			else
				return false;
		}
		set
		{
			PlayerPrefs.SetString("referralCodeShared", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// A new TEA instance for each call; both directions use _key, so InitSaves must have run
	/// before any property is read or written.
	/// </summary>
	private static string Encrypt(string data)
	{
		var encryptor = new TEA();

		return encryptor.Encrypt(data, _key);
	}
	
	private static string Decrypt(string data)
	{
		var decryptor = new TEA();

		return decryptor.Decrypt(data, _key);
	}

	public static bool lastTimeHaveSentAchievement
	{
		get
		{
			if(PlayerPrefs.HasKey("lastTimeHaveSentAchievement"))
			{
				bool result;
				
				if(!bool.TryParse(Decrypt(PlayerPrefs.GetString("lastTimeHaveSentAchievement")), out result))
				{
					return false;
				}
				return result;
			}
			else
				return false;
		}
		set
		{
			PlayerPrefs.SetString("lastTimeHaveSentAchievement", Encrypt(value.ToString()));
			PlayerPrefs.Save();
		}
	}

	public static int energy
	{
		get
		{
			return 9999999;
		}
		// Stores the value encrypted and notifies listeners with the assigned value.
		set
		{
			PlayerPrefs.SetString("energy", Encrypt(value.ToString()));
			PlayerPrefs.Save();
			
			if(OnEnergyChanged != null)
				OnEnergyChanged(value);
			
		}
	}

	public static string energyChargeStartTime
	{
		get
		{
			if(PlayerPrefs.HasKey("energyChargeStartTime"))
			{
				return Decrypt(PlayerPrefs.GetString("energyChargeStartTime"));
			}
			else
				return string.Empty;
		}
		set
		{
			PlayerPrefs.SetString("energyChargeStartTime", Encrypt(value));
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Call once at startup, before any property access. The saveVersion key selects the path:
	/// missing means a first launch, "1" means an earlier format, and "2" needs no work.
	/// </summary>
	public static void InitSaves()
	{	
		// Every later Encrypt and Decrypt uses this install id as the key.
		_key = Muneris.Muneris.GetDeviceId().InstallId;

		// saveVersion is written before convertSaveData so that its PlayerPrefs.Save persists the
		// marker together with the converted values.
		if(!PlayerPrefs.HasKey("saveVersion"))
		{
			_oldkey = "OLD_SAVE_KEY_PLACEHOLDER";
			PlayerPrefs.SetString("saveVersion", "2");

			// Runs before the resets below, so the zeros written afterwards win over any converted
			// score.
			convertSaveData();

            // Set default value
            pendToPostHighestScore = 0;
            // Written with the new key, so a first launch starts with both scores at 0 whatever
            // was migrated.
            highestScore = 0;

            PlayerPrefs.Save();
		}
		else if(PlayerPrefs.GetString("saveVersion") == "1")
		{
			// Old version-1 saves were encrypted with the device's unique identifier.
			_oldkey = SystemInfo.deviceUniqueIdentifier;
			PlayerPrefs.SetString("saveVersion", "2");

			convertSaveData();
		}
    }

	/// <summary>
	/// Decrypts each known key with _oldkey and encrypts it again with _key in place. Keys not in
	/// _allPrefKeys stay as they are. Because _allPrefKeys is static, each call appends the derived
	/// keys again.
	/// </summary>
	private static void convertSaveData()
	{
		TEA decryptor = new TEA();

		// Ten names times nine key forms add ninety keys, for example
		// "isUtilsShieldEquipied_Uran".
		for(int i = 0; i < _charKeySuffixes.Length; i++)
		{
			_allPrefKeys.Add("utilsHelmet_" + _charKeySuffixes[i]);
			_allPrefKeys.Add("utilsBoots_" + _charKeySuffixes[i]);
			_allPrefKeys.Add("utilsShield_" + _charKeySuffixes[i]);
			_allPrefKeys.Add("isUtilsHelmetEquipied_" + _charKeySuffixes[i]);
			_allPrefKeys.Add("isUtilsBootsEquipied_" + _charKeySuffixes[i]);
			_allPrefKeys.Add("isUtilsShieldEquipied_" + _charKeySuffixes[i]);
			_allPrefKeys.Add("isCharacterBuyable_" + _charKeySuffixes[i]);
			_allPrefKeys.Add(_charKeySuffixes[i]);
			_allPrefKeys.Add("numCharacterUsedInGame_" + _charKeySuffixes[i]);
		}
		
		// Mission keys are the enum member names, matching getMission and setMission.
		var missions = Enum.GetValues(typeof(MissionsController.MissionList));
		var iter = missions.GetEnumerator();
		iter.Reset();
		while(iter.MoveNext())
		{
			_allPrefKeys.Add(iter.Current.ToString());
		}

		// Only the review flag for the current version is converted; flags for other versions are
		// left under the old key.
		_allPrefKeys.Add("isReviewed_" + AppConfigController.GetCurrentAppConfig().version.ToString());

		for(int i = 0; i < _allPrefKeys.Count; i++)
		{
			if(PlayerPrefs.HasKey(_allPrefKeys[i]))
			{
				// Keys that are absent are skipped, so a fresh install converts nothing and only
				// writes saveVersion.
				PlayerPrefs.SetString(_allPrefKeys[i], Encrypt(decryptor.Decrypt(PlayerPrefs.GetString(_allPrefKeys[i]), _oldkey)));
			}
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// When online, the price comes from the scene's package mappings and is cached in plain text.
	/// When offline or when the id is not found, the cached price is returned, or string.Empty if
	/// none was cached.
	/// </summary>
	public static string getPriceById(string id)
	{
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			var iapInfo = GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().consumablePackageMappings;
			
			for(int i = 0; i < iapInfo.Length; i++) 
			{
				if(iapInfo[i].packageName == id)
				{
					PlayerPrefs.SetString("IAPPrice_" + id, iapInfo[i].priceWithCurrency);
					Debug.Log("iapInfo [i].priceWithCurrency" + iapInfo[i].priceWithCurrency);
					return iapInfo[i].priceWithCurrency;
				}
			}
		}

		// The cached price is not saved to disk here; it lasts only until a later PlayerPrefs.Save
		// flushes it.
		if(PlayerPrefs.HasKey("IAPPrice_" + id))
		{
			Debug.Log("GetPriceById:HasKey: " + id.ToString());
			return PlayerPrefs.GetString("IAPPrice_" + id);
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Plain text and not flushed, like the cache write in getPriceById.
	/// </summary>
	public static void setPriceById(string id, string price)
	{
		PlayerPrefs.SetString("IAPPrice_" + id, price);
	}

	/// <summary>
	/// Unlike the price, the cached quantity wins even when online; the mappings are read only on a
	/// cache miss, and an unknown id gives 0.
	/// </summary>
	public static int getQuantityById(string id)
	{
		if(PlayerPrefs.HasKey("IAPQuantity_" + id))
		{
			return PlayerPrefs.GetInt("IAPQuantity_" + id);
		}

		Debug.Log("GetQuantityById: " + id.ToString()  + " return local quantity");
		var iapInfo = GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().consumablePackageMappings;
		
		for(int i = 0; i < iapInfo.Length; i++) 
		{
			if(iapInfo[i].packageName == id)
			{
				PlayerPrefs.SetInt("IAPQuantity_" + id, iapInfo[i].quantity);

				return iapInfo[i].quantity;
			}
		}
		return 0;
	}
	
	public static void setQuantityById(string id, int quantity)
	{
		PlayerPrefs.SetInt("IAPQuantity_" + id, quantity);
	}


	// Luck Draw Number
	public static int luckyDrawCount
	{	
		// A plain int under "DAILYBONUS_luckyDrawCount", neither encrypted nor flushed by this
		// setter.
		get
		{
			return PlayerPrefs.GetInt("DAILYBONUS_luckyDrawCount", 0);
		}	
		set
		{
			PlayerPrefs.SetInt("DAILYBONUS_luckyDrawCount", value);
		}	
	}
}
