/*
 * Runs the referral screen: it gives the player a six-character code derived from the device
 * install ID, checks codes typed by friends against the same checksum, and tracks a
 * referred-friend count in PlayerData. The count rises through a valid submitted code, or through
 * daily weighted random rolls in checkReferral; the rolls need the code to have been shared on
 * Facebook and the network ping to succeed. Crossing a threshold in rewards calls receiveReward,
 * which pays into PlayerData, fills in the success popup and opens it. updateReferralStatus then
 * redraws the count and the reward markers. A background coroutine keeps IsThereConnection
 * current, and static events report verification results and costume unlocks.
 */
using UnityEngine;
using System;
using System.Globalization;
using Muneris;
using Muneris.Facebook;
using System.Collections;

/// <summary>
/// Pairs a reward with the friend count that earns it; entries of rewards line up by index with
/// rewardStatus markers.
/// </summary>
[System.Serializable]
public class ReferralRewardInfo
{
	public ReferralReward reward;
	public int friends;
}

public class ReferralController : MonoBehaviour, IMunerisCallback, IFacebookDialogCallback, IFacebookSessionCallback
{

	/// <summary>
	/// These static events stay null until something subscribes, so every raise below checks for
	/// null first.
	/// </summary>
	public static System.Action OnVerificationFailed;
	public static System.Action OnVerificationSucceeded;
	public static System.Action<ReferralReward> OnReferralSuccess;
	public static System.Action<System.Collections.Generic.List<ReferralReward>> OnReferralReward;
	public static System.Action<int> OnNewFriends;

	/// <summary>
	/// Set in Awake; GetInstance returns null before any instance has woken, and the most recent
	/// instance wins.
	/// </summary>
	private static ReferralController _instance;

	System.Collections.Hashtable fbParams = new System.Collections.Hashtable ();

	public UILabel uil_referralCode;

	/// <summary>
	/// Index i is the number of friends one daily roll adds. Weights are drawn against their own
	/// total, so they need not sum to 1; with these values a roll adds 0 or 1 friend 70% of the
	/// time.
	/// </summary>
	public float[] chanceReferral = new float[] { 0.35f, 0.35f, 0.2f, 0.08f, 0.02f };

	public ReferralRewardInfo[] rewards;
	public GameObject[] rewardStatus;
	public GameObject codeEnterSet;
	public GameObject nonCodeEnterSet;

	public UILabel inputLabel;

	public UILabel uil_fdNum;
	public UILabel uil_fd_label;
	/// <summary>
	/// IsThereConnection is written by the TestConnection coroutine, and WasThereConnection keeps
	/// last frame's value so Update can see an offline-to-online change.
	/// </summary>
	private bool IsThereConnection;
	private bool WasThereConnection;

	public UIDraggablePanel panel;
	public UISprite uis_reward_icon;
	public UILabel uis_reward_amounts;
	public UILabel uis_reward_label;

	public static ReferralController GetInstance ()
	{
		return _instance;
	}

	void Awake ()
	{
		// Awake runs before any Start, so other scripts can use GetInstance from their own Start.
		_instance = this;

		StartCoroutine (TestConnection ());
	}

	// Use this for initialization
	void Start ()
	{
		
		Muneris.Muneris.AddCallback (this);

		// The code is generated only once and stored in PlayerData, so later launches show the
		// same code.
		if (PlayerData.referralCode == string.Empty) {
			PlayerData.referralCode = generateReferralCode ();
			Debug.Log ("REFERRALCONTROLLER: PLAYERDATA: referralCode: " + PlayerData.referralCode.ToString ());
		}

		if (uil_referralCode) {
			uil_referralCode.text = PlayerData.referralCode;
		}

		updateReferralStatus ();

		// Built after the code is known, because the share description embeds it.
		fbParams.Add ("app_id", AppConfigController.GetCurrentAppConfig ().facebookID);
		fbParams.Add ("description", Localization.instance.Get ("Enter my code") + " " + PlayerData.referralCode + " " + Localization.instance.Get("to get reward. Let's play!"));
		fbParams.Add ("name", AppConfigController.GetCurrentAppConfig ().facebookPostName);
		fbParams.Add ("link", AppConfigController.GetCurrentAppConfig ().googlePlayStoreLink);
	}

