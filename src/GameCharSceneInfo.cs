/*
 * The inspector entry of one app in GameCharSceneSetting, keyed by bundle id: its languages,
 * character series and controls, the owned and seasonal characters, which services and continues
 * it offers, leaderboard ids, and the prices of characters, packages, power-ups, utilities, daily
 * rewards and the mission achievements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameCharSceneInfo {
	public string bundleID;
	public TextAsset[] language = new TextAsset[0];
	public GameSeries gameSeries;
	public GameControlType gameControlType;

	public string ownedChar;
	public bool hasXmasOrder;

	public bool hasFacebook;
	public bool hasAmazonGameCircle;
	public bool canGooglePlayServices;

	public bool canContinue;
	public bool continueByVideo;
	public int maxContinueTimes;

	public string scoreLeaderboardID;
	public string distanceLeaderboardID;

	public List<CharPricingInfo> charPricing = new List<CharPricingInfo>();
	public ConsumablePackageMapping[] consumablePackageMappings = new ConsumablePackageMapping[0];
	public PowerupMapping[] powerupMappings = new PowerupMapping[0];
	public UtilMapping[] utilMappings = new UtilMapping[0];
	public DailyRewardMapping[] dailyRewardMappings = new DailyRewardMapping[0];
	public List<MissionAchievement> missionAchievementList = new List<MissionAchievement>();

	/// <summary>
	/// A copy with its own lists and arrays; the entries in them are shared with this one.
	/// </summary>
	public object Clone () {
		GameCharSceneInfo copy = (GameCharSceneInfo)MemberwiseClone();
		copy.language = (TextAsset[])language.Clone();
		copy.charPricing = new List<CharPricingInfo>(charPricing);
		copy.consumablePackageMappings = (ConsumablePackageMapping[])consumablePackageMappings.Clone();
		copy.powerupMappings = (PowerupMapping[])powerupMappings.Clone();
		copy.utilMappings = (UtilMapping[])utilMappings.Clone();
		copy.dailyRewardMappings = (DailyRewardMapping[])dailyRewardMappings.Clone();
		copy.missionAchievementList = new List<MissionAchievement>(missionAchievementList);
		return copy;
	}
}
