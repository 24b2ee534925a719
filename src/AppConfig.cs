/*
 * The settings of one app build, filled in the inspector of the scene's AppConfigController:
 * bundle id and platform, version, the texts (localization keys) of the quit and review dialogs,
 * web links, and the ids the game services and the store use.
 */
[System.Serializable]
public class AppConfig {
	public string bundleID;
	public Platform platform;
	public string version;

	public string quitAppTitle;
	public string quitAppDesc1;
	public string quitAppDesc2;
	public string quitAppConfirmText;
	public string quitAppCancelText;

	public string reviewAppTitle;
	public string reviewAppDesc;

	public string privacyPolicyLink;
	public string facebookPageLink;
	public string googlePlayStoreLink;

	public string googleGameServicesID;
	public string productSKUPrefix;
	public string facebookID;
	public string facebookPostName;
}