	// Update is called once per frame
	void Update ()
	{
		if (GameController.GetInstance ()) {
			if ((!WasThereConnection && IsThereConnection) || d_test) {
				if (GameController.GetInstance ().currentGameState == GameController.gameState.startMenu) {
					checkReferral ();
				}
			}
			// Copied every frame, but only while a GameController exists.
			WasThereConnection = IsThereConnection;
		}
	}

	void OnApplicationPause (bool paused)
	{
		if (!paused) {
		}
	}

	/// <summary>
	/// Sums the first five install-ID characters as hex digits and inserts that sum mod 16 as the
	/// second character. Example: "1A2B3" gives 1+10+2+11+3=27, 27 mod 16 = 11 = "B", so the code
	/// is "1BA2B3".
	/// </summary>
	string generateReferralCode ()
	{
		string installId = Muneris.Muneris.GetDeviceId ().InstallId;
		Debug.Log ("Muneris: GetDeviceId: InstallId: " + Muneris.Muneris.GetDeviceId ().InstallId.ToString ());
		// The install ID needs at least five hex characters, or Substring or int.Parse throws.
		string firstFive = installId.Substring (0, 5); 
		int digitSum = 0;
		for (int i = 0; i < 5; i++) {
			digitSum += int.Parse (firstFive.Substring (i, 1), System.Globalization.NumberStyles.HexNumber);
		}
		return (firstFive.Substring (0, 1) + (digitSum % 16).ToString ("X") + firstFive.Substring (1, 4)).ToUpper ();
	}

	/// <summary>
	/// Accepts only six hex characters whose second character equals the sum of the other five mod
	/// 16, and rejects the player's own code in any letter case.
	/// </summary>
	bool verifyReferralCode (string code)
	{
		if (code.Length != 6)
			return false;

		if (PlayerData.referralCode.ToLower () == code.ToLower ())
			return false;

		int digitSum = 0;
		for (int i = 0; i < 6; i++) {
			if (i == 1)
				continue;
			int digit = 0;
			if (!int.TryParse (code.Substring (i, 1), System.Globalization.NumberStyles.HexNumber, null, out digit)) {
				return false;
			}
			digitSum += digit;
		}
			
		int checkDigit = 0;
		if (!int.TryParse (code.Substring (1, 1), System.Globalization.NumberStyles.HexNumber, null, out checkDigit)) {
			Debug.LogWarning ("j false");
			return false;
		}

		// For "1BA2B3", digitSum = 27 and checkDigit = 11, and 27 mod 16 = 11, so the code passes.
		if (digitSum % 16 != checkDigit) {
			Debug.LogWarning ("% false " + digitSum + " " + checkDigit);
			return false;
		}

		Debug.LogWarning (string.Empty + digitSum + " " + checkDigit);
		return true;
	}

	/// <summary>
	/// Grants simulated referrals for each whole day since the last check. It needs a connection
	/// and a shared code, and stops at 20 friends.
	/// </summary>
	void checkReferral ()
	{
		if (!IsThereConnection)
			return;

		if (!PlayerData.referralCodeShared)
			return;

		int friends = PlayerData.referredFriends;
		int oldFriends = friends;
		if (friends >= 20) {
			return;
		}

		// The first call only records the time, so no days can be counted before a baseline
		// exists.
		if (PlayerData.lastTimeCheckReferral == string.Empty) {
			PlayerData.lastTimeCheckReferral = System.DateTime.Now.ToString ();
			return;
		}
			
		DateTime lastCheckDay = System.DateTime.Parse (PlayerData.lastTimeCheckReferral);
		// Days roll over at 04:00 rather than midnight. A check at 02:00 on the 10th counts as the
		// 9th, and a check at 05:00 on the 11th gives 2 days, so there are two rolls.
		if (lastCheckDay.Hour < 4) {
			lastCheckDay = lastCheckDay.AddDays (-1);
		}

		lastCheckDay = new DateTime (lastCheckDay.Year, lastCheckDay.Month, lastCheckDay.Day);

		DateTime today = System.DateTime.Now;
		if (today.Hour < 4) {
			today = today.AddDays (-1);
		}

		today = new DateTime (today.Year, today.Month, today.Day);

		// Both dates are truncated to midnight, so the difference is a whole number of days.
		double day = today.Subtract (lastCheckDay).TotalDays;

		if (day < 1d)
			return;
		
		float totalchance = 0f;
		for (int i = 0; i < chanceReferral.Length; i++) {
			totalchance += chanceReferral [i];
		}

		// One weighted roll per elapsed day; the loop stops early once 20 is reached.
		for (; (day >= 1d) && friends < 20; day--) {
			float draw = UnityEngine.Random.Range (0f, totalchance);

			float chanceWeight = 0f;
			for (int i = 0; i < chanceReferral.Length; i++) {
				chanceWeight += chanceReferral [i];
				// The cumulative weights pick the first index whose running sum exceeds the draw.
				// With a draw of 0.5, the sums are 0.35 and then 0.70, so index 1 adds one friend.
				if (draw < chanceWeight) {
					// Clamped so that a large roll cannot push the count past 20.
					friends = Mathf.Clamp (friends + i, friends, 20);
					Debug.LogWarning ("add fd: " + i);
					break;
				}
			}
		}



		PlayerData.lastTimeCheckReferral = System.DateTime.Now.ToString ();
		PlayerData.referredFriends = friends;

		System.Collections.Generic.List<ReferralReward> result = new System.Collections.Generic.List<ReferralReward> ();

		// Rewards whose threshold lies in the range (old count, new count] are granted once each,
		// so a multi-friend jump can pay several rewards.
		for (int i = 0; i < rewards.Length; i++) {
			if ((oldFriends < rewards [i].friends) && (rewards [i].friends <= friends)) {
				result.Add (rewards [i].reward);
				receiveReward (rewards [i].reward);
			}
		}

		updateReferralStatus ();
	}

