/*
 * Runs the daily stamp and bonus screen: up to three stamps are collected, and a full set plays a
 * chained hide animation that leads into a treasure-box tween. Opening the box (or the open
 * button) makes treasureParticle draw a coin reward, credit it and show it as "+N". The reward is
 * drawn from weighted tables, either fixed coin amounts in tiers chosen by a draw counter or a
 * multiplier applied to the last run's coins. Several steps are public callbacks that continue the
 * chain when a tween ends, so they must fire in that order and are guarded by the gettingBonus and
 * _isPlayingGetBonusAnimation flags.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DailyBonusController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the latest awakened instance is what GetInstance returns.
	/// </summary>
	static DailyBonusController instance;
	
	public static Action OnFinishGetBonusGift;
	
	public DialogInfo[] dialogInfo_Stamp;
	public UISprite uis_bonusIcon;
	public UISprite uis_bonusCharacter;
	public UISprite uis_bonusEquip;
	public UIButtonTween uibt_Treasure;
	public UISlicedSprite uiss_Treasure;
	/// <summary>
	/// Guards the coinThree/Two/OneFinishTweening callbacks so they only act during the full-set
	/// animation; resetAll clears it.
	/// </summary>
	private bool _isPlayingGetBonusAnimation = false;
	
	/// <summary>
	/// Gates treasureFinishAnimation, so a box tween only pays out once a bonus has been requested.
	/// </summary>
	public bool gettingBonus = false;
	public ParticleSystem ps_smoke;
	public string[] bonusGiftIconName;
	public string[] bonusGiftEquipName;

    public UILabel uiLabel_IncreaseItem;
    
    public enum LotteryType
    {
        Others,
        AdditionalCoins,
        Multiplier,
    }

    /// <summary>
    /// Only AdditionalCoins and Multiplier pick a new reward in genBonus and play a gift-box tween.
    /// </summary>
    public LotteryType DrawingMethod;
    public float[] bonusMultiply = { 0.05f, 0.1f, 0.5f, 1.0f, 4.0f, 6.0f, 8.0f, 10.0f, 40.0f, 60.0f, 80.0f, 100.0f };
    public float[] bonusMultiplyChances = { 12.1f, 10.0f, 20.0f, 20.0f, 20.0f, 10.0f, 5.0f, 2.0f, 0.4f, 0.2f, 0.2f, 0.1f };

    [Serializable]
    public class AdditionalCoinsMapping
    {
        public int[] bonusCoins;
        public float[] bonusCoinsChances;
    }

    [Serializable] 
    public class MultiplyCoinsMapping
    {
        public float[] multiplier;
        public float[] probability;
    }

    /// <summary>
    /// Tiered weighted tables, picked by GetBonusCoin and GetBonusMutlply; each entry pairs value i
    /// with chance i.
    /// </summary>
    public AdditionalCoinsMapping[] bonusAdditionalCoinsMapping;

    public MultiplyCoinsMapping[] bonusMultiplyCoinsMapping;
    public int[] bonusCoins = { 500, 1050, 2000, 3000, 3500, 4000, 4500, 5000, 5500, 6000, 12000, 18000 };
	public float[] bonusCoinChances = { 0.03f, 0.04f, 0.15f, 0.15f, 0.13f, 0.12f, 0.11f, 0.09f, 0.07f, 0.05f, 0.04f, 0.02f };
	
    public int[] bonusCoins2 = { 500, 1050, 2000, 3000, 3500, 4000, 4500, 5000, 5500, 6000, 12000, 18000 };
    public float[] bonusCoinChances2 = { 0.03f, 0.04f, 0.15f, 0.15f, 0.13f, 0.12f, 0.11f, 0.09f, 0.07f, 0.05f, 0.04f, 0.02f };

    public int[] bonusCoins3 = { 500, 1050, 2000, 3000, 3500, 4000, 4500, 5000, 5500, 6000, 12000, 18000 };
    public float[] bonusCoinChances3 = { 0.03f, 0.04f, 0.15f, 0.15f, 0.13f, 0.12f, 0.11f, 0.09f, 0.07f, 0.05f, 0.04f, 0.02f };


	public UIButtonTween uibt_IncreaseItem;
	public UIButtonTween uibt_GiftIcon;
	
	public GameObject go_GiftIcon;
	public GameObject go_confirmButton;
	public GameObject go_describeLabel;
	
	public UIButtonTween uibt_IncreaseCoin;
	public UIButtonTween uibt_CoinLabel;
	public UIButtonTween uibt_Coin;
	
	public AudioSource treasureAudio;

	public string[] bonusCharacter;

    public UIButtonTween uibt_QuestionMark;
    public UIButtonTween uibt_GiftBox_additionalDraw;
    public UIButtonTween uibt_GiftBox_multiplyDraw;

    private int currentBonusCoin;
    private float currentBonusMultiplier;
    private int lastGameCoinsCollected;
    /// <summary>
    /// Draw counter that picks the AdditionalCoins tier: a finished run sets it to 1, a watched
    /// coin video sets it to 0, and every other draw adds 1.
    /// </summary>
    private int luckyDrawCount = 1;

	public static DailyBonusController GetInstance()
	{
		return instance;	
	}
	/// <summary>
	/// Subscribing here and unsubscribing in OnDestroy keeps the static events from calling a
	/// destroyed screen.
	/// </summary>
	void Awake()
	{
		instance = this;	
		addListeners();
	}
	
	void OnDestroy()
	{
		removeListeners();
	}
	
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		// Pressing Q starts the delayed daily-bonus GUI event without checking the stamp time.
		if(Input.GetKeyDown(KeyCode.Q))
		{
			Debug.Log("Get Bonus");
			StartCoroutine(getDailyBonus());
		}
	}
	
	void OnApplicationPause(bool paused)
	{
		if(paused==false)
		{
		}
	}
	
	#region  listeners
	void addListeners()
	{
		MenuController.OnViewChanged += tryInitDailyBonusPage;
		GameController.OnDailyBonusOpenButtonPressed += OnDailyBonusOpenButtonPressed;
        GameController.OnGameFinishedDistance += this.onGameFinishedDistance;
        GameController.OnGameFinishedCoin += this.onGameFinishedCoin;
	}

    private void onGameFinishedDistance(int distance)
    {
        this.luckyDrawCount = 1;
    }

    private void onGameFinishedCoin(int coin)
    {
        this.lastGameCoinsCollected = coin;
    }

	/// <summary>
	/// Skips the stamp animation and goes straight to the treasure tweens, hiding the confirm
	/// button meanwhile.
	/// </summary>
	private void OnDailyBonusOpenButtonPressed()
	{
		gettingBonus = true;
		go_confirmButton.SetActive(false);
		treasureAnimation();
	}
	
	void removeListeners() 
	{
		MenuController.OnViewChanged -= tryInitDailyBonusPage;
		GameController.OnDailyBonusOpenButtonPressed -= OnDailyBonusOpenButtonPressed;
        GameController.OnGameFinishedDistance -= this.onGameFinishedDistance;
        GameController.OnGameFinishedCoin -= this.onGameFinishedCoin;
	}
	
	void tryInitDailyBonusPage(UIViewType lastType, UIViewType thisType)
	{  
	    // Each time the view switches to DailyBonus, resetAll clears the stamps and the reward
	    // state.
	    if (thisType != UIViewType.DailyBonus)
	        return;
		resetAll();
	}
	#endregion
	
	public void initDailyBonusPage()
	{
		int stamp = PlayerData.numCollectedStamp;
		for(int i = 0; i < dialogInfo_Stamp.Length; i++)
		{
			// Stamp i is shown only when fewer than i + 1 stamps are missing, i.e. the first
			// numCollectedStamp stamps appear.
			dialogInfo_Stamp[i].gameObject.SetActiveRecursively(i < stamp);
		}
		uiLabel_IncreaseItem.enabled = false;
		go_GiftIcon.SetActiveRecursively(false);
		uiss_Treasure.color = new Color(1, 1, 1, 1);
        if (this.uibt_QuestionMark)
        {
            this.uibt_QuestionMark.ResetAll();
        }
        if(this.DrawingMethod == LotteryType.AdditionalCoins)
        {
            this.uibt_GiftBox_additionalDraw.ResetAll();
        }
        else if(this.DrawingMethod == LotteryType.Multiplier)
        {
            this.uibt_GiftBox_multiplyDraw.ResetAll();
        }
        
		uibt_Coin.ResetAll();
		uibt_CoinLabel.ResetAll();
	}
	
	#region event handler
	private void checkGetStamp()
	{
		// With no stored time (empty string) the current time is stored, which makes the countdown
		// at most zero.
		if(PlayerData.nextCollectStampTime == string.Empty)
		{
			PlayerData.nextCollectStampTime = DateTime.Now.ToString();
		}
		// Seconds left until the next stamp; once the stored time is past it goes negative and the
		// bonus event fires after 0.5 s.
		float countDownSec = (float)(DateTime.Parse(PlayerData.nextCollectStampTime) - TimeManager.GetCurrentDateTime()).TotalSeconds;
		if(countDownSec < 0.0f)
		{
			StartCoroutine(getDailyBonus());
			
		}
	}

	private void finishedUIMoveIn()
	{
		if(MenuController.GetInstance().currentView != UIViewType.DailyBonus)
			return;

		if(PlayerData.nextCollectStampTime == string.Empty)
		{
			PlayerData.nextCollectStampTime = DateTime.Now.ToString();
		}
	}
	#endregion
	
	IEnumerator getDailyBonus()
	{
		yield return new WaitForSeconds(0.5f);
		GameController.GetInstance().guiEvent(GuiEvents.GuiEventType.DailyBonus);
	}
	
	#region stamp control
	private void addStamp() 
	{
		// Caps stamps at 3 and sets the next collect time only when a stamp is really added.
		if(PlayerData.numCollectedStamp < 3)
		{
			FlurryController.LogEvent("Stamp Collection - Got a Stamp");
			PlayerData.numCollectedStamp++;
			PlayerData.nextCollectStampTime = TimeManager.GetTargetDateTime(88640).ToString();
		}
		for(int i = 0; i < dialogInfo_Stamp.Length; i++)
		{
			// Only stamps that just became due are shown and play their display tween, so stamps
			// already visible do not replay.
			if(i < PlayerData.numCollectedStamp && !dialogInfo_Stamp[i].gameObject.active)
			{
				dialogInfo_Stamp[i].gameObject.SetActiveRecursively(true);
				dialogInfo_Stamp[i].uib_Display.Play(true);
			}
		}		
		checkBonus();
	}

	private void checkBonus()
	{
		// A full set of three starts the hide chain; a lower count does nothing.
		if(PlayerData.numCollectedStamp == 3)
		{
			FlurryController.LogEvent("Stamp Collection - Completed a Collection");
			gettingBonus = true;
			StartCoroutine("getBonusAnimation");
		}
	}	
	
	private IEnumerator getBonusAnimation()
	{
		yield return new WaitForSeconds(1.0f);
		_isPlayingGetBonusAnimation = true;
		// After 1 s the third stamp hides with EaseIn, and its tween end continues the chain
		// through coinThreeFinishTweening.
		dialogInfo_Stamp[2].GetComponent<TweenScale>().method = UITweener.Method.EaseIn;
		dialogInfo_Stamp[2].uib_Hide.Play(true);
	}
	#endregion
	
	#region tweening

	/// <summary>
	/// Chain step: restores the stamp's BounceIn, hides it and starts hiding the next;
	/// coinOneFinishTweening ends the chain by opening the treasure.
	/// </summary>
	public void coinThreeFinishTweening()
	{
		if (_isPlayingGetBonusAnimation == false)
			return;

		dialogInfo_Stamp[2].GetComponent<TweenScale>().method = UITweener.Method.BounceIn;
		dialogInfo_Stamp[1].GetComponent<TweenScale>().method = UITweener.Method.EaseIn;
		dialogInfo_Stamp[2].gameObject.SetActiveRecursively(false);
		dialogInfo_Stamp[1].uib_Hide.Play(true);
	}

	public void coinTwoFinishTweening()
	{
		if (_isPlayingGetBonusAnimation == false)
			return;

		dialogInfo_Stamp[1].GetComponent<TweenScale>().method = UITweener.Method.BounceIn;
		dialogInfo_Stamp[0].GetComponent<TweenScale>().method = UITweener.Method.EaseIn;
		dialogInfo_Stamp[1].gameObject.SetActiveRecursively(false);
		dialogInfo_Stamp[0].uib_Hide.Play(true);
	}

	public void coinOneFinishTweening()
	{
		if (_isPlayingGetBonusAnimation == false)
			return;

		dialogInfo_Stamp[0].GetComponent<TweenScale>().method = UITweener.Method.BounceIn;
		dialogInfo_Stamp[0].gameObject.SetActiveRecursively(false);
		treasureAnimation();
	}
	
	private void treasureAnimation()
	{
		uibt_Treasure.Play(true);
        if (this.uibt_QuestionMark)
        {
            this.uibt_QuestionMark.Play(true);
        }

        if (this.DrawingMethod == LotteryType.AdditionalCoins)
        {
            this.uibt_GiftBox_additionalDraw.Play(true);
        }
        else if (this.DrawingMethod == LotteryType.Multiplier)
        {
            this.uibt_GiftBox_multiplyDraw.Play(true);
        }
	}

	public void treasureFinishAnimation()
	{
		if (gettingBonus == false)
			return;

		// Started by name so it runs as a coroutine that can be addressed by that name.
		StartCoroutine("treasureParticle");
	}

	IEnumerator treasureParticle()
	{
		ps_smoke.emissionRate = 40f;
	    // The reward is drawn and credited while the smoke burst plays, before it is shown.
	    this.genBonus();
		yield return new WaitForSeconds(0.25f);
		ps_smoke.emissionRate = 0f;
		uibt_Treasure.gameObject.transform.localScale = Vector3.one;
		yield return new WaitForSeconds(1f);

		// If the game left the daily bonus state during the 1.25 s of waiting, the credited reward
		// is not displayed.
		if (GameController.GetCurrentGameState() != GameController.gameState.dailyBonus)
			yield break;

		getBonusGift();
	}

	private void getBonusGift()
	{
		uiLabel_IncreaseItem.enabled = true;
	    uiLabel_IncreaseItem.text = "+" + this.currentBonusCoin;
		uibt_IncreaseItem.Play(true);
		uibt_Coin.Play(true);
		uibt_CoinLabel.Play(true);
	}
	
	public void getBonusGiftTweeningFinish()
	{
		StartCoroutine("finishGetBonusProcess");
	}
	
	IEnumerator finishGetBonusProcess()
	{
		yield return new WaitForSeconds(1.0f);
		if(OnFinishGetBonusGift != null)
			OnFinishGetBonusGift();
	}
	#endregion
	
	//generate bonus coin
	private void genBonus()
	{		
        // Tier choice: after a finished run the counter is 1, so the first draw adds 1 and uses
        // tier 2; after a watched video it drops to 0 and uses tier 0, then the next draw uses
        // tier 1, and counts above 2 stay at tier 2.
        if(MunerisCallback.watchedEarnCoinsVideoAd)
        {
            MunerisCallback.watchedEarnCoinsVideoAd = false;
            this.luckyDrawCount = 0;                
        }
        else
        {
            this.luckyDrawCount += 1;
        }

        if (this.DrawingMethod == LotteryType.AdditionalCoins)
        {
            int tier = (this.luckyDrawCount > 2) ? 2 : this.luckyDrawCount;
            this.currentBonusCoin = this.GetBonusCoin(tier);
			
        }
        else if (this.DrawingMethod == LotteryType.Multiplier)
        {
            this.currentBonusMultiplier = this.GetBonusMutlply();
			
            // Example: multiplier 4.0 with 250 coins last run gives 1000; multiplier 0.1 with 4
            // coins rounds to 0 and is raised to 1, so a reward is never zero.
            this.currentBonusCoin = (int)Math.Round(currentBonusMultiplier * this.lastGameCoinsCollected);
			
            if (this.currentBonusCoin == 0)
            {
                this.currentBonusCoin = 1;
            }
        }
        // Credited before the gift tween and label show it, so the coins are kept even if the
        // display step is skipped.
        PlayerData.currency += currentBonusCoin;
        PlayerData.totalCoins += currentBonusCoin;
		

        System.Collections.Hashtable hashTable = new System.Collections.Hashtable();
		// The persistent PlayerData.luckyDrawCount is increased on each report, separately from
		// this controller's tier counter.
		hashTable.Add("time", (++PlayerData.luckyDrawCount).ToString());
        hashTable.Add("reward", this.currentBonusCoin.ToString());
        Muneris.AppEvent.AppEvents.Report("luckydraw", hashTable);
		
		
		uibt_GiftIcon.Play(true);
	}
	
	private void resetAll()
	{
		// Clearing the stamp count here also makes initDailyBonusPage hide every stamp.
		PlayerData.numCollectedStamp = 0;
		_isPlayingGetBonusAnimation = false;
		uiLabel_IncreaseItem.enabled = false;
		uiLabel_IncreaseItem.text = string.Empty;
		// Coin sprite and label start fully transparent so their tweens can fade them in.
		uibt_Coin.GetComponent<UISprite>().color = new Color(1,1,1,0);
		uiLabel_IncreaseItem.color = new Color(1,1,1,0);
		gettingBonus = false;
		go_confirmButton.SetActive(true);
		initDailyBonusPage();
	}

    private float GetBonusMutlply(int tier = 0)
    {
        // No multiplier tables leaves the coins unchanged with a multiplier of 1; a tier past the
        // end falls back to tier 0.
        if (this.bonusMultiplyCoinsMapping.Length == 0)
        {
            return 1f;
        }
        tier = (tier >= this.bonusMultiplyCoinsMapping.Length) ? 0 : tier;

        // Dependent Probability
        float randomValue = UnityEngine.Random.value;
        int i = 0;
        float accumulatedProbiability = 0f;
        float[] multipliers = this.bonusMultiplyCoinsMapping[tier].multiplier;
        float[] probabilities = this.bonusMultiplyCoinsMapping[tier].probability;
        // Weighted pick: chances are summed in order until the random value is below the running
        // total. E.g. chances 0.2, 0.5, 0.3 and value 0.6 give sums 0.2, 0.7, so index 1 is
        // chosen; a value past every earlier total gives the last entry.
        for (; i < multipliers.Length - 1; i++)
        {
            accumulatedProbiability += probabilities[i];
            if (randomValue < accumulatedProbiability)
            {
                break;
            }
        }

        Debug.Log("Set " + tier + " Random Coin: " + i);
        return multipliers[i];
    }
    private int GetBonusCoin(int tier = 0)
    {
        int[] bonusCoins = null;
        float[] bonusCoinsChances = null;
        // Tiers 0–2 map to the first three tables and any other tier to the first, so tier 2 needs
        // at least three entries.
        switch (tier)
        {
            case 0:
                bonusCoins = this.bonusAdditionalCoinsMapping[0].bonusCoins;
                bonusCoinsChances = this.bonusAdditionalCoinsMapping[0].bonusCoinsChances;
                break;
            case 1:
                bonusCoins = this.bonusAdditionalCoinsMapping[1].bonusCoins;
                bonusCoinsChances = this.bonusAdditionalCoinsMapping[1].bonusCoinsChances;
                break;
            case 2:
                bonusCoins = this.bonusAdditionalCoinsMapping[2].bonusCoins;
                bonusCoinsChances = this.bonusAdditionalCoinsMapping[2].bonusCoinsChances;
                break;
            default:
                bonusCoins = this.bonusAdditionalCoinsMapping[0].bonusCoins;
                bonusCoinsChances = this.bonusAdditionalCoinsMapping[0].bonusCoinsChances;
                break;
        }


        // Dependent Probability
        float randomValue = UnityEngine.Random.value;
        int i = 0;
        float accumulatedProbiability = 0f;
        // Same running-total pick as GetBonusMutlply, over the chosen coin table.
        for (; i < bonusCoins.Length - 1; i++)
        {
            accumulatedProbiability += bonusCoinsChances[i];
            if (randomValue < accumulatedProbiability)
            {
                break;
            }
        }

        Debug.Log("Set " + tier + " Random Coin: " + i);
        return bonusCoins[i];
    }
	#region Debug funciion
	public void d_checkGetStamp(){
		checkGetStamp();
	}
	/// <summary>
	/// Inspector test: leaves two stamps and no stored time, so the next check fires the bonus at
	/// once.
	/// </summary>
	[ContextMenu("Test Get")]
	private void d_testStamp(){
		PlayerData.nextCollectStampTime = string.Empty;
		PlayerData.numCollectedStamp = 2;
	}
	#endregion
}
