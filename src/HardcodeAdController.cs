/*
 * Keeps one persistent instance that turns the Muneris cargo table into downloaded ad units, picks
 * an eligible ad and shows it on a plane seen by a dedicated camera. onGameInit runs on Start, on
 * regaining focus and from OnMissionReport, and it starts coroutines that download images and
 * write into adUnitDict. GetAvailableAD picks a random unit still under its display cap,
 * preferring one other than the last shown. ShowAd then displays it, counts the showing in
 * PlayerPrefs and registers a blackout view. While an ad is showing, Update routes taps to the
 * link or to the close button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One ad entry from the cargo. A negative maxDisplayTimes means no cap, and zero means the ad is
/// never eligible.
/// </summary>
[System.Serializable]
public class AdUnit {

	public string identifier;
	public string adImgUrl;
	public Texture adTexture;
	public string link;
	public int maxDisplayTimes;	

	public AdUnit(string identifier, string adImgUrl, Texture adTexture, string link, int maxDisplayTimes) {
		this.identifier = identifier;
		this.adImgUrl = adImgUrl;
		this.adTexture = adTexture;
		this.link = link;
		this.maxDisplayTimes = maxDisplayTimes;
	}
}

/// <summary>
/// HARDCODE ADS
/// The ad units are read from 'hardcode_ads_full' in the Muneris cargo (ad id, ad image url, ad link, max display times)
/// and their images are downloaded.
/// 
/// The ad plane is shown by its own camera on the layer named in "layer" (HardcodeAd by default).
/// Tapping the ad texture opens its link, tapping the close button hides the ad.
///
/// TO SHOW AD
/// use this 
/// HardcodeAdController.ShowAd()
/// </summary>
public class HardcodeAdController : MonoBehaviour {

	/// <summary>
	/// Set by _ShowAd and cleared by _HideAd, and Update handles taps only while it is true.
	/// </summary>
	public static bool isShowingAd = false;

	/// <summary>
	/// Kept in PlayerPrefs as "True"/"False" text, so it survives restarts. The getter seeds
	/// "False" when the key is missing so that bool.Parse always has input.
	/// </summary>
	public static bool isPendingAdReward {
		get {
			if (!PlayerPrefs.HasKey("IsPendingAdReward")) {
				PlayerPrefs.SetString("IsPendingAdReward",false.ToString());
			}
			return bool.Parse(PlayerPrefs.GetString("IsPendingAdReward"));
		}
		set {
			PlayerPrefs.SetString("IsPendingAdReward",value.ToString());
		}
	}

	/// <summary>
	/// True whenever the pointer is currently over any collider on the ad layer, shown or not.
	/// </summary>
	public static bool isAdBlocking {

		get {
			return instance.RaycastAdObj () != null;
		}
	}

	public Animation adPlaneAnim;
	public GameObject background;
	public Camera adCamera;
	public Transform adTextureObj;
	public Transform adCloseButton;

	public string layer = "HardcodeAd";

	private Dictionary<string,AdUnit> adUnitDict;

	private int adLayerMask;
	private int currentAdIndex;
	private string currentAdId;

	private string lastAdId;

	/// <summary>
	/// The first instance is kept across scenes, and the static entry points all go through it.
	/// </summary>
	private static HardcodeAdController instance;

	/// <summary>
	/// Raised while _GetAvailableAD scans adUnitDict. Download coroutines wait for it to clear
	/// before writing their unit.
	/// </summary>
	private static bool isSecurityBlock;

	// Use this for initialization
	void Awake () {

		// A later copy in a new scene passes its background to the surviving instance and destroys
		// itself. The return keeps the copy from initialising anything.
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			instance.background = background;
			Destroy (gameObject);
			return;
		}

		// Bit mask for the single layer named in layer, used so that raycasts hit only the ad
		// objects.
		adLayerMask = 1 << LayerMask.NameToLayer (layer);
		adUnitDict = new Dictionary<string, AdUnit> ();

		lastAdId = string.Empty;

	}

	void OnDestroy() {

	}

	void OnApplicationFocus(bool isFocus) {


		if (isFocus) {
		
			onGameInit ();
		}


	}

	public static void OnMissionReport () {

		instance.onGameInit();

	}

	void Start() {
		onGameInit();
	}
	
	void onGameInit() {

		// Offline, nothing is fetched, and units already loaded stay as they are.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}

		Debug.Log("do ongameinit");

		Hashtable cargo = Muneris.Muneris.GetCargo();
		
		if (cargo == null || cargo.ToString() == string.Empty || cargo == new Hashtable() || !cargo.ContainsKey("hardcode_ads_full")) {
			Debug.Log("no cargo");
			return;
		}
		
		// Each entry of this table is keyed by ad id and holds "img", "url" and "max_display"
		// values.
		cargo = cargo["hardcode_ads_full"] as Hashtable;
		
		List<string> castListKeys = cargo.Keys.Cast<string>().ToList();
		string tKey = string.Empty;
		Hashtable castTable = new Hashtable();

		Debug.Log("cast list keys : count == " + castListKeys.Count);

		for (int i = 0; i < castListKeys.Count; i++) {

			tKey = castListKeys[i];
			castTable = cargo[tKey] as Hashtable;
			// The entry key is stored inside the entry table so that the download coroutines,
			// which receive only the table, know which dict key to write.
			castTable.Add("ENTRY_KEY",tKey);

			//check if this ads has already been in the dict/or not
			//if it already is - don't dowload again

			if (adUnitDict.Count > 0) {

				if (adUnitDict.ContainsKey(tKey)) {

					//check if banner is changed?
					if (adUnitDict[tKey].adImgUrl.Equals(castTable["img"].ToString())) {
						//if not : just update maxdisplaytimes etc.
						adUnitDict[tKey] = new AdUnit(tKey,adUnitDict[tKey].adImgUrl,adUnitDict[tKey].adTexture,castTable["url"].ToString(),int.Parse(castTable["max_display"].ToString()));
						
						Debug.Log("[update adunitdict] renew without img: " + tKey);
					} else {
						// The image URL changed, so the image is downloaded again. The old unit
						// stays usable until the new one replaces it.
						StartCoroutine(RenewAdUnit(castTable));
						Debug.Log("[update adunitdict] renew " + tKey);
					}

				} else {
					StartCoroutine(DownloadImage(castTable));
					Debug.Log("[update adunitdict] add " + tKey);

				}

			} else {
				StartCoroutine(DownloadImage(castTable));
				Debug.Log("[update adunitdict 0] add " + tKey);
			}
		}	
		
	}

	IEnumerator DownloadImage(Hashtable ad) {

		Debug.Log("[add] start download img: " + ad["img"].ToString());

		// if it's not in the dict : download
		WWW www = new WWW(ad["img"].ToString());	
		yield return www;
		
		// On failure no unit is added, so the key is still missing on the next onGameInit and the
		// download is tried again.
		if (www.error != null) {
			Debug.Log("error happened when downloading img: " + ad["img"].ToString() + " : " + www.error);
			yield break;
		}

		//wait if security is blocking
		while (isSecurityBlock) {
			yield return 1;
		}
		
		// The key comes from ENTRY_KEY. The display cap is parsed from text, so a non-numeric
		// max_display throws here.
		adUnitDict[ad["ENTRY_KEY"].ToString()] = new AdUnit(ad["ENTRY_KEY"].ToString(),ad["img"].ToString(),www.texture,ad["url"].ToString(),int.Parse(ad["max_display"].ToString()));
		
		Debug.Log("[coroutine] add " + ad["ENTRY_KEY"].ToString() + " done");	

	}

	IEnumerator RenewAdUnit(Hashtable ad) {

		Debug.Log("[renew] start download img: " + ad["img"].ToString());

		WWW www = new WWW(ad["img"].ToString());	
		yield return www;
		
		if (www.error != null) {
			Debug.Log("error happened when downloading img: " + ad["img"].ToString() + " : " + www.error);
			// On failure the old unit keeps its old image URL, so the next onGameInit sees the
			// mismatch and retries.
			yield break;
		}
		
		//wait if security is blocking
		while (isSecurityBlock) {
			yield return 1;
		}

		string key = ad["ENTRY_KEY"].ToString();
		adUnitDict[key] = new AdUnit(ad["ENTRY_KEY"].ToString(),ad["img"].ToString(),www.texture,ad["url"].ToString(),int.Parse(ad["max_display"].ToString()));
		
		Debug.Log("[coroutine] renew " + ad["ENTRY_KEY"].ToString() + " done");	
		
	}

	// Update is called once per frame
	void Update () {
	
		// Input.GetMouseButtonDown(0) also reports the first touch on mobile. Hits on anything
		// other than the two ad objects are ignored.
		if (isShowingAd && Input.GetMouseButtonDown (0)) {

			Transform hitObj = RaycastAdObj();

			if (hitObj == adTextureObj) {

				ClickedAd();
				
			} else if (hitObj == adCloseButton) {

				_HideAd();
			}	

		}

	}

	Transform RaycastAdObj() {
		
		RaycastHit raycastHit;	
		
		// The ray is cast from adCamera, not the main camera, and through adLayerMask only, so
		// game objects behind the ad never count.
		if (Physics.Raycast (adCamera.ScreenPointToRay (Input.mousePosition), out raycastHit, Mathf.Infinity, adLayerMask)) {				
			return raycastHit.transform;			
		}
		
		return null;
	}

	public static void ShowAd(string key = "") {

		if (!instance) {
			Debug.Log("NOT INIT HardcodeAdController");
			return;
		}

		instance._ShowAd(key);
	}

	public static void HideAd() {
		if (!instance) {
			Debug.Log("NOT INIT HardcodeAdController");
			return;
		}
		
		instance._HideAd ();
	}

	/// <summary>
	/// The key is checked again here, so a showing never exceeds the ad's cap, even if the key was
	/// obtained earlier.
	/// </summary>
	void _ShowAd(string key = "") {

		bool isValid = IsAdAvailable (key);

		if (!isValid) {
			return;
		}

		currentAdId = key;
		SetAdObject ();
		// The count is stored per ad as HARDCODEAD_<id>_TimesDisplayed and rises on every showing,
		// whether or not the ad is then clicked.
		PlayerPrefs.SetInt ("HARDCODEAD_" + currentAdId + "_TimesDisplayed", PlayerPrefs.GetInt ("HARDCODEAD_" + currentAdId + "_TimesDisplayed", 0) + 1);

		// Remembered so that the next GetAvailableAD call prefers a different ad.
		lastAdId = currentAdId;

		adPlaneAnim.Play ("AdPlaneFlyInAnimation");
		if (background) {
			background.SetActive(true);
		}
		isShowingAd = true;
		// _HideAd removes this same view, so each show must be paired with a hide.
		MenuController.GetInstance().AddView(UIViewType.HardcodeAdBlackOut);
	
	}

	public static bool IsAdAvailable(string key) {
		if (instance == null) {
			Debug.LogError("HardcodeAdController not initialized");
			return false;
		}
		
		return instance._IsAdAvailable (key);
	}

	public bool _IsAdAvailable(string key) {
	
		if (adUnitDict.Count == 0) {
			return false;
		}

		// An empty key, which is ShowAd's default, is always rejected.
		if (string.IsNullOrEmpty (key)) {
			return false;
		}

		if (!adUnitDict.ContainsKey(key)) {
			return false;
		}
		
		// && binds tighter than ||. So a cap of 3 allows showings while the count is 0 to 2, a
		// negative cap always passes and a cap of 0 never does.
		bool isValid = PlayerPrefs.GetInt("HARDCODEAD_" + key + "_TimesDisplayed", 0) < adUnitDict[key].maxDisplayTimes && adUnitDict[key].maxDisplayTimes > 0 || adUnitDict[key].maxDisplayTimes < 0;
	
		if (isValid) {
			return true;
		} else {
			return false;
		}

	}

	public static string GetAvailableAD() {

		if (instance == null) {

			Debug.LogError("HardcodeAdController not initialized");
			return string.Empty;

		}

		return instance._GetAvailableAD ();

	}

	/// <summary>
	/// Draws keys at random and removes each one that fails, until one passes or none remain.
	/// tempKey remembers the last key under its cap, even the last shown ad. For example, with ads
	/// A (last shown, under cap) and B (capped), drawing A sets tempKey to A and removes it, then B
	/// fails and is removed, so A is returned. If B were under cap instead, it would end the loop
	/// and be returned.
	/// </summary>
	public string _GetAvailableAD() {

		isSecurityBlock = true;

		string key = string.Empty;
		bool isValid = false;

		if (adUnitDict.Count == 0) {
			Debug.Log("get available ad : no ads");
			isSecurityBlock = false;
			return string.Empty;
		}
		
		// Works on a copy of the keys so that removing rejected candidates never touches
		// adUnitDict.
		List<string> keys = new List<string> (adUnitDict.Keys);
		string tempKey = string.Empty;

		do {
			
			key = keys[Random.Range(0, keys.Count)];

			isValid = PlayerPrefs.GetInt("HARDCODEAD_" + key + "_TimesDisplayed", 0) < adUnitDict[key].maxDisplayTimes && adUnitDict[key].maxDisplayTimes > 0 || adUnitDict[key].maxDisplayTimes < 0;

			if (isValid) {
				tempKey = key;
				isValid = key != lastAdId;
			}
						
			if (!isValid) {
				keys.Remove(key);	
			}
			
		} while (!isValid && keys.Count > 0);

		isValid = !string.IsNullOrEmpty (tempKey);

		keys.Clear ();

		// Every return path clears the flag, so waiting download coroutines can continue.
		isSecurityBlock = false;

		if (isValid) {
			Debug.Log("getavailable: true " + currentAdId);
			return tempKey;
		} else {

			Debug.Log("getavailable: false");
			return string.Empty;
		}

	}


	void _HideAd() {

		// The plane flies out, but the last texture stays on it until the next SetAdObject.
		adPlaneAnim.Play ("AdPlaneFlyOutAnimation");
		if (background) {
			background.SetActive(false);	
		}
		isShowingAd = false;
		currentAdId = string.Empty;
		MenuController.GetInstance().RemoveView(UIViewType.HardcodeAdBlackOut);

	}

	void SetAdObject() {

		Texture origTexture = adUnitDict [currentAdId].adTexture;

		adTextureObj.renderer.material.mainTexture = origTexture;


		// Fits the texture inside an 8x8 box while keeping its aspect. A 400x200 image gives ratio
		// 2 and scale (8, 4), and a 200x400 image gives ratio 0.5 and scale (4, 8).
		float ratio = (float)origTexture.width / origTexture.height;
		Vector3 newScale = new Vector3 (8, 8);

		if (ratio < 1) {
			newScale.y = 8;
			newScale.x = 8 * ratio;
		} else {
			newScale.x = 8;
			newScale.y = 8 / ratio;
		}

		adTextureObj.localScale = newScale;
		// The close button goes to half the scale on each axis, e.g. (4, 2, 0) for the 2:1 case,
		// so it follows the plane's corner.
		adCloseButton.localPosition = newScale / 2f;

	}

	void ClickedAd() {

		// currentAdId still holds the shown ad here. _HideAd clears it, so it must run after the
		// link is read.
		Application.OpenURL(adUnitDict[currentAdId].link);
		_HideAd ();

		FlurryController.LogEvent ("Hard Code Ad Clicked");

	}

}