	/// <summary>
	/// Every 10 seconds it requests a public site, falls back to a second one, and treats an
	/// error-free load as online. In test mode it skips the requests and leaves the flag as it was.
	/// </summary>
	IEnumerator TestConnection ()
	{
		while (true) {
			if (d_test) {
				yield return true;
				yield return new WaitForSeconds (10f);
				continue;
			}

			WWW testPing = new WWW ("http://www.google.com");
			yield return testPing;
			IsThereConnection = string.IsNullOrEmpty (testPing.error);
			testPing.Dispose ();
			if (!IsThereConnection) {
				testPing = new WWW ("http://www.baidu.com");
				yield return testPing;
				IsThereConnection = string.IsNullOrEmpty (testPing.error);
				testPing.Dispose ();
			}

			yield return new WaitForSeconds (10f);
		}
	}

	void submitReferralCode (string code)
	{
		// The input is cleared before any check, so even a rejected code is wiped from the field.
		inputLabel.text = string.Empty;
		if (!IsThereConnection) {
			MenuController.ShowPopUP (Localization.instance.Get ("Please ensure you are connected to the Internet"));
			return;
		}

		// Already-submitted codes are kept in PlayerPrefs joined by "_". Because "_" is not a hex
		// digit, a six-character code can only match one whole stored code, in either case.
		if (verifyReferralCode (code) && (PlayerPrefs.GetString ("REFERRAL_SubmittedCodes", string.Empty).ToUpper ().Contains (code.ToUpper ()) == false)) {
			string append = PlayerPrefs.HasKey ("REFERRAL_SubmittedCodes") ? PlayerPrefs.GetString ("REFERRAL_SubmittedCodes", string.Empty) + "_" : string.Empty;
			PlayerPrefs.SetString ("REFERRAL_SubmittedCodes", append + code);
			if (OnVerificationSucceeded != null) {
				OnVerificationSucceeded ();
			}
			// A submitted code adds exactly one friend, so only a reward whose threshold equals
			// the new count is paid.
			PlayerData.referredFriends++;
			PlayerData.referralCodeEntered = true;
			System.Collections.Generic.List<ReferralReward> result = new System.Collections.Generic.List<ReferralReward> ();

			for (int i = 0; i < rewards.Length; i++) {
				if (PlayerData.referredFriends == rewards [i].friends) {
					receiveReward (rewards [i].reward);
				}
			}

			updateReferralStatus ();
		} else {
			if (OnVerificationFailed != null) {
				OnVerificationFailed ();
			}
			MenuController.ShowPopUP (Localization.instance.Get ("The referral code is invalid."));
		}
	}

	void OnSubmit ()
	{
		submitReferralCode (inputLabel.text);
	}

