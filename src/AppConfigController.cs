/*
 * Holds the scene's app config. The instance registers itself in Awake, so GetCurrentAppConfig
 * answers from then on; scripts that read it in their own Awake need this object created first.
 * Being the scene's first object, it also opens the saves and stamps the first login date.
 */
using UnityEngine;

public class AppConfigController : MonoBehaviour {
	public AppConfig appConfig = new AppConfig();

	private static AppConfigController _instance;

	void Awake () {
		_instance = this;
		PlayerData.InitSaves();
		if (!PlayerData.HasFirstTimeLoginDate)
			PlayerData.firstTimeLoginDate = TimeManager.GetCurrentDateTime().ToString();
	}

	public static AppConfig GetCurrentAppConfig () {
		return _instance.appConfig;
	}
}
