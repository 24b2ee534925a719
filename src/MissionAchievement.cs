/*
 * Links a mission to its Play Games achievement key and its reward in an app entry.
 */
[System.Serializable]
public class MissionAchievement {
	public MissionsController.MissionList missionKey;
	public string missionGoogleKey;
	public MissionReward missionReward;
}