	/// <summary>
	/// Editor menu check that a freshly generated code passes verifyReferralCode.
	/// </summary>
	[ContextMenu("code")]
	void d_gen ()
	{
		string code = generateReferralCode ();
		// The generated code is the player's own, which verifyReferralCode rejects, so the stored
		// code is set aside while the checksum is checked.
		string own = PlayerData.referralCode;
		PlayerData.referralCode = string.Empty;
		bool valid = verifyReferralCode (code);
		PlayerData.referralCode = own;
		UnityEngine.Debug.LogWarning (code + " " + valid);
	}

	/// <summary>
	/// rewardStatus must be at least as long as rewards. A marker shows for each threshold already
	/// reached, and the count label uses the singular form only for exactly one friend.
	/// </summary>
	void updateReferralStatus ()
	{
		int friends = PlayerData.referredFriends;
		for (int i = 0; i < rewards.Length; i++) {
			if (rewards [i].friends <= friends) {
				rewardStatus [i].SetActive (true);
			} else {
				rewardStatus [i].SetActive (false);
			}
		}

		if (uil_fdNum) {
			uil_fdNum.text = friends.ToString ();
		} else {
			Debug.LogError ("NullReferenceException: uil fdnum");
		}
		if (uil_fd_label) {
			if (friends == 1) {
				uil_fd_label.text = Localization.instance.Get ("Friend");
			} else {
				uil_fd_label.text = Localization.instance.Get ("Friends");
			}
		} else {
			Debug.LogError ("NullReferenceException: uil fd label");
		}

		// With zero friends, both the number and its label are hidden.
		if (friends == 0) {
			if (uil_fdNum) {
				uil_fdNum.gameObject.SetActive (false);
			} else {
				Debug.LogError ("NullReferenceException: uil fdnum");
			}
			if (uil_fd_label) {
				uil_fd_label.gameObject.SetActive (false);
			} else {
				Debug.LogError ("NullReferenceException: uil fd label");
			}
		} else {
			if (uil_fdNum) {
				uil_fdNum.gameObject.SetActive (true);
			} else {
				Debug.LogError ("NullReferenceException: uil fdnum");
			}
			if (uil_fd_label) {
				uil_fd_label.gameObject.SetActive (true);
			} else {
				Debug.LogError ("NullReferenceException: uil fd label");
			}
		}

		// Once a code has been entered, the entry controls are swapped for the other set.
		if (PlayerData.referralCodeEntered) {
			if (codeEnterSet) {
				codeEnterSet.SetActive (false);
			} else {
				Debug.LogError ("NullReferenceException: codeEnterSet");
			}
			if (nonCodeEnterSet) {
				nonCodeEnterSet.SetActive (true);
			} else {
				Debug.LogError ("NullReferenceException: nonCodeEnterSet");
			}
		} else {
			if (codeEnterSet) {
				codeEnterSet.SetActive (true);
			} else {
				Debug.LogError ("NullReferenceException: codeenterset");
			}
			if (nonCodeEnterSet) {
				nonCodeEnterSet.SetActive (false);
			} else {
				Debug.LogError ("NullReferenceException: noncodeenterset");
			}
		}
	}

	/// <summary>
	/// Applies the reward to PlayerData, fills the success popup's amount, label and icon, and
	/// opens that popup. Coin rewards raise both currency and totalCoins.
	/// </summary>
	private void receiveReward (ReferralReward r)
	{
		Debug.Log ("r " + r.ToString ());
		switch (r) {
		case ReferralReward.Gem_1:
			PlayerData.gems += 1;
			uis_reward_amounts.text = "1";
			uis_reward_label.text = Localization.instance.Get ("Gem");
			uis_reward_icon.spriteName = "popup_iap_gem1";
			break;
		case ReferralReward.Gem_5:
			PlayerData.gems += 5;
			uis_reward_amounts.text = "5";
			uis_reward_label.text = Localization.instance.Get ("Gem");
			uis_reward_icon.spriteName = "popup_iap_gem1";
			break;
		case ReferralReward.cha_7:
			PlayerData.setCharacterUnlocked ("Puppy_7", true);
			uis_reward_amounts.text = Localization.instance.Get ("Puppy");
			uis_reward_label.text = Localization.instance.Get ("Lucky");
			uis_reward_icon.spriteName = "referral_char_2";
			break;
		case ReferralReward.cha_6:
			PlayerData.setCharacterUnlocked ("Puppy_6", true);
			uis_reward_amounts.text = Localization.instance.Get ("Puppy");
			uis_reward_label.text = Localization.instance.Get ("Cloudy");
			uis_reward_icon.spriteName = "referral_char_1";
			break;
		case ReferralReward.cha_cos_3:
			PlayerData.setCharacterUnlocked ("Puppy_Cos_3", true);
			uis_reward_amounts.text = Localization.instance.Get ("Puppy");
			uis_reward_label.text = Localization.instance.Get ("Bee");
			uis_reward_icon.spriteName = "referral_char_3";
			// Only the costume characters raise OnReferralSuccess.
			if (OnReferralSuccess != null) {
				OnReferralSuccess (ReferralReward.cha_cos_3);
			}
			break;
		case ReferralReward.cha_cos_1:
			PlayerData.setCharacterUnlocked ("Puppy_Cos_1", true);
			uis_reward_amounts.text = Localization.instance.Get ("Puppy");
			uis_reward_label.text = Localization.instance.Get ("Boss");
			uis_reward_icon.spriteName = "puppies_01";
			if (OnReferralSuccess != null) {
				OnReferralSuccess (ReferralReward.cha_cos_1);
			}
			break;
		case ReferralReward.cha_cos_2:
			PlayerData.setCharacterUnlocked ("Puppy_Cos_2", true);
			uis_reward_amounts.text = Localization.instance.Get ("Puppy");
			uis_reward_label.text = Localization.instance.Get ("Bobi");
			uis_reward_icon.spriteName = "puppies_03";
			if (OnReferralSuccess != null) {
				OnReferralSuccess (ReferralReward.cha_cos_2);
			}
			break;
		case ReferralReward.cha_cos_4:
			PlayerData.setCharacterUnlocked ("Puppy_Cos_4", true);
			uis_reward_amounts.text = Localization.instance.Get ("Puppy");
			uis_reward_label.text = Localization.instance.Get ("Boo");
			uis_reward_icon.spriteName = "puppies_02";
			if (OnReferralSuccess != null) {
				OnReferralSuccess (ReferralReward.cha_cos_4);
			}
			break;
		case ReferralReward.cha_10:
			PlayerData.setCharacterUnlocked ("Puppy_10", true);
			uis_reward_amounts.text = Localization.instance.Get ("Cocker");
			uis_reward_label.text = Localization.instance.Get ("Cookie");
			uis_reward_icon.spriteName = "referral_char_4";
			break;
		case ReferralReward.cha_14:
			PlayerData.setCharacterUnlocked ("Puppy_14", true);
			uis_reward_amounts.text = Localization.instance.Get ("Jindo");
			uis_reward_label.text = Localization.instance.Get ("Kimchi");
			uis_reward_icon.spriteName = "referral_char_5";
			break;
		case ReferralReward.Coin_1000:
			PlayerData.currency += 1000;
			PlayerData.totalCoins += 1000;
			uis_reward_amounts.text = "1000";
			uis_reward_label.text = Localization.instance.Get ("Coins");
			uis_reward_icon.spriteName = "popup_iap_coin1";
			break;
		case ReferralReward.Coin_1500:
			PlayerData.currency += 1500;
			PlayerData.totalCoins += 1500;
			uis_reward_amounts.text = "1500";
			uis_reward_label.text = Localization.instance.Get ("Coins");
			uis_reward_icon.spriteName = "popup_iap_coin1";
			break;
		case ReferralReward.Coin_500:
			PlayerData.currency += 500;
			PlayerData.totalCoins += 500;
			uis_reward_amounts.text = "500";
			uis_reward_label.text = Localization.instance.Get ("Coins");
			uis_reward_icon.spriteName = "popup_iap_coin1";
			break;
		}

		// Opened once per reward, so several rewards in one check each add a view, and the labels
		// keep the last reward's values.
		MenuController.GetInstance ().AddView (UIViewType.Referral_success);
	}

	public void shareFB ()
	{
		Debug.Log ("-- do shareFB --");
	}



	#region Muneris.Facebook.IFacebookSessionCallback implementation
	/// <summary>
	/// Only logs whether the login succeeded.
	/// </summary>
	public void OnFacebookLogin (FacebookSessionException exception)
	{
		Debug.Log ("-- OnFacebookLoginCallback --");
		if (exception == null) {
			Debug.Log ("-- exception null, do shareFB --");
		} else {
			Debug.Log ("-- FB Login exception: " + exception.ToString ());
		}
	}

	public void OnFacebookLogout (FacebookSessionException exception)
	{
	}
	#endregion

	#region Muneris.Facebook.IFacebookDialogCallback implementation
	public void OnFacebookDialogCancel (System.Collections.Hashtable cargo)
	{
		LogController.Log ("Post to wall cancelled: " + cargo.toJson ());
	}

	public void OnFacebookDialogDialogResponse (System.Collections.Hashtable value, System.Collections.Hashtable cargo)
	{

		// Marking the code as shared is what lets checkReferral start granting daily friends.
		PlayerData.referralCodeShared = true;

		if (cargo.ContainsKey ("post_id")) {
			LogController.Log ("Posted to wall, post_id: " + cargo ["post_id"]);
		}
	}

	//Typically called by the application if there was an error sending publishing.
	public void OnFacebookDialogFail (System.Exception e, System.Collections.Hashtable cargo)
	{
		LogController.Log ("Post to wall failed : " + cargo.toJson ());
	}

	/// <summary>
	/// Same outcome as the dialog response above, with cancel and failure told apart by the
	/// exception type.
	/// </summary>
	public void OnFacebookDialogRespond (System.Collections.Hashtable response, System.Collections.Hashtable cargo, FacebookDialogException exception)
	{
		Debug.Log ("-- OnFacebookDialogResponse --");
		if (exception == null) {
			PlayerData.referralCodeShared = true;

			if (cargo.ContainsKey ("post_id")) {
				LogController.Log ("Posted to wall, post_id: " + cargo ["post_id"]);
			}
		} else if (exception is FacebookDialogCancelledException) {
			LogController.Log ("Post to wall cancelled: " + cargo.toJson ());
		} else {
			LogController.Log ("Post to wall failed : " + cargo.toJson ());
		}
	}
	#endregion

	/// <summary>
	/// Sets repositionClipping on the draggable panel.
	/// </summary>
	private void endAnimation ()
	{
		panel.repositionClipping = true;	
	}

	/// <summary>
	/// Enables test mode and backdates the last check by two days, so the next checkReferral rolls
	/// twice.
	/// </summary>
	[ContextMenu("Emulate add friend")]
	void d_add ()
	{
		d_test = true;
		PlayerData.referralCodeShared = true;
		PlayerData.lastTimeCheckReferral = DateTime.Now.AddDays (-2).ToString ();
		UnityEngine.Debug.LogWarning (System.DateTime.Now.AddDays (-2).ToString ());
	}

	int d_fdNum = 0;

	/// <summary>
	/// Editor menu that overwrites the friend count with d_fdNum.
	/// </summary>
	[ContextMenu("Set friend num")]
	void d_fd ()
	{
		PlayerData.referredFriends = d_fdNum;
	}

	[ContextMenu("Success")]
	void d_s ()
	{
		MenuController.GetInstance ().AddView (UIViewType.Referral_success);
	}

	[ContextMenu("Test")]
	private void d_t ()
	{
		d_test = true;
	}

	private void d_st ()
	{
		d_test = false;
	}

	bool d_shared = false;
	bool d_test=false;

	/// <summary>
	/// Draws test buttons for emulating friends, resetting the count or entered code, showing the
	/// success view and toggling test mode.
	/// </summary>
	void OnG2UI ()
	{
		GUILayout.BeginVertical ();
		if (d_test) {
			
			if (GUILayout.Button ("Gen Fd")) {
				d_add ();
			}

			if (GUILayout.Button ("reset Fd")) {
				d_fdNum = 0;
				d_fd ();
				updateReferralStatus ();
			}

			if (GUILayout.Button ("show success")) {
				d_s ();
			}

			if (GUILayout.Button ("reset code")) {
				PlayerData.referralCodeEntered = false;
				updateReferralStatus ();
			}

			if (GUILayout.Button ("Shared code: " + d_shared + " (Refresh)")) {
				d_shared = PlayerData.referralCodeShared;
			}

			if (GUILayout.Button ("Internet: " + IsThereConnection)) {

			}

			if (GUILayout.Button ("Stop test")) {
				d_test = false;
			}
		} else {
			if (GUILayout.Button ("Start test")) {
				d_test = true;
			}
		}
		GUILayout.EndVertical ();
	}

}
