/*
 * Drives one run of an endless runner and the menus around it from a single MonoBehaviour whose
 * instance is published through a static accessor. Awake registers handlers on the coin, power-up,
 * mission, purchase, theme and review events. Update then advances the round each frame by
 * recomputing the score, draining stamina, fading HUD timers and watching the back key. Menu
 * buttons arrive as GUI events that change currentGameState and raise OnGameStateChanged for the
 * rest of the UI. prepareRun resets every per-run counter before play, and toMissionReport folds
 * the finished run into saved statistics, reward buttons and analytics.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Prime31;

/// <summary>
/// Only one instance is expected: Awake overwrites the static _Instance, and every static helper
/// below reads through it.
/// </summary>
public class GameController : MonoBehaviour
{
	/// <summary>
	/// Stack of screens from which the purchase screen was opened. The IAP event pushes the current
	/// state unless it is already present or is a not-enough-coins or not-enough-gems state, and
	/// ToPreviousState pops the last entry to go back there.
	/// </summary>
	private	List<gameState>			_previousIAPRoutineState		= new List<gameState>();
	
	private static GameController						_Instance					= null;
	
	/// <summary>
	/// Backing fields for the per-run totals. Writes normally go through the capitalised underscore
	/// properties below so listeners are notified; a few places assign the field directly and skip
	/// the event.
	/// </summary>
	private 				int			_currentDistanceRun				= 0;
	private 				int			_currentScore					= 0;
	private 				int			_currentCoins					= 0;
	private					int			_currentGems					= 0;
	
	/// <summary>
	/// Remaining stamina for this run, refilled to staminaPerGame at run start and on each
	/// continue; it only drains when checkStamina is set.
	/// </summary>
	private 				float		_currentStamina					= 0f;
	/// <summary>
	/// Coins gathered toward the next combo star. coinEvent sets it back to zero each time a star
	/// level is reached, and a stumble also clears it.
	/// </summary>
	private 				int			_coinsToNextStarSegment			= 0;
	/// <summary>
	/// Current combo star level from 0 to 3. The threshold for the next step is
	/// comboBonusRequirement[level + 1], and level 3 keeps repeating on comboBonusRequirement[3].
	/// </summary>
	private					int			_starSegmentLevel				= 0;
	
	/// <summary>
	/// Number of times each combo level was reached this run; UpdateScore multiplies each count by
	/// comboGetBonusScore at the same index.
	/// </summary>
	private					int			_starLevel1Count				= 0;
	private					int			_starLevel2Count				= 0;
	private					int			_starLevel3Count				= 0;
	
	/// <summary>
	/// Coin value picked up through coinEvent this run; UpdateScore turns each whole 100 of it into
	/// a 500-point bonus.
	/// </summary>
	private					int			_normalCoinsCollected			= 0;
	/// <summary>
	/// Counts pickups rather than coin value. It is copied into numCoinsUsedLastRound and cleared
	/// each time a theme change completes.
	/// </summary>
	private					int			_numCoinsUsedInThisRound		= 0;
	public					int			numCoinsUsedLastRound			= 0;
	
	/// <summary>
	/// Power-up upgrade levels copied from PlayerData at the start of each run, so purchases made
	/// during a run do not change it. coinEvent reads the magnet level and powerupEvent reads the
	/// mega-coin level.
	/// </summary>
	public	static			int			PowerupMagnet 					= 0;
	public	static 			int			PowerupMagaCoin 				= 0;
	public	static 			int			PowerupInvisibility 			= 0;
	public	static			int			PowerupBoost 					= 0;
	public	static			int			PowerupCoinsValue				= 0;
	
	/// <summary>
	/// Localisation key for the game-over caption. It is chosen at each mission report and looked
	/// up again every frame by UpdateGUI while in the game-over state.
	/// </summary>
	private 				string 		_deathMessageKey				= "gameover_generic_1";
	
	/// <summary>
	/// Visibility timers for the head-start buttons. setupUtils sets them to 1 and updateUtils
	/// subtracts 0.2 per second, hiding the button when a timer reaches 0, so each offer stays up
	/// for about five seconds.
	/// </summary>
	private					float		_ahead1000Visible				= 0f;
	private					float		_ahead2500Visible				= 0f;
	private 				string		_cellMessage;
	/// <summary>
	/// Decays from 1 toward 0 at 0.25 per second in Update, which gives a cell message about four
	/// seconds.
	/// </summary>
	private					float		_cellMessageFade				= 0;
	
	private AudioSource _music;
	
	
	/// <summary>
	/// Scales of the three power-up icons, captured in Start before anything animates them and
	/// exposed read-only through the properties below.
	/// </summary>
	private 				Vector3		_puMagnetScale					= new Vector3();
	private					Vector3		_puInvisScale					= new Vector3();
	private					Vector3		_puBoostScale					= new Vector3();
	
	
	
	/// <summary>
	/// Star level seen at the previous coin pickup. Starting at -1 guarantees that the first pickup
	/// always reports the current threshold to listeners.
	/// </summary>
	private 				int			_lastStarSegmentLevel			= -1;
	/// <summary>
	/// Index into the fly-off coin pool. It is advanced before use and wraps to 0 when it equals
	/// the pool size, so the pool is reused as a ring.
	/// </summary>
	private					int			_flyOffCoinIndex				= 0;
		
	
	private					Mission		_mission;
	
	private					MissionsController.MissionList _lastAchievedMission = MissionsController.MissionList.NONE;
	/// <summary>
	/// Set to the score multiplier when a run starts and raised by one for each mission unlocked
	/// during the run; UpdateScore multiplies the whole score by this value.
	/// </summary>
	private					int			_achievedMissionCount			= 0;
		
	private float					_missionDisplayTimeOut			= 0;
	private string					_nextThemeName					= string.Empty;

	public int						numOfGameToShowTakeOver			= 1;
	
	public ParticleSystem			ps_SliderBarStar;
	public ParticleSystem			ps_SliderBarStarLayout;
	
	/// <summary>
	/// Seconds left of slider-bar star emission. Each collected coin sets it to 0.5, and
	/// sliderBarEffChecking counts it down.
	/// </summary>
	private float					coinSliderBarEffTimeRemain		= 0;
	
	public Transform				tran_StarUpgrade;
	/// <summary>
	/// Indexed by star level 1 to 3 in starUpgradeEff; a null entry skips the spawned effect for
	/// that level.
	/// </summary>
	public GameObject[]				go_StarUpgradeEff;
	/// <summary>
	/// Both arrays are read only at indices 1 to 3, so each needs at least four entries; index 0 is
	/// not read by this code.
	/// </summary>
	public int[]					comboGetBonusScore;
	public int[]					comboBonusRequirement;
	
	public UIButtonTween			uibt_ComboScoreAdd;
	public TweenColor				tc_ComboScoreAdd;
	public TweenTransform			tt_ComboScoreAdd;
	public TweenScale				ts_ComboScoreAdd;
	public UILabel					uiLabel_ComboSoreAdd;
	
	/// <summary>
	/// Set when the game-over screen opens. It is cleared by TapToStart and by leaving the
	/// game-over or character-store screens to the main menu.
	/// </summary>
	public bool						isRestartingGame;
	
	
	
	
	/// <summary>
	/// Static events, so a subscriber stays attached until it detaches itself. Most raises below
	/// check for null first, so an event with no listeners is skipped.
	/// </summary>
	public static event Action<gameState> OnInPurchaseDialog;
	public static event Action OnInPurchaseDialogFromCharStore;

	public static event Action<int> OnGameFinishedDistance;
	
	public static event Action<int> OnGameFinishedCoin;
	
	public static event Action<gameState, gameState> OnGameStateChanged;
	
	public static event Action OnPrepareRun;

	public static event Action OnGameStarted;
	
	public static event Action<int> OnNewHighscore;
	
	public static event Action<float> OnComboBonusRequirementChanged;
	
	public static event Action<int> OnCoinsToNextStarSegmentChanged;
	public static event Action OnDailyBonusOpenButtonPressed;

	public static event Action<int> OnCoinsChanged;

	public static event Action<int> OnGemsChanged;

	public static event Action<int> OnScoreChanged;
	
	public static event Action<int> OnAchievedMissionsChanged;
	
	public static event Action<int> OnDistanceChanged;
	
	public static event Action<int> OnStarSegmentLevelChanged;
	
	public static event Action<int> OnNormalCoinsCollectedChanged;
	
	public static event Action<int> OnNumCoinsUsedInThisRoundChanged;
	
	
	public static event Action<float> OnHealthHelmChanged;
	
	public static event Action<float> OnHealthShieldChanged;
	
	public static event Action<float> OnHealthBootsChanged;
	
	public static event Action<bool> OnAhead1000Visible;

	public static event Action<bool> OnAhead2500Visible;

	public static event Action<bool> OnResurrectVisible;

	public static event Action<float> OnStaminaChanged;

	
	public static event Action OnGameInit;
	
	/// <summary>
	/// Replaced by createCharacter on every return to the main menu; the previous controller is
	/// unhooked and its object destroyed.
	/// </summary>
	[HideInInspector]
	public PlayerController		playerController;
	private GameObject			_playerObject;
	public ChaserController		chaserController;
	
	public GameObject[]			characters;
	
	public	Camera				ui_GAME_Camera;
	
	
	public	GameObject			floor;
	
	/// <summary>
	/// Other components read this through the static GetCurrentGameState. Change it only through
	/// changeGameState so OnGameStateChanged fires.
	/// </summary>
	public	gameState			currentGameState				= gameState.startMenu;
		
	/// <summary>
	/// These three lists are parallel and share the index _flyOffCoinIndex, so they must have the
	/// same length.
	/// </summary>
	public 	List<UISprite>		flyOffCoins;
	public 	List<TweenColor>	flyOffCoinsTweenColor;
	public  List<UIButtonTween>	flyOffCoinsButtonTween;
	
	public	Transform			flyOffPos;
	
	public	UILabel				gameoverDeathReason;
	
	public	UISprite			gameOverDeathPic;
	
	private	UILocalizeWithFont	_UILocalizeWithFont_gameoverReason;
	
	public	UISprite			puMagnet;
	public	UISprite			puInvis;
	public	UISprite			puBoost;
	
	public	TweenColor			tc_Magnet;
	public	TweenColor			tc_Invis;
	public	TweenColor			tc_Boost;
	
	public	GameObject			missionButton;
	
	public	GameObject			p_openingEffect;

	/// <summary>
	/// Becomes true once initialise has reset the player and subscribed to PlayerEvent. That
	/// happens on the first frame the road reports itself initialized.
	/// </summary>
	private bool				_playerInitialised				= false;
	/// <summary>
	/// True while the prepareRun coroutine is in its delays and reset phase; TapToStart checks it
	/// so that a second coroutine is not started.
	/// </summary>
	private bool				_isPreparingRun					= false;

	/// <summary>
	/// _numGamesPlayed counts runs prepared in this process. _numOfRunPerSession is cleared
	/// whenever the app loses focus. _continuousTimes counts the continues used in the current run
	/// and sets their price.
	/// </summary>
	private int					_numGamesPlayed					= 0;
	private int					_numOfRunPerSession				= 0;
	private int					_continuousTimes				= 0;

	private bool				_isShowingAD					= false;


	public	GameObject			reachHighestScoreStar;
	

	
	/// <summary>
	/// Chooses how getContinuePrice, hasEnoughToContinue and clickedContinue price and charge for a
	/// continue.
	/// </summary>
	public CurrencyType	continueCurrencyType			=	CurrencyType.Coin;

	/// <summary>
	/// When set, canContinue always lets the continue button through, and clickedContinue then
	/// opens the not-enough view itself if funds fall short.
	/// </summary>
	public	bool				alwaysContinue					= false;

	public	bool				hasResumeCountdown				= false;
	public	UITweener			d_resumeTween;

	/// <summary>
	/// When set, TapToStart refuses to begin with zero energy and calls consumeEnergy otherwise.
	/// </summary>
	public	bool				checkEnergy;

	public	GameObject			NotEnoughEnergySet_hasVideo;
	public	GameObject			NotEnoughEnergySet_noVideo;

	
	/// <summary>
	/// Enables both the per-second stamina drain in Update and the stamina penalty on stumbles.
	/// </summary>
	public	bool				checkStamina					= false;
	private bool				_isFadingOutMusic				= false;
	private bool				_isFadingInMusic				= false;

	/// <summary>
	/// Base continue cost. For coin continues, the n-th continue of a run costs n times this value.
	/// </summary>
	public 	int					continuePrice					= 100;

	public	GameObject			freeGiftButton;
	/// <summary>
	/// Incremented at each mission report; the FreeGift handler uses its value modulo 4 to choose
	/// the reward.
	/// </summary>
	private int					freeGiftCount					= 0;
	public	UISlicedSprite		freeGiftCoinIcon;
	public	ParticleSystem		coinSmoke;
	public 	GameObject			earnCoinButton;
	private bool				usedEarnCoin					= false;
	public 	bool				isAlreadyWatchEarnCoinAd 		= false;

	public	GameObject			luckyDrawButton;
	public	Transform			winPrizeButton;

	public	GameObject			restore_btn;
	
	/// <summary>
	/// Protective-item stocks copied in at run start through HealthHelm, HealthShield and
	/// HealthBoots, whose setters raise the matching changed events.
	/// </summary>
	private float				healthHelm;
	private float				healthShield;
	private float				healthBoots;
	
	private int					_numOfThemePerGame				= 0;
	
	public	GameObject			gpgsIcon;
	public	GameObject			leaderboardIcon;
	public	GameObject			noMunerisAchievementIcon;
	public	GameObject			haveMunerisAchievementIcon;
	public	GameObject			allGPGSbuttons;
	public	GameObject			noMunerisAchievementLabel;
	public	GameObject			haveMunerisAchievementLabel;
	/// <summary>
	/// Stays true until the first frame in which Update sees a Play Games sign-in, so the icon swap
	/// is applied only once.
	/// </summary>
	private bool				firstSignIn						= true;
	
	
	/// <summary>
	/// Editor context-menu commands on this component that change saved player data directly.
	/// </summary>
	[ContextMenu ("Delete All Saves")]
	void ResetAll()
	{
		PlayerPrefs.DeleteAll ();
	}
	
	[ContextMenu ("Add Coins")]
	void addCoins()
	{
		PlayerData.currency = PlayerData.currency + 50000;
	}

	[ContextMenu ("Add 10 Gems")]
	void addGems10()
	{
		PlayerData.gems = PlayerData.gems + 10;
	}
	
	[ContextMenu ("Add 100 Gems")]
	void addGems100()
	{
		PlayerData.gems = PlayerData.gems + 100;
	}
	
	/// <summary>
	/// Returning to the app re-checks ad availability, because a video may have become available or
	/// been used while away. On the game-over screen the earn-coin and lucky-draw buttons follow
	/// video availability unless the earn-coin ad was already watched. Without a video, the lucky
	/// draw needs at least 500 coins, and under the Multiplier lottery its button is left as it
	/// was.
	/// </summary>
	void OnApplicationFocus(bool focus)
	{
		if(focus)	// When focus back on the game
		{
			if(GameController.GetCurrentGameState() == GameController.gameState.gameOver)
			{
				if(!isAlreadyWatchEarnCoinAd)
					if(MunerisController.GetInstance().HasCoinsVideo()){
						earnCoinButton.SetActive(true);
						luckyDrawButton.SetActive(true);
					}
					else{
						earnCoinButton.SetActive(false);
					
						if(DailyBonusController.GetInstance().DrawingMethod != DailyBonusController.LotteryType.Multiplier)
						{
							if(PlayerData.currency >= 500)
							{
								luckyDrawButton.SetActive(true);
							}
							else
							{
								luckyDrawButton.SetActive(false);
							}
						}
					}
			}
			
			// The add-energy panel shows its video variant only while an energy video can be
			// played.
			if(MenuController.GetInstance().GetTopView() == UIViewType.AddEnergy)
			{
				if(MunerisController.GetInstance().HasEnergyVideo())
				{
					NotEnoughEnergySet_hasVideo.SetActive(true);
					NotEnoughEnergySet_noVideo.SetActive(false);
				}
				else
				{
					NotEnoughEnergySet_hasVideo.SetActive(false);
					NotEnoughEnergySet_noVideo.SetActive(true);
				}
			}
			
			// A reward granted while the app was in the background is consumed once here. The
			// pending flag is cleared first so the lucky-draw unlock does not repeat on the next
			// focus.
			if(HardcodeAdController.isPendingAdReward)
			{
				Debug.Log("Get Reward");
				HardcodeAdController.isPendingAdReward = false;
				luckyDrawButton.SetActive(true);
				MunerisCallback.watchedEarnCoinsVideoAd = true;
			}
			
			SetGUIStates();
			
		}
		else	// When out of focus of the game
		{
			// Losing focus during a run switches to the pause menu, and the per-session run count
			// starts over.
			if(GameController.GetCurrentGameState() == gameState.playing)
			{
				changeGameState(gameState.pauseMenu);
			}
			_numOfRunPerSession = 0;
		}
		
	}
	
	/// <summary>
	/// Publishes the instance and subscribes before any Start runs, so events raised from other
	/// objects' Start methods already reach this controller.
	/// </summary>
	void Awake()
	{
		_Instance = this;
		
		addListener ();
	}
	
	/// <summary>
	/// Detaches from the static events so they stop calling into a destroyed controller.
	/// </summary>
	void OnDestroy()
	{
		removeListener ();
	}
	
	/// <summary>
	/// Builds the scene state once. It tries an automatic iOS sign-in, unlocks the scene's
	/// characters, creates the player and adds helper components that may be missing. It raises
	/// OnGameInit last, so listeners see a ready controller.
	/// </summary>
	void Start()
	{		
		// Sign-in is retried only when an earlier session stored the logged-in flag and the device
		// has network access.
		if(PlayerPrefs.GetInt("loggedInIos", 0) == 1)
		{
			if(Application.internetReachability != NetworkReachability.NotReachable)
			{
				IOSGameController.GetInstance().clickedBtn(GameServiceBtnType.Login);
			}
		}

		
		Localization localization = Localization.instance;
		
		Debug.Log(localization.Get("You've received"));
		
		SetGUIStates();
		
		_numOfThemePerGame = 0;
		
		if(GetComponentInChildren<AudioController>() == null)	// Didn't setup the AudioController in the game scene
		{
			this.gameObject.AddComponent<AudioController>();
		}
		
		// The scene's owned character is unlocked. When hasXmasOrder is set, both costume
		// characters are unlocked instead, and the costume becomes the starting character if the
		// scene marks it as default.
		string charName = GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().ownedChar;
		// For Puppy cosplay
		if(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().hasXmasOrder)
		{
			if(GameCharSceneSetting.GetGameCharSceneSetting().isDefaultXmasPuppy)
			{
				charName = "Puppy_Cos_8";
			}
			
			PlayerData.setCharacterUnlocked("Puppy_Cos_8", true);
			PlayerData.setCharacterUnlocked("Puppy_13", true);
		}
		else
		{
			PlayerData.setCharacterUnlocked(charName, true);
		}
		
		
		Debug.Log("set char unlocked: " + charName);
		
		createCharacter();
		
		// Recorded before any power-up tween runs, so the scale getters return the authored sizes.
		_puBoostScale = puBoost.transform.localScale;
		_puInvisScale = puInvis.transform.localScale;
		_puMagnetScale = puMagnet.transform.localScale;
		
		// Add PPA controller to the scene
		if(GetComponentInChildren<PPAController>() == null)
		{
			GameObject ppaControllerObj = new GameObject("PPAController");
			ppaControllerObj.AddComponent<PPAController>();
			ppaControllerObj.transform.parent = this.transform;
		}
		
		// Init is Done
		if ( OnGameInit != null )
		{
			OnGameInit ();
		}
		
		// Sets the initial add-energy panel variant; the AddEnergy event and focus changes refresh
		// it later.
		if(MunerisController.GetInstance().HasEnergyVideo())
		{
			NotEnoughEnergySet_hasVideo.SetActive(true);
			NotEnoughEnergySet_noVideo.SetActive(false);
		}
		else
		{
			NotEnoughEnergySet_hasVideo.SetActive(false);
			NotEnoughEnergySet_noVideo.SetActive(true);
		}
	}
	
	/// <summary>
	/// Per-frame order matters. initialise hooks the player once the road is ready, the score is
	/// rebuilt from the current counters, and then utility timers, the back key and theme colours
	/// are advanced.
	/// </summary>
	void Update()
	{
		initialise();
		
		if (_cellMessageFade > 0)
			_cellMessageFade -= Time.deltaTime * 0.25f;

		
		UpdateGUI();
		
		UpdateScore();
		
		updateUtils();
		
		checkBackBtnClicked();
		
		updateThemeChange();
		
		if(checkStamina)
		{
			// Because of the non-negative check, draining stops after the first frame below zero,
			// so killPlayer is called once per depletion rather than every frame.
			if(currentGameState == GameController.gameState.playing && _currentStamina >= 0)
			{						
				// Tunnel tiles are exempt from the drain.
				if(playerController.currentCell.type != RoadCell.cellType.I_Tile_TunnelInterior && 
				   playerController.currentCell.type != RoadCell.cellType.I_Tile_Tunnel)
				{
					// Example: with a drain of 2 per second at 60 frames per second, each frame
					// removes about 0.033, and 10 stamina lasts about five seconds outside
					// tunnels.
					_CurrentStamina = _CurrentStamina - (Time.deltaTime * GlobalSettings.GetInstance ().staminaDrainPerSecond);
				
					if(_CurrentStamina < 0)
					{
						playerController.killPlayer (PlayerController.playerCollisionResult.noStamina);
					}
				}
			}
		}
		
		// Applied once after a sign-in is detected. It shows the leaderboard icon instead of the
		// sign-in icon and moves both achievement labels into the signed-in layout.
		if(firstSignIn == true)
		{
			if(PlayGameServices.isSignedIn() == true)
			{
				leaderboardIcon.SetActive(true);
				gpgsIcon.SetActive(false);
				
				noMunerisAchievementIcon.SetActive(true);
				haveMunerisAchievementIcon.SetActive(true);
				lablePos = 15;
				firstSignIn = false;
				noMunerisAchievementLabel.transform.localPosition = new Vector3(lablePos,-12,-10);
				haveMunerisAchievementLabel.transform.localPosition = new Vector3(lablePos,-12,-10);
				noMunerisAchievementLabel.GetComponent<UILabel>().text = "Achievement";
				haveMunerisAchievementLabel.GetComponent<UILabel>().text = "Achievement";
			}
		}
		
		allGPGSbuttons.SetActive(true);
	}
	
	public int GetGamesPlayed()
	{
		return _numGamesPlayed;
	}
	
	/// <summary>
	/// Every write raises OnCoinsChanged with the new total, including the += from coin pickups and
	/// power-ups.
	/// </summary>
	private int _CurrentCoins
	{
		get { return _currentCoins; }
		set
		{
			_currentCoins = value;
			
			if ( OnCoinsChanged != null )
			{
				OnCoinsChanged(_currentCoins);
			}
		}
	}
	
	/// <summary>
	/// Entry points for other components to add to this run's totals through the notifying
	/// properties; a negative value subtracts.
	/// </summary>
	public void AddCurrentGems(int i)
	{
		_CurrentGems += i;
	}
	
	public void AddCurrentCoins(int i)
	{
		_CurrentCoins += i;
	}
	
	/// <summary>
	/// Copies upgrade levels from saved data. prepareRun calls it before each run, so the levels
	/// stay fixed for the length of that run.
	/// </summary>
	public static void UpdateSnapshotPowerups()
	{
		PowerupMagnet		= PlayerData.powerupMagnet;
		PowerupMagaCoin		= PlayerData.powerupMegaCoin;
		PowerupBoost		= PlayerData.powerupBoost;
		PowerupCoinsValue	= PlayerData.powerupCoinValues;
		PowerupInvisibility	= PlayerData.powerupInvisibility;
	}
	
	private int _CurrentGems
	{
		get { return _currentGems; }
		set
		{
			_currentGems = value;
			
			if ( OnGemsChanged != null )
			{
				OnGemsChanged(_currentGems);
			}
		}
	}
	
	/// <summary>
	/// Notifies before storing and only when the value actually changes. UpdateScore reassigns the
	/// score every frame and would otherwise raise the event every frame.
	/// </summary>
	private int _CurrentScore
	{
		get { return _currentScore; }
		set
		{
			if ( OnScoreChanged != null && _currentScore != value ){
				OnScoreChanged(value);
			}
			_currentScore = value;
			
		}
	}
	
	private int _CurrentDistanceRun
	{
		get { return _currentDistanceRun; }
		set
		{
			_currentDistanceRun = value;
			
			if ( OnDistanceChanged != null )
			{
				OnDistanceChanged(_currentDistanceRun);
			}
		}
	}
	
	private int _CoinsToNextStarSegment
	{
		get { return _coinsToNextStarSegment; }
		set
		{
			_coinsToNextStarSegment = value;
			
			if ( OnCoinsToNextStarSegmentChanged != null )
			{
				OnCoinsToNextStarSegmentChanged(_coinsToNextStarSegment);
			}
		}
	}
	
	private int _StarSegmentLevel
	{
		get { return _starSegmentLevel; }
		set
		{
			_starSegmentLevel = value;
			
			if ( OnStarSegmentLevelChanged != null )
			{
				OnStarSegmentLevelChanged(_starSegmentLevel);
			}
		}
	}
	
	private int _NormalCoinsCollected
	{
		get { return _normalCoinsCollected; }
		set
		{
			_normalCoinsCollected = value;
			
			if ( OnNormalCoinsCollectedChanged != null )
			{
				OnNormalCoinsCollectedChanged(_normalCoinsCollected);
			}
		}
	}
	
	private int _NumCoinsUsedInThisRound
	{
		get { return _numCoinsUsedInThisRound; }
		set
		{
			_numCoinsUsedInThisRound = value;
			
			if ( OnNumCoinsUsedInThisRoundChanged != null )
			{
				OnNumCoinsUsedInThisRoundChanged(_numCoinsUsedInThisRound);
			}
		}
	}
	
	private int _AchievedMissionCount
	{
		get { return _achievedMissionCount; }
		set
		{
			_achievedMissionCount = value;
			
			if ( OnAchievedMissionsChanged != null )
			{
				OnAchievedMissionsChanged(_achievedMissionCount);
			}
		}
	}

	/// <summary>
	/// Public and notifying. Update, stumbles and continues write through it, while the stamina
	/// power-up reads the raw field as the clamp's lower bound.
	/// </summary>
	public float _CurrentStamina
	{
		get { return _currentStamina; }
		set
		{
			_currentStamina = value;

			if ( OnStaminaChanged != null )
			{
				OnStaminaChanged(_currentStamina);
			}
		}
	}
	
	public bool isUtilButtonPressed { get; set; }
	
	public bool playerInitialised
	{
		get { return _playerInitialised; }
	}
	
	public Vector3 puMagnetScale
	{
		get{ return _puMagnetScale; }
	}
	
	public Vector3 puInvisScale
	{
		get{ return _puInvisScale; }
	}
	
	public Vector3 puBoostScale
	{
		get{ return _puBoostScale; }
	}
	
	public int currentCoins
	{
		get { return _CurrentCoins; }
	}
	
	public int currentScore
	{
		get { return _CurrentScore; }
	}
	
	public int starSegmentLevel
	{
		get { return _StarSegmentLevel; }
	}
	
	/// <summary>
	/// Score multiplier for a new run: one plus the missions already achieved in saved data, so
	/// three achieved missions give a multiplier of 4.
	/// </summary>
	public int currentMultiplier
	{
		get {
			return 1 + PlayerData.getAchievedMissionCount();
		}
	}
	
	public bool ahead1000Active { get; set; }
	public bool ahead2500Active { get; set; }
	
	/// <summary>
	/// Set in setupUtils from the equipped helmet count; the setter raises OnHealthHelmChanged on
	/// every write.
	/// </summary>
	public float HealthHelm
	{
		get { return healthHelm; }
		set
		{
			healthHelm = value;

			if ( OnHealthHelmChanged != null )
			{
				OnHealthHelmChanged( healthHelm );
			}
		}
	}
	
	public float HealthShield
	{
		get { return healthShield; }
		set
		{
			healthShield = value;

			if ( OnHealthShieldChanged != null )
			{
				OnHealthShieldChanged( healthShield );
			}
		}
	}
	
	public float HealthBoots
	{
		get { return healthBoots; }
		set
		{
			healthBoots = value;

			if ( OnHealthBootsChanged != null )
			{
				OnHealthBootsChanged( healthBoots );
			}
		}
	}
	
	/// <summary>
	/// Per-run statistics, all cleared in prepareRun.
	/// </summary>
	public bool isAheadUsed { get; set; }
	
	public int numResurrectUsed { get; set; }

	public int numStumbles { get; set; }

	public int numPowerupsCollected { get; set; }
	
	public int AchievedMissionsCount
	{
		get { return _achievedMissionCount; }
	}
	
	/// <summary>
	/// A mission completed during a run raises the live multiplier by one. Because UpdateScore
	/// rebuilds the score from scratch each frame, the new multiplier applies at once to everything
	/// already earned. The saved achievement-sent flag is cleared as well.
	/// </summary>
	public void unlockMission(MissionsController.MissionList mission)
	{
		PlayerData.lastTimeHaveSentAchievement = false;
		
		_AchievedMissionCount++;
	}
	
	/// <summary>
	/// Spends one 1000 head start. It hides both head-start offers so only one can be used, starts
	/// the boost through the same pickPowerup path as a boost power-up, and records the use for
	/// analytics.
	/// </summary>
	public void boost1000()
	{
		FlurryController.LogEvent("Utility Usage", "Type", StoreUtil.UtilityType.Ahead1000.ToString());

		ahead1000Active	= true;
		
		isAheadUsed		= true;
		
		if ( OnAhead1000Visible != null )
		{
			OnAhead1000Visible(false);
		}
		
		if ( OnAhead2500Visible != null )
		{
			OnAhead2500Visible(false);
		}
		
		puBoost.gameObject.SetActive(true);
		
		playerController.startBoost ();
		
		PlayerData.utilsAhead1000--;
		
		playerController.audio.PlayOneShot(AudioContainer.getAudioClip("ui_consumable"));
		
		playerController.pickPowerup(PowerupsController.PowerupType.Boost);
	}

	/// <summary>
	/// Same sequence as boost1000, but it consumes the 2500 stock; both set isAheadUsed for the
	/// run.
	/// </summary>
	public void boost2500()
	{
		FlurryController.LogEvent("Utility Usage", "Type", StoreUtil.UtilityType.Ahead2500.ToString());
		
		ahead2500Active	= true;
		
		isAheadUsed = true;
		
		if ( OnAhead2500Visible != null )
		{
			OnAhead2500Visible(false);
		}
		
		if ( OnAhead1000Visible != null )
		{
			OnAhead1000Visible(false);
		}
		
		puBoost.gameObject.SetActive(true);
		
		playerController.startBoost ();
		
		PlayerData.utilsAhead2500--;
		
		playerController.audio.PlayOneShot(AudioContainer.getAudioClip("ui_consumable"));
		
		playerController.pickPowerup(PowerupsController.PowerupType.Boost);
	}
	
	/// <summary>
	/// Spends one resurrect item by giving the player wings, hides the resurrect button and counts
	/// the use for this run.
	/// </summary>
	public void resurrect()
	{
		FlurryController.LogEvent("Utility Usage", "Type", StoreUtil.UtilityType.Resurrect.ToString());
		
		if ( OnResurrectVisible != null )
		{
			OnResurrectVisible(false);
		}
		
		playerController.enableWings(true);
		
		playerController.audio.PlayOneShot(AudioContainer.getAudioClip("ui_consumable"));
		
		PlayerData.utilsResurrect--;
		
		numResurrectUsed++;
	}
	
	public void utilButtonPressed(bool isPressed)
	{
		isUtilButtonPressed = isPressed;
	}
	
	/// <summary>
	/// Receives the label of the button pressed on a native alert. It quits only when that label
	/// equals the localized confirm text while on the start menu; any other answer or state does
	/// nothing.
	/// </summary>
	public static void onDialogClicked(string option)
	{
		Localization localization = Localization.instance;
		
		
		if(option == localization.Get(AppConfigController.GetCurrentAppConfig().quitAppConfirmText))	// Localization: OK
		{
			if(_Instance.currentGameState == GameController.gameState.startMenu)
			{
				Application.Quit ();
			}
		}
		else
		{
			
		}
	}
	
	/// <summary>
	/// Credits purchased coins to saved currency and shows a localized receipt, with msg on a new
	/// line when it is not empty.
	/// </summary>
	private static void onIAPMoneyReceived(int amount, string msg)		// For IAP
	{
		PlayerData.currency += amount;
		
		Localization localization = Localization.instance;
		
		MenuController.ShowPopUP(localization.Get("You've received") + " " + amount + " "  + localization.Get("Coins") + "!" + (string.IsNullOrEmpty(msg) ? string.Empty: "\n" + msg));
	}

	public static void onIAPGemReceived(int amount, string msg)		// For IAP
	{
		PlayerData.gems += amount;
		
		Localization localization = Localization.instance;
		
		// The singular gem word is used for an amount of 1 or less.
		MenuController.ShowPopUP(localization.Get("You've received") + " " + amount + " "  + (amount > 1? localization.Get("Gems") : localization.Get("Gem")) + "!" + (string.IsNullOrEmpty(msg) ? string.Empty: "\n" + msg));
	}
	
	/// <summary>
	/// Each frame moves the camera background and the fog one deltaTime-sized step toward the
	/// current road theme colour. The approach is exponential, covering roughly two thirds of the
	/// remaining gap per second, so a theme change blends in rather than snapping.
	/// </summary>
	void updateThemeChange()
	{
		Camera.mainCamera.backgroundColor = Color.Lerp(Camera.mainCamera.backgroundColor, RoadController.GetInstance().roadThemes[RoadController.GetInstance().roadThemesIndex].backGroundColor, Time.deltaTime);
		RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, RoadController.GetInstance().roadThemes[RoadController.GetInstance().roadThemesIndex].backGroundColor, Time.deltaTime);
	}
	
	/// <summary>
	/// Replaces the player character. The old controller is unhooked before its object is
	/// destroyed. The prefab for PlayerData.currentCharacter is then instantiated and linked back
	/// to this controller before its upgrades are applied.
	/// </summary>
	void createCharacter()
	{	
		if (playerController != null)
		{
			playerController.UnHook();

			playerController   = null;
		}
		
		if ( _playerObject != null )
		{
			Destroy(_playerObject);
		}
		
		_playerObject			= instantiateCharacter(PlayerData.currentCharacter);
		playerController		= (PlayerController)_playerObject.transform.GetComponent(typeof(PlayerController));
		playerController.gameController = this;
		playerController.checkAndEnableUpgrades();
	}
	
	/// <summary>
	/// Returns a clone of the first prefab whose PlayerController.playerCharacter matches the name,
	/// and falls back to the first prefab when none matches.
	/// </summary>
	GameObject instantiateCharacter(string character)
	{		
		GameSeries gameSeriesName = GameCharSceneSetting.GetGameCharSceneSetting().getGameSeriesType();
		
		foreach (GameObject charGameObject in characters)
		{
			PlayerController tempPlayerController = charGameObject.GetComponent<PlayerController>();
			
			if(tempPlayerController.playerCharacter == character)
			{
				return (GameObject)GameObject.Instantiate(charGameObject);
			}
		}
		
		if (characters.Length == 0)
		{
			Debug.LogError ("GameController does not contain any characters");
		}
		return (GameObject)GameObject.Instantiate(characters[0]);
	}
	
	/// <summary>
	/// Called every frame but acts only once: it waits for both a player and an initialized road,
	/// then resets the player and subscribes to PlayerEvent. PlayerEvent is static, so this single
	/// subscription keeps working for characters created later.
	/// </summary>
	void initialise()
	{
		if (playerController != null && !_playerInitialised && RoadController.GetInstance().initialized)
		{			
			playerController.reset();
			
			PlayerController.PlayerEvent += playerEvent;
			
			_playerInitialised = true;
		}
	}
	
	/// <summary>
	/// While playing, each fly-off coin glides toward the coin counter and shrinks to nothing;
	/// coinEvent restarts one of them at every pickup.
	/// </summary>
	void UpdateGUI()
	{
		
		if (currentGameState == gameState.playing)
		{
			sliderBarEffChecking();
			// fly off engine
			
			for (int c = 0; c < flyOffCoins.Count; c++)
			{
				if(flyOffPos != null)
				{
					flyOffCoins[c].transform.position	= Vector3.Slerp(flyOffCoins[c].transform.position, flyOffPos.position, 						Time.deltaTime * 5);
				}
				else
				{
					// Without a target transform, the coins fly to a fixed local point instead.
					flyOffCoins[c].transform.localPosition	= Vector3.Slerp(flyOffCoins[c].transform.localPosition, new Vector3(35, 375, -1), Time.deltaTime * 5);
				}
				
				flyOffCoins[c].transform.localScale	= Vector3.Slerp(flyOffCoins[c].transform.localScale, Vector3.zero, Time.deltaTime * 2.5f);
			}
			
		}
		// The caption is re-localized every frame, so it follows language changes and any new
		// _deathMessageKey.
		if (currentGameState == gameState.gameOver)
		{
						
			Localization localization = Localization.instance;
			
			gameoverDeathReason.text = localization.Get(_deathMessageKey);
						
		}
	}
	/// <summary>
	/// Label x position that Update applies to both achievement labels in the signed-in layout.
	/// </summary>
	float lablePos;
	/// <summary>
	/// Runs the slider-bar star particles at rate 5 while the half-second timer set by coinEvent is
	/// running, and stops them when it expires.
	/// </summary>
	private void sliderBarEffChecking()
	{
		if(coinSliderBarEffTimeRemain > 0)
		{
			coinSliderBarEffTimeRemain -= Time.deltaTime;
			ps_SliderBarStarLayout.emissionRate = 5;
			ps_SliderBarStar.emissionRate = 5;
		}
		else
		{
			ps_SliderBarStarLayout.emissionRate = 0;
			ps_SliderBarStar.emissionRate = 0;
		}
	}
	
	/// <summary>
	/// Called near the end of prepareRun. It clears the head-start flags and offers each owned head
	/// start or resurrect through its event. Helmet, shield and boots are enabled only when both
	/// owned and equipped, with health equal to the owned count, so 2 equipped shields give
	/// HealthShield 2.
	/// </summary>
	void setupUtils()
	{
		ahead1000Active	= false;
		ahead2500Active	= false;
		
		playerController.enableWings(false);
		
		if (PlayerData.utilsAhead2500 > 0)
		{
			_ahead2500Visible = 1.0f;
			
			if ( OnAhead2500Visible != null )
			{
				OnAhead2500Visible(true);
			}
		}
		
		if (PlayerData.utilsAhead1000 > 0)
		{
			_ahead1000Visible = 1.0f;

			if (OnAhead1000Visible != null )
			{
				OnAhead1000Visible(true);
			}
		}

		if (PlayerData.utilsResurrect > 0)
		{
			if ( OnResurrectVisible != null )
			{
				OnResurrectVisible(true);
			}
		}
		
		playerController.enableHelmet(false);
		playerController.enableShield(false);
		playerController.enableBoots(false);
		
		if (PlayerData.utilsHelmet > 0 && PlayerData.isUtilsHelmetEquipied)
		{
			HealthHelm = 1.0f * PlayerData.utilsHelmet;
			playerController.enableHelmet(true);
		}
		else
		{
			HealthHelm = 0f;
		}
		
		if (PlayerData.utilsShield > 0 && PlayerData.isUtilsShieldEquipied)
		{
			HealthShield = 1.0f * PlayerData.utilsShield;
			playerController.enableShield(true);
		}
		else
		{
			HealthShield = 0f;
		}
		
		if (PlayerData.utilsBoots > 0 && PlayerData.isUtilsBootsEquipied)
		{
			HealthBoots = 1.0f * PlayerData.utilsBoots;
			playerController.enableBoots(true);
		}
		else
		{
			HealthBoots = 0f;
		}

	}
	
	/// <summary>
	/// Counts the head-start offers down and raises the hide event once, on the frame a timer
	/// crosses zero.
	/// </summary>
	void updateUtils()
	{
		if (_ahead1000Visible > 0)
		{
			_ahead1000Visible -= Time.deltaTime * 0.2f;
			
			if (_ahead1000Visible <= 0 && OnAhead1000Visible != null)
			{
				OnAhead1000Visible(false);
			}
		}
		
		if (_ahead2500Visible > 0)
		{
			_ahead2500Visible -= Time.deltaTime * 0.2f;
			
			if (_ahead2500Visible <= 0 && OnAhead2500Visible != null)
			{
				OnAhead2500Visible(false);
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the score each frame from the run's counters instead of adding to it, so a change
	/// to any counter or to the multiplier shows at once. Example with multiplier 2, distance 300,
	/// 40 coins, one level-1 combo worth 100, 40 normal coins and 3 power-ups: 2 × (300 + 200 + 100
	/// + 0 + 75) = 1350.
	/// </summary>
	void UpdateScore()
	{
		// Count score
		if (currentGameState == gameState.playing && playerController.currentAction != PlayerController.playerAction.dead && playerController.currentAction != PlayerController.playerAction.dying)
		{			
			int achievedMissionCount	= _AchievedMissionCount;
			
			int distance				= _CurrentDistanceRun;
			// Coins here include mega-coin bonuses, while the normal-coin term below counts only
			// pickups from coinEvent.
			int coin					= _CurrentCoins;
			
			int starLevel1				= _starLevel1Count;
			int starLevel2				= _starLevel2Count;
			int starLevel3				= _starLevel3Count;
			
			// Integer division counts only whole hundreds, so 250 gives 2 and 99 gives 0.
			int coinsCollected			= _NormalCoinsCollected / 100;
			
			int numPowerUpsUsed			= numPowerupsCollected;
			
			_CurrentScore = achievedMissionCount 
							* (distance
							+ 5 * coin
							+ comboGetBonusScore[1] * starLevel1
							+ comboGetBonusScore[2] * starLevel2
							+ comboGetBonusScore[3] * starLevel3
							+ 500 * coinsCollected
							+ 25 * numPowerUpsUsed);
		}
	}
	
	/// <summary>
	/// Maps the hardware back key to the GUI event that fits the current state. The key is ignored
	/// while blocked, while any overlay other than the update or pause view is on top, and while an
	/// ad is showing.
	/// </summary>
	void checkBackBtnClicked()
	{
		if(blockBackBtn)
		{
			return;
		}
		if ( MenuController.GetInstance().GetTopView() != UIViewType.None && MenuController.GetInstance().GetTopView() != UIViewType.Update && MenuController.GetInstance().GetTopView() != UIViewType.Pause)
		{
			return;
		}
		
		if ( HardcodeAdController.isShowingAd )
		{
			return;
		}
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			switch(_Instance.currentGameState)
			{
			// In the character store, back closes the shop only outside its tutorial.
			case gameState.characterStore:
				if(!CharacterShopController.GetInstance().inTutorial)
				{
					CharacterShopController.GetInstance().enableShop(false);
					_Instance.guiEvent(GuiEvents.GuiEventType.BackMenuFromCharacterStore);					
				}
				break;
				
			case gameState.stats:
				_Instance.guiEvent(GuiEvents.GuiEventType.Options);
				break;
			
			case gameState.pauseMenu:	// Pause Page
				_Instance.guiEvent(GuiEvents.GuiEventType.Resume);
				break;
				
			// On the home screen, back asks to quit through a native alert. The answer comes back
			// through alertButtonClickedEvent and onDialogClicked.
			case gameState.startMenu:	// Home Page
				
				Localization localization = Localization.instance;
				
				// The seconds since first login choose between the two quit messages; any value
				// outside the window, negative included, gets the second text.
				float timeInSec = (float)(TimeManager.GetCurrentDateTime() - System.DateTime.Parse(PlayerData.firstTimeLoginDate)).TotalSeconds;
				if(timeInSec > 0 && timeInSec < 177280)	// Roughly two days
				{
					EtceteraAndroid.showAlert(localization.Get(AppConfigController.GetCurrentAppConfig().quitAppTitle), localization.Get(AppConfigController.GetCurrentAppConfig().quitAppDesc1), localization.Get(AppConfigController.GetCurrentAppConfig().quitAppConfirmText), localization.Get(AppConfigController.GetCurrentAppConfig().quitAppCancelText));
				}
				else
				{
					EtceteraAndroid.showAlert(localization.Get(AppConfigController.GetCurrentAppConfig().quitAppTitle), localization.Get(AppConfigController.GetCurrentAppConfig().quitAppDesc2), localization.Get(AppConfigController.GetCurrentAppConfig().quitAppConfirmText), localization.Get(AppConfigController.GetCurrentAppConfig().quitAppCancelText));
				}
				break;
			
			// Back does nothing while the continue offer is shown, so the player has to answer it.
			case gameState.askForContinue:
				
				break;
			
			case gameState.missionReport:
				_Instance.guiEvent(GuiEvents.GuiEventType.Restart);
				break;
				
			case gameState.playing:
				_Instance.guiEvent(GuiEvents.GuiEventType.Pause);
				break;
				
			// Back during the resume countdown pauses again, just as it does during play.
			case gameState.resumeCountDown:
				_Instance.guiEvent(GuiEvents.GuiEventType.Pause);
				break;
			
			default:
				_Instance.guiEvent(GuiEvents.GuiEventType.MainMenu);
				break;
			}
		}
	}
	
	/// <summary>
	/// Handles a coin pickup. It converts the coin tier to 1, 2 or 3, multiplies it for an upgraded
	/// active magnet and adds it to the run totals. It then launches a fly-off sprite from the
	/// coin's screen position and advances the combo star meter.
	/// </summary>
	public void coinEvent(CoinController.CoinValue coinValue, Vector3 worldPos)
	{		
		
		int coinAmount = 0;
		if(coinValue == CoinController.CoinValue.One) coinAmount = 1;
		if(coinValue == CoinController.CoinValue.Two) coinAmount = 2;
		if(coinValue == CoinController.CoinValue.Three) coinAmount = 3;
		
		// Applies only while a magnet is active: level 5 triples and levels 3 and 4 double, so a
		// Two coin at level 4 counts as 4.
		if (playerController.magnetActive)
		{
			if (PowerupMagnet == 5)
			{
				coinAmount *= 3;
			}
			else if (PowerupMagnet >= 3)
			{
				coinAmount *= 2;
			}
		}
		
		_CurrentCoins += coinAmount;
		_NormalCoinsCollected += coinAmount;
		// Counts pickups, one per coin regardless of its value.
		_NumCoinsUsedInThisRound++;
		
		// The world position is taken to screen space with the main camera and back into the UI
		// camera's world, with z flattened onto the UI plane.
		Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
		screenPos.z = 0;
		
		Vector3 guiPos = ui_GAME_Camera.ScreenToWorldPoint(screenPos);
		
		_flyOffCoinIndex++;
		if(_flyOffCoinIndex == flyOffCoins.Count)
			_flyOffCoinIndex = 0;
		
		flyOffCoins[_flyOffCoinIndex].transform.position = guiPos;
		
		if(coinValue == CoinController.CoinValue.One)
		{
			flyOffCoins[_flyOffCoinIndex].spriteName = "UI_icon_l";
			flyOffCoins[_flyOffCoinIndex].transform.localScale = new Vector3(60,60,1);
		}
		if(coinValue == CoinController.CoinValue.Two)
		{
			flyOffCoins[_flyOffCoinIndex].spriteName = "UI_icon_l2";
			flyOffCoins[_flyOffCoinIndex].transform.localScale = new Vector3(100,80,1);
		}
		if(coinValue == CoinController.CoinValue.Three)
		{
			flyOffCoins[_flyOffCoinIndex].spriteName = "UI_icon_l3";
			flyOffCoins[_flyOffCoinIndex].transform.localScale = new Vector3(100,80,1);
		}
		
		flyOffCoinsTweenColor[_flyOffCoinIndex].Reset();
		
		flyOffCoinsButtonTween[_flyOffCoinIndex].Play(true);	
		
		// Example with comboBonusRequirement of [_, 10, 20, 30]. 10 coins at level 0 reach level 1
		// and clear the meter, 20 more reach level 2, and 30 more reach level 3. After that, each
		// further 30 adds another level-3 count without raising the level. Only one step is taken
		// per pickup, and coins beyond the threshold are discarded.
		_CoinsToNextStarSegment += coinAmount;
		if(_CoinsToNextStarSegment >= comboBonusRequirement[3] && _StarSegmentLevel == 3)
		{
			// Move to next star		
			_CoinsToNextStarSegment = 0;
			_starLevel3Count = _starLevel3Count + 1;
			starUpgradeEff();
			playerController.audio.PlayOneShot(AudioContainer.getAudioClip("ui_cool"));
		}
		else if(_CoinsToNextStarSegment >= comboBonusRequirement[3] && _StarSegmentLevel == 2)   
		{
			// Move to next star	
			_CoinsToNextStarSegment = 0;
			_StarSegmentLevel = 3;
			_starLevel3Count = _starLevel3Count + 1;
			starUpgradeEff();
			playerController.audio.PlayOneShot(AudioContainer.getAudioClip("ui_cool"));
		}
		else if(_CoinsToNextStarSegment >= comboBonusRequirement[2] && _StarSegmentLevel == 1)  
		{
			// Move to next star		
			_CoinsToNextStarSegment = 0;
			_StarSegmentLevel = 2;
			_starLevel2Count = _starLevel2Count + 1;
			starUpgradeEff();
			playerController.audio.PlayOneShot(AudioContainer.getAudioClip("ui_cool"));
		}
		else if(_CoinsToNextStarSegment >= comboBonusRequirement[1] && _StarSegmentLevel == 0)  
		{
			// Move to next star		
			_CoinsToNextStarSegment = 0;
			_StarSegmentLevel = 1;
			_starLevel1Count = _starLevel1Count + 1;
			starUpgradeEff();
			playerController.audio.PlayOneShot(AudioContainer.getAudioClip("ui_wow"));
		}
		
		float requiredCoinForNextLevel = 100;
		
		if(_StarSegmentLevel == 0)	requiredCoinForNextLevel = comboBonusRequirement[1];
		if(_StarSegmentLevel == 1)	requiredCoinForNextLevel = comboBonusRequirement[2];
		if(_StarSegmentLevel >= 2)	requiredCoinForNextLevel = comboBonusRequirement[3];
		
		coinSliderBarEffTimeRemain = 0.5f;
		
		// Listeners learn the new threshold only when the level has changed since the previous
		// pickup; level 3 keeps reporting comboBonusRequirement[3].
		if(_lastStarSegmentLevel != _StarSegmentLevel)
		{
			if ( OnComboBonusRequirementChanged != null )
			{
				OnComboBonusRequirementChanged((_StarSegmentLevel > 2? comboBonusRequirement[3] : comboBonusRequirement[(_StarSegmentLevel + 1)] ));
			}
		}
		_lastStarSegmentLevel = _StarSegmentLevel;
				
		if ( OnCoinsToNextStarSegmentChanged != null )
		{
			OnCoinsToNextStarSegmentChanged(_CoinsToNextStarSegment);
		}
	}
	
	/// <summary>
	/// Plays the feedback for reaching the current star level. It spawns that level's effect under
	/// tran_StarUpgrade and shows the level's bonus score. The tweens are reset before Play, so a
	/// new upgrade restarts the animation even while the previous one is still running.
	/// </summary>
	private void starUpgradeEff()
	{
		if(_StarSegmentLevel <= 0)
			return;
		
		if(go_StarUpgradeEff[_StarSegmentLevel] != null)
		{
			GameObject starEffect = (GameObject)GameObject.Instantiate(go_StarUpgradeEff[_StarSegmentLevel]);
			starEffect.transform.parent = tran_StarUpgrade;
			starEffect.transform.localPosition = Vector3.zero;
		}
		
		uiLabel_ComboSoreAdd.color = Color.white;
		uiLabel_ComboSoreAdd.text = "+" + comboGetBonusScore[_StarSegmentLevel].ToString();
		tc_ComboScoreAdd.Reset();
		tt_ComboScoreAdd.Reset();
		ts_ComboScoreAdd.StopAllCoroutines();
		ts_ComboScoreAdd.Reset();
		uibt_ComboScoreAdd.Play(true);
	}
	
	/// <summary>
	/// Every power-up counts toward numPowerupsCollected, worth 25 points each in the score, and is
	/// passed to the player first; the type then decides the extra effect.
	/// </summary>
	public void powerupEvent(PowerupsController.PowerupType powerupType, Vector3 worldPos, float value)
	{
		numPowerupsCollected++;
		
		playerController.pickPowerup(powerupType);
		
		// Mega-coin bonus by upgrade level: 50 at level 1 plus 25 for each further level, up to
		// 150 at level 5. Any other level adds nothing.
		if (powerupType == PowerupsController.PowerupType.MegaCoin)
		{
			if (PowerupMagaCoin == 1) _CurrentCoins += 50;
			if (PowerupMagaCoin == 2) _CurrentCoins += 75;
			if (PowerupMagaCoin == 3) _CurrentCoins += 100;
			if (PowerupMagaCoin == 4) _CurrentCoins += 125;
			if (PowerupMagaCoin == 5) _CurrentCoins += 150;
		}
		
		// Both invisibility kinds show the same icon, and the argument to makeInvisible tells them
		// apart. resetInvi restarts the icon at full colour.
		if (powerupType == PowerupsController.PowerupType.Invisible)
		{
			playerController.makeInvisible (true);
			puInvis.gameObject.SetActive(true);
			resetInvi();
		}
		
		if (powerupType == PowerupsController.PowerupType.ShortInvisible)
		{
			playerController.makeInvisible (false);
			puInvis.gameObject.SetActive(true);
			resetInvi();
		}
		
		if (powerupType == PowerupsController.PowerupType.Boost)
		{
			playerController.startBoost ();
			puBoost.gameObject.SetActive(true);
			resetBoost ();
		}
		
		if (powerupType == PowerupsController.PowerupType.Magnet)
		{
			playerController.startMagnet ();
			puMagnet.gameObject.SetActive(true);
			resetMagnet ();
		}
		
		if (powerupType == PowerupsController.PowerupType.Stamina)
		{
			Debug.LogWarning("added stamina: " + value);
			
			// The clamp runs from the current value up to staminaPerGame, so the pickup can only
			// raise stamina: 40 plus 30 with a cap of 60 gives 60.
			float stamina = _currentStamina + value;
			
			_CurrentStamina = Mathf.Clamp(stamina, _currentStamina, GlobalSettings.GetInstance().staminaPerGame);
		}
	}
	
	/// <summary>
	/// Receives PlayerController's static PlayerEvent once initialise has subscribed.
	/// </summary>
	public void playerEvent(PlayerController.playerEventType eventType, PlayerController player)
	{
		if (eventType == PlayerController.playerEventType.Death)
		{
			// A continue is offered only when all three hold: the scene allows continues, the run
			// has used fewer than the scene's maximum, and a continue video is available.
			// Otherwise the run goes straight to the mission report.
			if(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().canContinue && _continuousTimes < GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().maxContinueTimes && MunerisController.GetInstance().HasContinueVideo())	// Can ask for continue
			{
				changeGameState(gameState.askForContinue);
			}
			else
			{
				toMissionReport();
			}
			SetGUIStates();
		}
		
		if (eventType == PlayerController.playerEventType.CellMessage)
		{
			_cellMessage = playerController.currentCell.cellMessage;
			_cellMessageFade = 1f;
		}
		
		// Distance is sampled from the player only when it reports a state change, not every
		// frame.
		if (eventType == PlayerController.playerEventType.stateChange)
		{
			_CurrentDistanceRun = playerController.distanceTravelled;
		}
		
		// A stumble resets the combo meter and star level to zero; star counts already earned are
		// kept.
		if (eventType == PlayerController.playerEventType.playerStumbled)
		{
			_CoinsToNextStarSegment = 0;
			
			_StarSegmentLevel = 0;

			numStumbles++;

			if(checkStamina)
			{
				// The penalty is a fraction of the full per-game stamina, floored at zero: with
				// 100 per game, a 0.2 penalty and 50 left, stamina becomes 30.
				_CurrentStamina = Mathf.Clamp(_CurrentStamina - GlobalSettings.GetInstance().staminaPerGame * GlobalSettings.GetInstance().staminaPenaltyOnStumble, 0, _CurrentStamina);
			}
		}
	}
	
	/// <summary>
	/// Records the old state, stores the new one and raises OnGameStateChanged with both. It does
	/// not refresh the power-up icons, which is why callers follow it with SetGUIStates.
	/// </summary>
	public void changeGameState(gameState newState)
	{
		gameState previousGameState = currentGameState;
		
		currentGameState = newState;
		
		Debug.Log("CHANGEGAMESTATE: " + currentGameState.ToString());
		
		if (OnGameStateChanged != null)
		{
			OnGameStateChanged(previousGameState, currentGameState);
		}
	}
	
	
	/// <summary>
	/// Coroutine started by TapToStart. It waits 0.2 s, spawns the opening effect and waits 0.8 s
	/// more. It then snapshots power-up levels, resets the player, the chaser and every per-run
	/// counter, switches to playing and offers utilities. Two seconds later it triggers the first
	/// road tutorial if it has not been shown.
	/// </summary>
	private IEnumerator prepareRun()
	{
		_numGamesPlayed++;
		_isPreparingRun = true;
		
		missionButton.transform.localPosition = new Vector3(-300, 115, 0);
		
		yield return new WaitForSeconds(0.2f);
			
		Instantiate(p_openingEffect, playerController.transform.position, playerController.transform.rotation);
		
		yield return new WaitForSeconds(0.8f);
			
		if (OnPrepareRun != null)
		{
			OnPrepareRun();
		}
			
		// Update settings
		UpdateSnapshotPowerups();
		
		RoadTutorialController.SaveTutorialsDone();
		
		playerController.reset();
		
		chaserController.reset();
		
		playerController.playRandomAnimation(playerController.clipsRun, -1);
		
		// Set from saved missions before play, so mission unlocks during the run add on top of it.
		_AchievedMissionCount = currentMultiplier;
		
		_CurrentCoins = 0;
		
		// Written to the field directly, so no OnGemsChanged is raised for this reset.
		_currentGems = 0;
		
		_CurrentScore = 0;
		
		_CurrentStamina = GlobalSettings.GetInstance ().staminaPerGame;
		
		_CurrentDistanceRun = 0;
		
		_NormalCoinsCollected = 0;
		
		_CoinsToNextStarSegment = 0;
		
		_StarSegmentLevel = 0;
		
		_starLevel1Count = 0;
		
		_starLevel2Count = 0;
		
		_starLevel3Count = 0;
		
		_ahead1000Visible = 0;
		_ahead2500Visible = 0;
			
		isAheadUsed = false;
		
		numResurrectUsed = 0;

		numStumbles	= 0;

		numPowerupsCollected = 0;

		_NumCoinsUsedInThisRound = 0;
		
		_isFadingInMusic = false;
		_isFadingOutMusic = false;
		
		_numOfThemePerGame = 0;
		
		_numOfRunPerSession++;
		
		uiLabel_ComboSoreAdd.text = string.Empty;
		
		// The state becomes playing only after the counters are reset, so UpdateScore never scores
		// with the previous run's values.
		changeGameState(gameState.playing);
				
		SetGUIStates();

		resetMagnet();
		resetInvi();
		resetBoost();
		
		puBoost.gameObject.SetActive(false);
		puInvis.gameObject.SetActive(false);
		puMagnet.gameObject.SetActive(false);
		
		// Parks every fly-off coin off screen, so none shows until a pickup reuses it.
		for (int c = 0; c < flyOffCoins.Count; c++)
		{
			flyOffCoins[c].transform.localPosition = new Vector3(50, 750, 1);
		}
		
		setupUtils();
		
		Debug.Log("ispreparerun false");
		_isPreparingRun = false;
		
		// Characters with the magnet skill show the magnet icon from the start.
		if(playerController.skill == PlayerSkill.Magnet)
		{
			puMagnet.gameObject.SetActive(true);
		}
		
		yield return new WaitForSeconds(2);
		RoadTutorialController.TriggerTutorialIfNotShownYet(0, RoadCell.cellDirection.north);
	}
	
	/// <summary>
	/// While set, checkBackBtnClicked ignores the back key entirely.
	/// </summary>
	public	bool	blockBackBtn		= false;
	
	/// <summary>
	/// Central dispatcher for menu buttons and internal transitions; many cases call guiEvent again
	/// to chain screens. Every call, chained ones included, is dropped while a popup is open or an
	/// ad is showing.
	/// </summary>
	public void guiEvent(GuiEvents.GuiEventType guiEventType)
	{
		
		Debug.Log("GAME: GuiEvents Call : " + guiEventType.ToString());
		
		if(MenuController.GetInstance()._isPopUp == true)
		{
			return;
		}
		
		if ( MunerisController.GetInstance().isShowingAD == true )
		{
			return;
		}
		
		switch(guiEventType)
		{
		case GuiEvents.GuiEventType.GooglePlusScore:
			// display leaderboard
			if (PlayGameServices.isSignedIn())
			{				
				PlayGameServices.showLeaderboard ( GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().scoreLeaderboardID, GPGLeaderboardTimeScope.AllTime );
			}
			else
			{
				PlayGameServices.authenticate ();
			}
			break;
			
			
		case GuiEvents.GuiEventType.ChangeCamera:
			// Mathf.Repeat over 2 toggles between the first two camera modes: 0 becomes 1 and 1
			// becomes 0.
			CameraController.gameCameraMode = (CameraController.GameCameraMode)((int)Mathf.Repeat((int)CameraController.gameCameraMode + 1, 2));
			break;
			
		case GuiEvents.GuiEventType.FreeGift:
			
			freeGiftButton.SetActive(false);
			
			// freeGiftCount has already been advanced by the mission report. Mode 1 credits the
			// run's coins a second time and shows double; mode 3 credits them twice more and shows
			// triple. Example with 40 coins in mode 1: updateStats already added 40, this adds 40
			// more, and the display reads 80. Modes 0 and 2 give nothing.
			int btnMode = freeGiftCount % 4;
			
			switch(btnMode)
			{
				case 1:
					PlayerData.currency += _CurrentCoins;
					_CurrentCoins *= 2;
				break;
				
				case 3:
					PlayerData.currency += _CurrentCoins * 2;
					_CurrentCoins *= 3;
				break;
				
				default:
					break;
					
			}			
			
			break;
			
		case GuiEvents.GuiEventType.WinPrize:
			guiEvent(GuiEvents.GuiEventType.DailyBonus);
			break;
		
		// The daily-bonus draw opens only when the win-prize purchase succeeds; under the
		// Multiplier lottery the lucky-draw button is then hidden.
		case GuiEvents.GuiEventType.ConfirmWinPrize:
		
			if(PurchaseController.GetInstance().tryBuyWinPrize())
			{
				OnDailyBonusOpenButtonPressed();
				
				if(DailyBonusController.GetInstance().DrawingMethod == DailyBonusController.LotteryType.Multiplier)		// Multiplier Method
				{
					luckyDrawButton.SetActive(false);
				}
			}
				
			break;
			
		case GuiEvents.GuiEventType.EarnCoins:
			
			bool showVideo = false;
			
			if(MunerisController.GetInstance().HasCoinsVideo())
			{
				showVideo = true;
			}
			else
			{
				showVideo = false;
			}
			
			if(showVideo)
			{
				MunerisController.GetInstance().EarnCoinsByVideo();
				FlurryController.LogEvent("Earn Coins Ad Shown");
			}
			
			break;
			
		// The add-energy view opens only when energy is below 5, with the panel variant matching
		// video availability.
		case GuiEvents.GuiEventType.AddEnergy:
			
			Debug.Log("GAME: currentGameState = " + currentGameState.ToString());
			
			if(PlayerData.energy < 5)
			{
			
				if(MunerisController.GetInstance().HasEnergyVideo())
				{
					NotEnoughEnergySet_hasVideo.SetActive(true);
					NotEnoughEnergySet_noVideo.SetActive(false);
				}
				else
				{
					NotEnoughEnergySet_hasVideo.SetActive(false);
					NotEnoughEnergySet_noVideo.SetActive(true);
				}
				
				MenuController.GetInstance().AddView(UIViewType.AddEnergy);
				
			}
			
			break;
			
		
		// Goes to the main menu first, which rebuilds the character, and then to the game-over
		// state.
		case GuiEvents.GuiEventType.Restart:
			FlurryController.LogEvent("@ Restart Game");
			guiEvent(GuiEvents.GuiEventType.MainMenu);
			guiEvent(GuiEvents.GuiEventType.GameOver);
			break;
			
			
		// Starting a run. It refuses during a blocking ad and checks and spends energy when
		// required. prepareRun starts only if none is already running, so repeated taps cannot
		// stack runs. The continue count is cleared and the state stays opening until prepareRun
		// switches to playing.
		case GuiEvents.GuiEventType.TapToStart:
			
			if(HardcodeAdController.isAdBlocking)
			{
				return;
			}
			
			// Check Snack or Energy before start
			if(checkEnergy)
			{
				// With no energy, the add-energy view opens and the start is abandoned.
				if(PlayerData.energy <= 0)	// Lack of Snack
				{
					MenuController.GetInstance().AddView(UIViewType.AddEnergy);
					break;
				}
				
				guiEvent(GuiEvents.GuiEventType.RemoveView);
				EnergyController.GetInstance().consumeEnergy();	// Consume Enery
			}
			
			FlurryController.LogEvent("Run Start");
			FlurryController.LogEvent("Run With Character", "Character", PlayerData.currentCharacter.ToString());
			FlurryController.LogEvent("@ Start Game");
			Debug.Log("tap start");
			if (!_isPreparingRun)
			{
				Debug.Log("game start");
				
				playerController.playAnimation("active_0");
				chaserController.animation.CrossFade("active_0");
				
				// Event
				if(OnGameStarted != null)
					OnGameStarted();
				
				// start game
				StartCoroutine (prepareRun());
			}
			
			_continuousTimes = 0;
			
			isRestartingGame = false;
			
			changeGameState(gameState.opening);
			
			SetGUIStates();
			
			break;
			
		case GuiEvents.GuiEventType.Continue:
			clickedContinue();
			
			break;
		
		case GuiEvents.GuiEventType.MissionReport:
			{
				
				toMissionReport();
				
			}
			
			break;
			
		// From game over, this restarts with the current character. Otherwise the character
		// selected in the shop becomes current only if it is unlocked or its purchase succeeds,
		// and a run then starts; a failed purchase leaves the shop open.
		case GuiEvents.GuiEventType.CharStoreToStart:
			FlurryController.LogEvent("@ Char Store to Game");
			
			if(GameController.GetCurrentGameState() == GameController.gameState.gameOver)
			{
				guiEvent(GuiEvents.GuiEventType.MainMenu);
				guiEvent(GuiEvents.GuiEventType.TapToStart);
			}
			
			else 
			{
				
				if(PlayerData.getCharacterUnlocked(CharacterShopController.GetInstance().getCurrentPlayerCharacters()))
				{
					FlurryController.LogEvent("@ Char Store Back Page Btn");
					CharacterShopController.GetInstance().enableShop(false);
					PlayerData.currentCharacter = CharacterShopController.GetInstance().getCurrentPlayerCharacters();
					guiEvent(GuiEvents.GuiEventType.MainMenu);
					guiEvent(GuiEvents.GuiEventType.TapToStart);
				}
				
				else
				{
					if(PurchaseController.GetInstance().purchaseCharacter(CharacterShopController.GetInstance().getCurrentPlayerCharacters()))
					{
						FlurryController.LogEvent("@ Char Store Back Page Btn");
						CharacterShopController.GetInstance().enableShop(false);
						PlayerData.currentCharacter = CharacterShopController.GetInstance().getCurrentPlayerCharacters();
						guiEvent(GuiEvents.GuiEventType.MainMenu);
						guiEvent(GuiEvents.GuiEventType.TapToStart);
					}
			    }
				
			}
			
			break;
			
		// Rebuilds the player character, so a character picked in the shop appears on the home
		// screen. Stats are saved here only when a run is abandoned from the pause menu and
		// saveStatsAtQuit is set, and that check must run before the state changes to startMenu.
		case GuiEvents.GuiEventType.MainMenu:
			
			createCharacter ();
			playerController.reset ();
			chaserController.reset ();
			chaserController.animation.Stop ();
			chaserController.animation.CrossFade ("standby_0");
			
			FlurryController.LogEvent("@ Title Screen");
			
			if(GlobalSettings.GetInstance().saveStatsAtQuit && GetCurrentGameState() == GameController.gameState.pauseMenu)
			{
				updateStats();
			}
			
			changeGameState(gameState.startMenu);
			
			SetGUIStates();
			
			break;
		case GuiEvents.GuiEventType.Pause:
			
			FlurryController.LogEvent("@ Pause Game");
			
			// A dying or dead player cannot be paused.
			if ( playerController.currentAction != PlayerController.playerAction.dying && playerController.currentAction != PlayerController.playerAction.dead)
			{
				changeGameState(gameState.pauseMenu);
				SetGUIStates();
				
			}
			break;
			
		case GuiEvents.GuiEventType.Resume:
			
			FlurryController.LogEvent("@ Resume Game");
			changeGameState(gameState.playing);
			SetGUIStates();
			
			break;
			
		case GuiEvents.GuiEventType.Unpause:
			changeGameState(gameState.playing);
			SetGUIStates();
			break;
			
		case GuiEvents.GuiEventType.Options:
			FlurryController.LogEvent("@ To Options Page");
			changeGameState(gameState.options);
			SetGUIStates();
			break;
			
		case GuiEvents.GuiEventType.Mission:
			
			FlurryController.LogEvent("@ To Mission Page");

			// On the google platform, a signed-in player is sent to the Play Games achievements;
			// every other case opens the in-game missions page.
			if(AppConfigController.GetCurrentAppConfig().platform == Platform.google)
			{
				if(PlayGameServices.isSignedIn ())
				{
					GoogleGameController.GetInstance().clickedBtn(GoogleGameBtnType.Achievement);
				}
				else
				{
					changeGameState(gameState.missions);
					SetGUIStates();
				}
			}
			else if(AppConfigController.GetCurrentAppConfig().platform == Platform.microsoft)
			{
				if(AppConfigController.GetCurrentAppConfig().platform == Platform.microsoft)
				{
					changeGameState(gameState.missions);
					SetGUIStates();
				}
				else
				{
					changeGameState(gameState.missions);
					SetGUIStates();
				}
			}
			else
			{
				changeGameState(gameState.missions);
				SetGUIStates();
			}

			
			
			break;
			
		case GuiEvents.GuiEventType.Privacy:
			FlurryController.LogEvent("@ Privacy Link");
			Application.OpenURL(AppConfigController.GetCurrentAppConfig().privacyPolicyLink);
			
			break;
			
		case GuiEvents.GuiEventType.Store:
			
			FlurryController.LogEvent("@ To Store");
			
			// A video ad is requested when the store is opened from anywhere other than the home
			// page, which is detected by the absence of an object tagged homePage.
			if(GameObject.FindGameObjectWithTag("homePage") == null)
			{
				Debug.Log("heyzap video shown");
				HeyzapController.ShowVideo();
			}
			
			changeGameState(gameState.store);
			SetGUIStates();
			
			break;
			
		// Records where the purchase screen was opened from, skipping duplicates and the
		// not-enough states, so ToPreviousState can return there.
		case GuiEvents.GuiEventType.IAP:
			
			if(_previousIAPRoutineState.Contains(GameController.GetCurrentGameState()) == false)
			{
				if(GameController.GetCurrentGameState() != GameController.gameState.notEnoughCoins && GameController.GetCurrentGameState() != GameController.gameState.notEnoughGems)
				{
					_previousIAPRoutineState.Add(GameController.GetCurrentGameState());
				}
			}
			
			if(GameController.GetCurrentGameState() == GameController.gameState.characterStore)
			{
				if(OnInPurchaseDialogFromCharStore != null)
				{
					OnInPurchaseDialogFromCharStore();
				}
			}
			
			FlurryController.LogEvent("@ To In App Purchase");
			changeGameState(gameState.IAP);
			SetGUIStates();

			break;
			
		case GuiEvents.GuiEventType.GameOver:
			
			FlurryController.LogEvent("@ Game Over Page");
			isRestartingGame = true;
			changeGameState(gameState.gameOver);
			SetGUIStates();
			
			break;
			
		case GuiEvents.GuiEventType.Stats:
			
			FlurryController.LogEvent("@ To Stats Page");
			changeGameState(gameState.stats);
			SetGUIStates();
			
			break;
			
		case GuiEvents.GuiEventType.PostScoreFB:
			
			FlurryController.LogEvent("@ Share Score in FaceBook");
			Debug.Log("Share Score in FaceBook");
			
			break;
				
		case GuiEvents.GuiEventType.CharacterStore:
			
			FlurryController.LogEvent("@ To Char Store");
			changeGameState(gameState.characterStore);
			SetGUIStates();
			
			break;
			
	case GuiEvents.GuiEventType.LeaderBoard:
			FlurryController.LogEvent("@ To Leaderboard");
			changeGameState(gameState.leaderboard);
			SetGUIStates();
			break;
			
		
		case GuiEvents.GuiEventType.Ranking:

			if(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().canGooglePlayServices == true)
			{
				GoogleGameController.GetInstance().clickedBtn(GoogleGameBtnType.LeaderBoard);
			}
			else if(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().hasAmazonGameCircle == true)
			{
				GameCircleController.GetInstance().ShowLeaderboard();
			}
			else if(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().hasFacebook == true)
			{
				FlurryController.LogEvent("@ To Facebook Rank List");
				changeGameState(gameState.facebookList);
				SetGUIStates();
			}

			break;
			
		case GuiEvents.GuiEventType.FBRanking:
			
			changeGameState(gameState.facebookList);
			SetGUIStates();
			
			break;
		
		// Returns to the most recently recorded origin of the purchase screen and removes that
		// entry. It reads the last entry, so the IAP event must have recorded one first. Origins
		// other than the four handled here stay in the list and nothing happens.
		case GuiEvents.GuiEventType.ToPreviousState:
			
			if(_previousIAPRoutineState[_previousIAPRoutineState.Count - 1] == gameState.startMenu)
			{
				FlurryController.LogEvent("@ IAP Back Title Screen");
				guiEvent(GuiEvents.GuiEventType.MainMenu);
				
				_previousIAPRoutineState.RemoveAt(Mathf.Max(_previousIAPRoutineState.Count - 1, 0));
			}
			
			else if(_previousIAPRoutineState[_previousIAPRoutineState.Count - 1] == gameState.store)
			{
				FlurryController.LogEvent("@ IAP Back Store");
				guiEvent(GuiEvents.GuiEventType.Store);
				
				_previousIAPRoutineState.RemoveAt(Mathf.Max(_previousIAPRoutineState.Count - 1, 0));
			}
			
			else if(_previousIAPRoutineState[_previousIAPRoutineState.Count - 1] == gameState.characterStore)
			{
				FlurryController.LogEvent("@ IAP Back Char Store");
				guiEvent(GuiEvents.GuiEventType.CharacterStore);
				
				_previousIAPRoutineState.RemoveAt(Mathf.Max(_previousIAPRoutineState.Count - 1, 0));
			}
			
			else if(_previousIAPRoutineState[_previousIAPRoutineState.Count - 1] == gameState.gameOver)
			{
				FlurryController.LogEvent("@ IAP Back Game Over");
				guiEvent(GuiEvents.GuiEventType.GameOver);
				
				_previousIAPRoutineState.RemoveAt(Mathf.Max(_previousIAPRoutineState.Count - 1, 0));
			}
			break;
			
		case GuiEvents.GuiEventType.DailyBonus:
			FlurryController.LogEvent("@ To Daily Bonus Page");
			changeGameState(gameState.dailyBonus);
			SetGUIStates();
			break;
		
		// Both back-to-menu cases clear the restart flag before going to the main menu.
		case GuiEvents.GuiEventType.BackMenuFromCharacterStore:
			
			if(isRestartingGame)
			{
				isRestartingGame = false;
			}
						
			guiEvent(GuiEvents.GuiEventType.MainMenu);

			FlurryController.LogEvent("@ Back Title Screen From Char Store");
							
			break;
		
		case GuiEvents.GuiEventType.BackMenuFromGameOver:
			
			if(isRestartingGame)
			{
				isRestartingGame = false;
			}
			
			guiEvent(GuiEvents.GuiEventType.MainMenu);
			
			FlurryController.LogEvent("@ Back Title Screen From Game Over Page");
			
			break;
						
		case GuiEvents.GuiEventType.LikeFacebook:
			Application.OpenURL(AppConfigController.GetCurrentAppConfig().facebookPageLink);
			break;
			
		case GuiEvents.GuiEventType.Referral:
			MenuController.GetInstance().AddView(UIViewType.Referral);
			break;
			
		case GuiEvents.GuiEventType.RemoveView:
			MenuController.GetInstance().PopView();
			break;
			
		// Swaps the top view for the purchase view.
		case GuiEvents.GuiEventType.IAPPopup:
			MenuController.GetInstance().PopView();
			MenuController.GetInstance().AddView(UIViewType.IAP);		
		break;
		
		// Closes the purchase view if it is on top; otherwise it returns to the state recorded
		// when the purchase screen opened.
		case GuiEvents.GuiEventType.IAPPop:
			if(MenuController.GetInstance().GetTopView() == UIViewType.IAP)
			{
				guiEvent(GuiEvents.GuiEventType.RemoveView);
			}
			else
			{
				guiEvent(GuiEvents.GuiEventType.ToPreviousState);
			}
		break;
			
		// A tap on the idle character plays an alternate idle animation on the home screen or a
		// random idle in the character store.
		case GuiEvents.GuiEventType.Poke:
			
			if(GameController.GetCurrentGameState () == GameController.gameState.startMenu)
			{
				CageController.GetInstance().playIdleAlternate();
			}			
			else if(GameController.GetCurrentGameState () == GameController.gameState.characterStore)
			{
				CharacterShopController.GetInstance().playCharacterRandomIdle();
			}
			
			break;
			
		case GuiEvents.GuiEventType.RestorePuppy:
			if(GameController.GetCurrentGameState () == GameController.gameState.options)
			{
			}
		break;
		
		default:
			
			break;
		
			
		}
		
	}
	
	private void loginSucceededEvent()
	{
		if(GameController.GetCurrentGameState () == GameController.gameState.gameOver)
		{
			shareScoreToFB();
		}
	}
	
	private void shareScoreToFB()
	{
	}
	
	
	
	/// <summary>
	/// Syncs the power-up icons and their colour tweens with the player's active flags, and the
	/// resurrect button with the item stock. It then logs the current state as an analytics event.
	/// It is called after nearly every state change.
	/// </summary>
	private void SetGUIStates()
	{
		// Unity's bool conversion is false for a destroyed object as well as for null, so the icon
		// sync is skipped while no live character exists.
		if(playerController)
		{
			puMagnet.transform.gameObject.SetActive(playerController.magnetActive);
			puInvis.transform.gameObject.SetActive(playerController.isInvisible);
			puBoost.transform.gameObject.SetActive(playerController.isBoosting);

			tc_Magnet.enabled = playerController.magnetActive;
			tc_Invis.enabled = playerController.isInvisible;
			tc_Boost.enabled = playerController.isBoosting;
			
			if ( OnResurrectVisible != null )
			{
				OnResurrectVisible(PlayerData.utilsResurrect > 0);
			}
		}
		
		FlurryController.LogEvent("@ " + currentGameState);
	}
	
	/// <summary>
	/// Folds the finished run into saved data: one more game, coins and gems added to the wallet
	/// and totals, and records for coins, score, distance and multiplier. It credits coins each
	/// time it runs, so each run end must call it only once.
	/// </summary>
	private void updateStats()
	{
		PlayerData.totalGames = PlayerData.totalGames + 1;

		PlayerData.currency += _CurrentCoins;
		PlayerData.totalCoins += _CurrentCoins;
		
		PlayerData.gems += _currentGems;

		if(_CurrentCoins > PlayerData.mostCoins)
		{
			PlayerData.mostCoins = _CurrentCoins;
		}
		
		// A new high score shows the highlight star and raises OnNewHighscore; otherwise the star
		// is hidden so an earlier run's highlight does not stay on.
		if (_CurrentScore > PlayerData.highestScore)
		{
			if(reachHighestScoreStar)
			{
				reachHighestScoreStar.SetActive(true);
			}
			
			PlayerData.highestScore = _CurrentScore;

			if ( OnNewHighscore != null )
			{
				OnNewHighscore(_CurrentScore);
			}
		}
		else
		{
			if(reachHighestScoreStar)
			{
				reachHighestScoreStar.SetActive(false);
			}
		}
		
		if (_CurrentDistanceRun > PlayerData.longestRun)
		{
			PlayerData.longestRun = _CurrentDistanceRun;
		}
		
		PlayerData.totalDistance = PlayerData.totalDistance + _CurrentDistanceRun;
		
		
		PlayerData.lastRun = _CurrentDistanceRun;
		
		if (_AchievedMissionCount > PlayerData.highestMultiplier)
		{
			PlayerData.highestMultiplier = _AchievedMissionCount;
		}
	}
	
	/// <summary>
	/// Picks a death caption for the player's death reason using a random roll; reasons without
	/// their own list fall through to the generic key.
	/// </summary>
	string getDeathReasonDescriptionKey()
	{		
		int randomDeathMsg = UnityEngine.Random.Range (1, 4);
		
		switch(playerController.deathReason)
		{
		case PlayerController.playerCollisionResult.hitBomb:
			if(randomDeathMsg == 1) return "Bang! and the bird is gone.";
			if(randomDeathMsg == 2) return "My legs! I can't feel my legs!";
			if(randomDeathMsg == 3) return "Ouch.";
			if(randomDeathMsg == 4) return "Jump or lean to avoid bombs!";
			break;
			
		case PlayerController.playerCollisionResult.noDuck:
			if (randomDeathMsg == 1) return "gameover_noDuck_1";
			if (randomDeathMsg == 2) return "gameover_noDuck_2";
			if (randomDeathMsg == 3) return "gameover_noDuck_3";
			if (randomDeathMsg == 4) return "gameover_noDuck_4";
			break;
		case PlayerController.playerCollisionResult.noJumpGap:
			if (randomDeathMsg == 1) return "gameover_noJumpGap_1";
			if (randomDeathMsg == 2) return "gameover_noJumpGap_2";
			if (randomDeathMsg == 3) return "gameover_noJumpGap_3";
			if (randomDeathMsg == 4) return "gameover_noJumpGap_4";
			break;
		case PlayerController.playerCollisionResult.noJumpGapAlmost:
			if (randomDeathMsg == 1) return "gameover_noJumpGapAlmost_1";
			if (randomDeathMsg == 2) return "gameover_noJumpGapAlmost_2";
			if (randomDeathMsg == 3) return "gameover_noJumpGapAlmost_3";
			if (randomDeathMsg == 4) return "gameover_noJumpGapAlmost_4";
			break;
		case PlayerController.playerCollisionResult.noJumpObstacle:
			if (randomDeathMsg == 1) return "gameover_noJumpObstacle_1";
			if (randomDeathMsg == 2) return "gameover_noJumpObstacle_2";
			if (randomDeathMsg == 3) return "gameover_noJumpObstacle_3";
			if (randomDeathMsg == 4) return "gameover_noJumpObstacle_4";
			break;
		case PlayerController.playerCollisionResult.noLean:
			if (randomDeathMsg == 1) return "gameover_noLean_1";
			if (randomDeathMsg == 2) return "gameover_noLean_2";
			if (randomDeathMsg == 3) return "gameover_noLean_3";
			if (randomDeathMsg == 4) return "gameover_noLean_4";
			break;
		case PlayerController.playerCollisionResult.noTurn:
			if (randomDeathMsg == 1) return "gameover_noTurn_1";
			if (randomDeathMsg == 2) return "gameover_noTurn_2";
			if (randomDeathMsg == 3) return "gameover_noTurn_3";
			if (randomDeathMsg == 4) return "gameover_noTurn_4";
			break;
		}
		return "gameover_generic_1";
	}
	
	/// <summary>
	/// Integer Random.Range excludes its upper bound, so rnd is 0 or 1 and one of the two game-over
	/// pictures is always chosen.
	/// </summary>
	void getRandomDeathPic()
	{
		
		int rnd		=	UnityEngine.Random.Range(0, 2);
		
		if(rnd == 0)
		{
			gameOverDeathPic.spriteName = "UI_gameover_pic_19_color";
			gameOverDeathPic.MakePixelPerfect();
		}
		else if(rnd == 1)
		{
			gameOverDeathPic.spriteName = "UI_gameover_pic_20_color";
			gameOverDeathPic.MakePixelPerfect();
		}
		
		
	}
	
	/// <summary>
	/// Subscribes handlers to other controllers' static events. It is called from Awake, and
	/// removeListener detaches them in OnDestroy.
	/// </summary>
	void addListener()
	{
		PurchaseController.OnMoneyReceived += onIAPMoneyReceived;
		PurchaseController.OnGemReceived += onIAPGemReceived;
		
		RoadController.OnThemeChangeCompleted += onThemeChangeCompleted;
		
		DailyBonusController.OnFinishGetBonusGift += onFinishGetBonusGift;
		
		
		PurchaseController.OnPurchasedCharNotEnoughCoins += onPurchaseCharNotEnoughCoins;
		PurchaseController.OnPurchaseUpgradeNotEnoughCoins += onPurchaseUpgradeNotEnoughCoins;
		PurchaseController.OnPurchaseStoreNotEnoughCoins += onPurchaseStoreNotEnoughCoins;
		PurchaseController.OnPurchasePowerUpNotEnoughCoins += onPurchasePowerUpNotEnoughCoins;
		PurchaseController.OnPurchaseUpgradeNotEnoughGems += onPurchaseNotEnoughGems;
		PurchaseController.OnPurchaseStoreNotEnoughGems += onPurchaseNotEnoughGems;
		PurchaseController.OnPurchasePowerUpNotEnoughGems += onPurchaseNotEnoughGems;
		PurchaseController.OnPurchasedCharNotEnoughGems += onPurchaseNotEnoughGems;
		
		EtceteraAndroidManager.askForReviewDontAskAgainEvent += androidAskForReviewDontAskAgain;
		EtceteraAndroidManager.askForReviewRemindMeLaterEvent += androidAskForReviewRemindLater;
		EtceteraAndroidManager.askForReviewWillOpenMarketEvent += androidAskForReviewOpenMarket;
				
		MissionsController.OnMissionUnlocked += unlockMission;
		
		CoinController.CoinEvent += coinEvent;
		PowerupsController.PowerupEvent += powerupEvent;
		
		DialogController.OnDialogClicked += onDialogClicked;

		PuppyRestoreController.OnPuppiesRestored += onPuppiesRestored;
	}
	
	/// <summary>
	/// The native alert callback is attached only while the component is enabled.
	/// </summary>
	void OnEnable()
	{
		EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClickedEvent;
	}

	void OnDisable()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClickedEvent;
	}
	
	void removeListener()
	{		
		PurchaseController.OnMoneyReceived -= onIAPMoneyReceived;
		PurchaseController.OnGemReceived -= onIAPGemReceived;
		
		RoadController.OnThemeChangeCompleted -= onThemeChangeCompleted;
		
		DailyBonusController.OnFinishGetBonusGift -= onFinishGetBonusGift;
		
		
		PurchaseController.OnPurchasedCharNotEnoughCoins -= onPurchaseCharNotEnoughCoins;
		PurchaseController.OnPurchaseUpgradeNotEnoughCoins -= onPurchaseUpgradeNotEnoughCoins;
		PurchaseController.OnPurchaseStoreNotEnoughCoins -= onPurchaseStoreNotEnoughCoins;
		PurchaseController.OnPurchasePowerUpNotEnoughCoins -= onPurchasePowerUpNotEnoughCoins;
		PurchaseController.OnPurchaseUpgradeNotEnoughGems -= onPurchaseNotEnoughGems;
		PurchaseController.OnPurchaseStoreNotEnoughGems -= onPurchaseNotEnoughGems;
		PurchaseController.OnPurchasePowerUpNotEnoughGems -= onPurchaseNotEnoughGems;
		PurchaseController.OnPurchasedCharNotEnoughGems -= onPurchaseNotEnoughGems;

		EtceteraAndroidManager.askForReviewDontAskAgainEvent -= androidAskForReviewDontAskAgain;
		EtceteraAndroidManager.askForReviewRemindMeLaterEvent -= androidAskForReviewRemindLater;
		EtceteraAndroidManager.askForReviewWillOpenMarketEvent -= androidAskForReviewOpenMarket;
		
		
		MissionsController.OnMissionUnlocked -= unlockMission;
		
		CoinController.CoinEvent -= coinEvent;
		PowerupsController.PowerupEvent -= powerupEvent;
		
		DialogController.OnDialogClicked -= onDialogClicked;

		PuppyRestoreController.OnPuppiesRestored -= onPuppiesRestored;
		
		PlayerController.PlayerEvent -= playerEvent;
	}
	
	private void onPuppiesRestored()
	{
		restore_btn.SetActive(false);
	}
	
	/// <summary>
	/// At the end of each theme change, the per-theme pickup count is published as
	/// numCoinsUsedLastRound and restarted. The field is written directly, so
	/// OnNumCoinsUsedInThisRoundChanged is not raised for this reset.
	/// </summary>
	private void onThemeChangeCompleted(RoadTheme theme)
	{
		_nextThemeName = theme.themeName;
		
		_numOfThemePerGame++;
		
		numCoinsUsedLastRound = _numCoinsUsedInThisRound;
		
		_numCoinsUsedInThisRound = 0;
	}
	
	/// <summary>
	/// After a daily-bonus gift, the game returns to the main menu.
	/// </summary>
	private void onFinishGetBonusGift()
	{
		guiEvent(GuiEvents.GuiEventType.MainMenu);
	}
	
	private void onPurchaseCharNotEnoughCoins()
	{
		showNotEnoughCoins();
	}
	
	private void onPurchaseUpgradeNotEnoughCoins()
	{
		showNotEnoughCoins();
	}
	
	private void onPurchaseStoreNotEnoughCoins()
	{
		showNotEnoughCoins();
	}
	
	private void onPurchasePowerUpNotEnoughCoins()
	{
		showNotEnoughCoins();
	}
	
	private void onPurchaseNotEnoughGems()
	{
		showNotEnoughGems();
	}

	/// <summary>
	/// Tells listeners the state in which the shortfall happened, then stacks the not-enough view
	/// on the menu.
	/// </summary>
	private void showNotEnoughCoins()
	{
		if(OnInPurchaseDialog != null)
		{
			OnInPurchaseDialog(GameController.GetCurrentGameState());
		}

		MenuController.GetInstance().AddView(UIViewType.NotEnoughCoins);
	}
	
	private void showNotEnoughGems()
	{
		if(OnInPurchaseDialog != null)
		{
			OnInPurchaseDialog(GameController.GetCurrentGameState());
		}

		MenuController.GetInstance().AddView(UIViewType.NotEnoughGems);
	}
	
	/// <summary>
	/// Static shortcuts through _Instance; they rely on Awake having already run on a
	/// GameController.
	/// </summary>
	public static gameState GetCurrentGameState()
	{
		return _Instance.currentGameState;
	}
	
	public static GameController  GetInstance()
	{
		return  _Instance;
	}
	
	/// <summary>
	/// Turns the icon's colour tween on once; the matching reset method restores full colour and
	/// turns the tween off.
	/// </summary>
	public void countDownMagnet()
	{
		if(!tc_Magnet.enabled)
			tc_Magnet.enabled = true;
	}
	
	public void countDownInvi()
	{
		if(!tc_Invis.enabled)
			tc_Invis.enabled = true;
	}
	
	public void countDownBoost()
	{
		if(!tc_Boost.enabled)
			tc_Boost.enabled = true;
	}
	
	public void resetMagnet()
	{
		this.puMagnet.color = Color.white;
		tc_Magnet.enabled = false;
	}
	
	public void resetInvi()
	{		
		this.puInvis.color = Color.white;
		tc_Invis.enabled = false;
	}
	
	public void resetBoost()
	{
		this.puBoost.color = Color.white;
		tc_Boost.enabled = false;
	}
	
	
	/// <summary>
	/// Buckets the run's score into fixed text ranges for analytics, where the first bound the
	/// score falls below decides the bucket; for example, 4200 reports as 3000 - 4999. Products
	/// such as 500 * 1000 stay well inside int range.
	/// </summary>
	string getScoreRate()
	{
		if(_CurrentScore < 1000)
		{
			return "0 - 999";
		}
		else if(_CurrentScore < 3 * 1000)
		{
			return "1000 - 2999";
		}
		else if(_CurrentScore < 5 * 1000)
		{
			return "3000 - 4999";
		}
		else if(_CurrentScore < 10 * 1000)
		{
			return "5000 - 9999";
		}
		else if(_CurrentScore < 20 * 1000)
		{
			return "10000 - 19999";
		}
		else if(_CurrentScore < 35 * 1000)
		{
			return "20000 - 34999";
		}
		else if(_CurrentScore < 50 * 1000)
		{
			return "35000 - 49999";
		}
		else if(_CurrentScore < 75 * 1000)
		{
			return "50000 - 74999";
		}
		else if(_CurrentScore < 100 * 1000)
		{
			return "75000 - 99999";
		}
		else if(_CurrentScore < 150 * 1000)
		{
			return "100000 - 149999";
		}
		else if(_CurrentScore < 200 * 1000)
		{
			return "150000 - 199999";
		}
		else if(_CurrentScore < 300 * 1000)
		{
			return "200000 - 299999";
		}
		else if(_CurrentScore < 500 * 1000)
		{
			return "300000 - 499999";
		}
		else if(_CurrentScore < 650 * 1000)
		{
			return "500000 - 649999";
		}
		else if(_CurrentScore < 800 * 1000)
		{
			return "650000 - 799999";
		}
		else if(_CurrentScore < 1000 * 1000)
		{
			return "800000 - 999999";
		}
		else if(_CurrentScore < 1200 * 1000)
		{
			return "1000000 - 1199999";
		}
		else if(_CurrentScore < 1500 * 1000)
		{
			return "1200000 - 1499999";
		}
		else if(_CurrentScore < 2000 * 1000)
		{
			return "1500000 - 1999999";
		}
		else if(_CurrentScore < 3000 * 1000)
		{
			return "2000000 - 2999999";
		}
		else if(_CurrentScore < 5000 * 1000)
		{
			return "3000000 - 4999999";
		}
		else if(_CurrentScore < 7500 * 1000)
		{
			return "5000000 - 7499999";
		}
		else if(_CurrentScore < 10000 * 1000)
		{
			return "7500000 - 9999999";
		}
		else if(_CurrentScore < 15000 * 1000)
		{
			return "10000000 - 14999999";
		}
		else if(_CurrentScore < 20000 * 1000)
		{
			return "15000000 - 19999999";
		}
		else if(_CurrentScore < 30000 * 1000)
		{
			return "20000000 - 29999999";
		}
		else if(_CurrentScore < 50000 * 1000)
		{
			return "30000000 - 49999999";
		}
		else if(_CurrentScore < 75000 * 1000)
		{
			return "50000000 - 74999999";
		}
		else if(_CurrentScore < 100000 * 1000)
		{
			return "75000000 - 99999999";
		}
		else if(_CurrentScore < 250000 * 1000)
		{
			return "100000000 - 249999999";
		}
		else if(_CurrentScore < 500000 * 1000)
		{
			return "250000000 - 499999999";
		}
		else
		{
			return "500000000+";
		}
	}
	
	/// <summary>
	/// Coin buckets for analytics. Zero has its own bucket, so 1 to 49 coins report in the second
	/// one; 640 coins report as 500 - 749.
	/// </summary>
	string getCoinRate()
	{
		if(_CurrentCoins == 0)
		{
			return "0";
		}
		else if(_CurrentCoins < 50)
		{
			return "0 - 49";
		}
		else if(_CurrentCoins < 100)
		{
			return "50 - 99";
		}
		else if(_CurrentCoins < 150)
		{
			return "100 - 149";
		}
		else if(_CurrentCoins < 200)
		{
			return "150 - 199";
		}
		else if(_CurrentCoins < 300)
		{
			return "200 - 299";
		}
		else if(_CurrentCoins < 500)
		{
			return "300 - 499";
		}
		else if(_CurrentCoins < 750)
		{
			return "500 - 749";
		}
		else if(_CurrentCoins < 1000)
		{
			return "750 - 999";
		}
		else if(_CurrentCoins < 1500)
		{
			return "1000 - 1499";
		}
		else if(_CurrentCoins < 2000)
		{
			return "1500 - 1999";
		}
		else if(_CurrentCoins < 2500)
		{
			return "2000 - 2499";
		}
		else if(_CurrentCoins < 3000)
		{
			return "2500 - 2999";
		}
		else if(_CurrentCoins < 3500)
		{
			return "3000 - 3499";
		}
		else if(_CurrentCoins < 4000)
		{
			return "3500 - 3999";
		}
		else if(_CurrentCoins < 4500)
		{
			return "4000 - 4499";
		}
		else if(_CurrentCoins < 5000)
		{
			return "4500 - 4999";
		}
		else if(_CurrentCoins < 5500)
		{
			return "5000 - 5499";
		}
		else if(_CurrentCoins < 6000)
		{
			return "5500 - 5999";
		}
		else if(_CurrentCoins < 6500)
		{
			return "6000 - 6499";
		}
		else if(_CurrentCoins < 7000)
		{
			return "6500 - 6999";
		}
		else if(_CurrentCoins < 7500)
		{
			return "7000 - 7499";
		}
		else if(_CurrentCoins < 8000)
		{
			return "7500 - 7999";
		}
		else if(_CurrentCoins < 8500)
		{
			return "8000 - 8499";
		}
		else if(_CurrentCoins < 9000)
		{
			return "8500 - 8999";
		}
		else if(_CurrentCoins < 9500)
		{
			return "9000 - 9499";
		}
		else if(_CurrentCoins < 10000)
		{
			return "9500 - 9999";
		}
		
		return "10000+";
	}
	
	/// <summary>
	/// Distance buckets widen as distance grows: 250 wide up to 3000, 500 wide up to 10000, then
	/// wider; 12500 reports as 12000 - 12999.
	/// </summary>
	string getDistanceRate()
	{
		if(_CurrentDistanceRun < 100)
		{
			return "0 - 99";
		}
		else if(_CurrentDistanceRun < 200)
		{
			return "100 - 199";
		}
		else if(_CurrentDistanceRun < 350)
		{
			return "200 - 349";
		}
		else if(_CurrentDistanceRun < 500)
		{
			return "350 - 499";
		}
		else if(_CurrentDistanceRun < 750)
		{
			return "500 - 749";
		}
		else if(_CurrentDistanceRun < 1000)
		{
			return "750 - 999";
		}
		else if(_CurrentDistanceRun < 1250)
		{
			return "1000 - 1249";
		}
		else if(_CurrentDistanceRun < 1500)
		{
			return "1250 - 1499";
		}
		else if(_CurrentDistanceRun < 1750)
		{
			return "1500 - 1749";
		}
		else if(_CurrentDistanceRun < 2000)
		{
			return "1750 - 1999";
		}
		else if(_CurrentDistanceRun < 2250)
		{
			return "2000 - 2249";
		}
		else if(_CurrentDistanceRun < 2500)
		{
			return "2250 - 2499";
		}
		else if(_CurrentDistanceRun < 2750)
		{
			return "2500 - 2749";
		}
		else if(_CurrentDistanceRun < 3000)
		{
			return "2750 - 2999";
		}
		else if(_CurrentDistanceRun < 3500)
		{
			return "3000 - 3499";
		}
		else if(_CurrentDistanceRun < 4000)
		{
			return "3500 - 3999";
		}
		else if(_CurrentDistanceRun < 4500)
		{
			return "4000 - 4499";
		}
		else if(_CurrentDistanceRun < 5000)
		{
			return "4500 - 4999";
		}
		else if(_CurrentDistanceRun < 5500)
		{
			return "5000 - 5499";
		}
		else if(_CurrentDistanceRun < 6000)
		{
			return "5500 - 5999";
		}
		else if(_CurrentDistanceRun < 6500)
		{
			return "6000 - 6499";
		}
		else if(_CurrentDistanceRun < 7000)
		{
			return "6500 - 6999";
		}
		else if(_CurrentDistanceRun < 7500)
		{
			return "7000 - 7499";
		}
		else if(_CurrentDistanceRun < 8000)
		{
			return "7500 - 7999";
		}
		else if(_CurrentDistanceRun < 8500)
		{
			return "8000 - 8499";
		}
		else if(_CurrentDistanceRun < 9000)
		{
			return "8500 - 8999";
		}
		else if(_CurrentDistanceRun < 9500)
		{
			return "9000 - 9499";
		}
		else if(_CurrentDistanceRun < 10000)
		{
			return "9500 - 9999";
		}
		else if(_CurrentDistanceRun < 11000)
		{
			return "10000 - 10999";
		}
		else if(_CurrentDistanceRun < 12000)
		{
			return "11000 - 11999";
		}
		else if(_CurrentDistanceRun < 13000)
		{
			return "12000 - 12999";
		}
		else if(_CurrentDistanceRun < 14000)
		{
			return "13000 - 13999";
		}
		else if(_CurrentDistanceRun < 15000)
		{
			return "14000 - 14999";
		}
		else if(_CurrentDistanceRun < 16000)
		{
			return "15000 - 15999";
		}
		else if(_CurrentDistanceRun < 17000)
		{
			return "16000 - 16999";
		}
		else if(_CurrentDistanceRun < 18000)
		{
			return "17000 - 17999";
		}
		else if(_CurrentDistanceRun < 19000)
		{
			return "18000 - 18999";
		}
		else if(_CurrentDistanceRun < 20000)
		{
			return "19000 - 19999";
		}
		else if(_CurrentDistanceRun < 22000)
		{
			return "20000 - 21999";
		}
		else if(_CurrentDistanceRun < 24000)
		{
			return "22000 - 23999";
		}
		else if(_CurrentDistanceRun < 26000)
		{
			return "24000 - 25999";
		}
		else if(_CurrentDistanceRun < 28000)
		{
			return "26000 - 27999";
		}
		else if(_CurrentDistanceRun < 30000)
		{
			return "28000 - 29999";
		}
		else if(_CurrentDistanceRun < 35000)
		{
			return "30000 - 34999";
		}
		else if(_CurrentDistanceRun < 40000)
		{
			return "35000 - 39999";
		}
		else if(_CurrentDistanceRun < 45000)
		{
			return "40000 - 44999";
		}
		else if(_CurrentDistanceRun < 50000)
		{
			return "45000 - 49999";
		}
		else if(_CurrentDistanceRun < 55000)
		{
			return "50000 - 54999";
		}
		else if(_CurrentDistanceRun < 60000)
		{
			return "55000 - 59999";
		}
		else if(_CurrentDistanceRun < 65000)
		{
			return "60000 - 64999";
		}
		else if(_CurrentDistanceRun < 70000)
		{
			return "65000 - 69999";
		}
		else if(_CurrentDistanceRun < 75000)
		{
			return "70000 - 74999";
		}
		else if(_CurrentDistanceRun < 80000)
		{
			return "75000 - 79999";
		}
		else if(_CurrentDistanceRun < 85000)
		{
			return "80000 - 84999";
		}
		else if(_CurrentDistanceRun < 90000)
		{
			return "85000 - 89999";
		}
		else if(_CurrentDistanceRun < 95000)
		{
			return "90000 - 94999";
		}
		else if(_CurrentDistanceRun < 100000)
		{
			return "95000 - 99999";
		}
		else if(_CurrentDistanceRun < 110000)
		{
			return "100000 - 109999";
		}
		else if(_CurrentDistanceRun < 120000)
		{
			return "110000 - 119999";
		}
		else if(_CurrentDistanceRun < 130000)
		{
			return "120000 - 129999";
		}
		else if(_CurrentDistanceRun < 140000)
		{
			return "130000 - 139999";
		}
		else if(_CurrentDistanceRun < 150000)
		{
			return "140000 - 149999";
		}
		else if(_CurrentDistanceRun < 175000)
		{
			return "150000 - 174999";
		}
		else if(_CurrentDistanceRun < 200000)
		{
			return "175000 - 199999";
		}
		else if(_CurrentDistanceRun < 300000)
		{
			return "200000 - 299999";
		}
		else if(_CurrentDistanceRun < 400000)
		{
			return "300000 - 399999";
		}
		else if(_CurrentDistanceRun < 500000)
		{
			return "400000 - 499999";
		}
		else if(_CurrentDistanceRun < 750000)
		{
			return "500000 - 749999";
		}
		else if(_CurrentDistanceRun < 1000000)
		{
			return "750000 - 999999";
		}
		
		return "1000000+";
	}
	
	/// <summary>
	/// Forwards the native alert's button text to DialogController.OnDialogClicked, which reaches
	/// onDialogClicked through the subscription made in addListener.
	/// </summary>
	void alertButtonClickedEvent( string buttonText )
	{
		Debug.Log("ALERTBUTTONCLICKEDEVENT " + buttonText);
		
		DialogController.OnDialogClicked(buttonText);
	}
	
	/// <summary>
	/// The three review answers map to never asking again, asking again later, or marking the game
	/// as reviewed and thanking the player; each answer is also logged.
	/// </summary>
	void androidAskForReviewDontAskAgain()
	{
		neverRemind();	// 先不要提示
		FlurryController.LogEvent("Ask For Review", "Android", "No");
	}
	
	void androidAskForReviewRemindLater()
	{
		remindLater();	// 稍後提醒
		FlurryController.LogEvent("Ask For Review", "Android", "Remind Later");
	}
	
	void androidAskForReviewOpenMarket()
	{
		reviewed();		// 同意評分
		FlurryController.LogEvent("Ask For Review", "Android", "Rated");
	}
	
	void neverRemind()
	{
		Debug.Log("DO NEVERREMIND");
		
		PlayerData.isReviewed		= true;
	}
	
	void reviewed()
	{
		Debug.Log("DO REVIEWED");
		
		PlayerData.isReviewed		= true;
		
		Localization localization = Localization.instance;

		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			MenuController.ShowPopUP(localization.Get("Thank you for your support!"));
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			MenuController.ShowPopUP(localization.Get("Thank you for your support!"));
		}
	}
	
	void remindLater()
	{
		Debug.Log("DO REMINDLATER");
		
		// Stores the next prompt time from TimeManager.GetTargetDateTime(28800) as text, which
		// askForRanking parses later.
		PlayerData.nextReviewTime	= TimeManager.GetTargetDateTime( 28800 ).ToString();
	}
	
	
	/// <summary>
	/// Invoked 0.6 s after each mission report. It prompts only after at least 4 saved games and
	/// never once isReviewed is set. A fresh user gets nextReviewTime set to now, so the first
	/// eligible check prompts at once; remind-later moves the time forward.
	/// </summary>
	public void askForRanking()
	{
		if(PlayerData.totalGames < 4)
		{
			return;
		}
		if(PlayerData.isReviewed)
		{
			return;
		}
		
		if(PlayerData.nextReviewTime == string.Empty)	// Fresh User
		{
			PlayerData.nextReviewTime = System.DateTime.Now.ToString();
		}
		
		Localization localization = Localization.instance;
		
		if(TimeManager.GetRemainingTime( System.DateTime.Parse (PlayerData.nextReviewTime) ) <= 0)
		{
			// The native review prompt is used on every platform except iPhone.
			if(Application.platform != RuntimePlatform.IPhonePlayer)
			{
				EtceteraAndroid.askForReviewNow( localization.Get(AppConfigController.GetCurrentAppConfig().reviewAppTitle), localization.Get(AppConfigController.GetCurrentAppConfig().reviewAppDesc), GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().hasAmazonGameCircle);
			}
		}
	}
	
	/// <summary>
	/// Coin price grows linearly with the continues already used this run: with continuePrice 100
	/// it is 100, then 200, then 300. Gem price is 1, then 2, then 3 for every later continue. IAP
	/// keeps the flat price, and other types cost nothing.
	/// </summary>
	public int getContinuePrice()
	{
		switch(continueCurrencyType)
		{
		case CurrencyType.Coin:
			return continuePrice + _continuousTimes * continuePrice;
		
		case CurrencyType.Gem:
			return Mathf.Clamp(_continuousTimes + 1, 1, 3);
		
		case CurrencyType.IAP:
			return continuePrice;
			
		default:
			return 0;
		}
	}
	
	/// <summary>
	/// alwaysContinue lets the button through even without funds; clickedContinue then handles the
	/// shortfall.
	/// </summary>
	public bool canContinue()
	{
		if(alwaysContinue)
		{
			return true;
		}
		
		return hasEnoughToContinue();
	}
	
	/// <summary>
	/// Only coin and gem prices can be met from the wallet; every other currency type reports
	/// false.
	/// </summary>
	public bool hasEnoughToContinue()
	{
		switch(continueCurrencyType)
		{
		case CurrencyType.Coin:
			return PlayerData.currency >= getContinuePrice();
		
		case CurrencyType.Gem:
			return PlayerData.gems >= getContinuePrice();
			
		default:
			return false;
		}
	}
	
	/// <summary>
	/// Points a purchase button at the smallest package that covers the shortfall. For coins, it
	/// picks the first of five packages whose getPackage size is at least the missing amount, with
	/// the fifth as fallback. For example, a price of 200 with 50 coins held needs 150.
	/// </summary>
	public void setContinueIAPBtn(IAPBtn btn)
	{
		if(continueCurrencyType == CurrencyType.Coin)
		{
			int moneyNeeded = getContinuePrice() - PlayerData.currency;
			
			if(moneyNeeded <= PurchaseController.GetInstance().getPackage(0))
			{
				btn.iapType = IAPBtn.IAPType.Pack1;
			}
			else if(moneyNeeded <= PurchaseController.GetInstance().getPackage(1))
			{
				btn.iapType = IAPBtn.IAPType.Pack2;
			}
			else if(moneyNeeded <= PurchaseController.GetInstance().getPackage(2))
			{
				btn.iapType = IAPBtn.IAPType.Pack3;
			}
			else if(moneyNeeded <= PurchaseController.GetInstance().getPackage(3))
			{
				btn.iapType = IAPBtn.IAPType.Pack4;
			}
			else if(moneyNeeded <= PurchaseController.GetInstance().getPackage(4))
			{
				btn.iapType = IAPBtn.IAPType.Pack5;
			}
			else
			{
				btn.iapType = IAPBtn.IAPType.Pack5;
			}
		}
		
		else if(continueCurrencyType == CurrencyType.Gem)
		{
			// For gems, the first gem mapping whose quantity covers the missing gems is used; if
			// none does, the loop leaves the last mapping examined in cpm.
			btn.iapType = IAPBtn.IAPType.Package;
			
			int gemNeeded = getContinuePrice() - PlayerData.gems;
			
			ConsumablePackageMapping cpm = null;
			
			for(int i=0; i<GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().consumablePackageMappings.Length; i++)
			{
				cpm = GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().consumablePackageMappings[i];
				
				if(cpm.type == CurrencyType.Gem && cpm.quantity >= gemNeeded)
				{
					break;
				}
			}
			
			if(cpm != null)
			{
				btn.packageName = cpm.packageName;
			}
		}
		else
		{
			
		}
		
	}
	
	/// <summary>
	/// Ends a run, and the order matters. Finish events and updateStats run first, so saved data
	/// and listeners see the final totals. Then the death caption and picture are chosen and the
	/// reward buttons set up. Last, the game-over screen opens, the review prompt is scheduled and
	/// the run is bucketed for analytics.
	/// </summary>
	public void toMissionReport()
	{
		isAlreadyWatchEarnCoinAd = false;
		
		if(OnGameFinishedDistance != null)
		{
			OnGameFinishedDistance(_CurrentDistanceRun);
		}
				
		if(OnGameFinishedCoin != null)
		{
			OnGameFinishedCoin(_CurrentCoins);
		}
				
		updateStats();
		
		_deathMessageKey = getDeathReasonDescriptionKey();		
		getRandomDeathPic();
		
		HardcodeAdController.OnMissionReport();
		
		// Display the earn coin button
		if(MunerisController.GetInstance().HasCoinsVideo())
		{
			// With a coin video available, both the earn-coin and the lucky-draw buttons are
			// shown.
			earnCoinButton.SetActive(true);
			
			if(MunerisController.GetInstance().HasCoinsVideo())
			{
				FlurryController.LogEvent("Earn Coins Ad Button Display");
			}
			else
			{
				FlurryController.LogEvent("Hard Code Ad Button Display");
			}
			
			luckyDrawButton.SetActive(true);
		}
		else
		{	
			earnCoinButton.SetActive(false);
			
			// Without a video, the lucky draw needs 500 or more coins or the Multiplier lottery.
			if(PlayerData.currency >= 500 || DailyBonusController.GetInstance().DrawingMethod == DailyBonusController.LotteryType.Multiplier)
			{
				luckyDrawButton.SetActive(true);
			}
			else
			{
				luckyDrawButton.SetActive(false);
			}
		}
		
		// Advances the cycle that the FreeGift handler reads modulo 4.
		freeGiftCount++;
		
		freeGiftButton.SetActive(false);
		
		guiEvent(GuiEvents.GuiEventType.GameOver);
		
		// Invoke calls askForRanking by name after 0.6 s, so the method name must stay exactly as
		// written.
		Invoke ("askForRanking", 0.6f);
		
		FlurryController.LogEvent("Each Run - Score", "score", getScoreRate());
		FlurryController.LogEvent("Each Run - Coins Collected", "amount", getCoinRate());
		FlurryController.LogEvent("Each Run - Distance", "distance", getDistanceRate());
		FlurryController.LogEvent("Each Run - Number of Themes Completed", "Finished Themes", _numOfThemePerGame.ToString());
	}
	
	private IEnumerator WaitForRanking()
	{
		yield return new WaitForSeconds(0.6f);
		
		askForRanking();
	}
	
	/// <summary>
	/// Handles the continue button. When the scene continues by video, it hands off to
	/// MunerisController and returns without charging. Otherwise the price is deducted in coins or
	/// gems before continueGame; with alwaysContinue set and too little money, the matching
	/// not-enough view opens instead. For IAP continues nothing is deducted here.
	/// </summary>
	void clickedContinue()
	{
		
		FlurryController.LogEvent("@ Clicked Continue");
		
		if(!canContinue())
		{
			return;
		}
		
		FlurryController.LogEvent("Continue Game");
		FlurryController.LogEvent("Continue Count", "Continue Times", _continuousTimes.ToString());
		
		if(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().continueByVideo)
		{
			Debug.Log("Continue by Video");
			MunerisController.GetInstance().ContinueByVideo();
			return;
		}
		
		if(continueCurrencyType == CurrencyType.Coin)
		{
			if(alwaysContinue && !hasEnoughToContinue())
			{				
				MenuController.GetInstance().AddView(UIViewType.NotEnoughCoins);
				return;
			}
			
			PlayerData.currency -= getContinuePrice();
		}
		else if(continueCurrencyType == CurrencyType.Gem)
		{
			if(alwaysContinue && !hasEnoughToContinue())
			{				
				MenuController.GetInstance().AddView(UIViewType.NotEnoughGems);
				return;
			}
			
			PlayerData.gems -= getContinuePrice();
		}
		
		continueGame();		
	}
	
	/// <summary>
	/// Resumes a dead run. The continue count rises, which raises the next price, and stamina
	/// refills. The player then gets makeInvisible(false), the same call the short-invisibility
	/// power-up uses, is resurrected, and play resumes.
	/// </summary>
	public void continueGame()
	{
		_continuousTimes++;
		_CurrentStamina = GlobalSettings.GetInstance().staminaPerGame;
		
		playerController.makeInvisible(false);
		playerController.resurrect();
		changeGameState(gameState.playing);
		SetGUIStates();
	}
	
	public int getContinueTimes()
	{
		return _continuousTimes;
	}
	
	
	/// <summary>
	/// Returns the MD5 of the UTF-8 bytes of input as 32 lowercase hex characters, two for each
	/// byte.
	/// </summary>
	public static string GetMd5Hash(string input)
	{
        // Create a new instance of the MD5 object.
        System.Security.Cryptography.MD5 md5Hasher = System.Security.Cryptography.MD5.Create();

        // Convert the input string to a byte array and compute the hash.
        byte[] data = md5Hasher.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            sBuilder.Append(data[i].ToString("x2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();
    }
	
	/// <summary>
	/// The comparison ignores case, so an uppercase hex hash of the same input still matches.
	/// </summary>
	public static bool VerifyMd5Hash( string input, string hash)
	{
		// Hash the input.
        string hashOfInput = GetMd5Hash(input);

        // Create a StringComparer an compare the hashes.
        StringComparer comparer = StringComparer.OrdinalIgnoreCase;

        if (0 == comparer.Compare(hashOfInput, hash))
        {
			return true;
        }
        else
        {
			return false;
        }
	}
	
	/// <summary>
	/// Helpers that route amounts through the normal purchase handlers, so the receipt popup shows
	/// debug as its extra line.
	/// </summary>
	public static void d_OnVenderPointsReceived(int amount)
	{
		onIAPMoneyReceived(amount, "debug");
	}
	
	public static void d_OnGemReceived(int amount)
	{
		onIAPGemReceived(amount, "debug");
	}
	
	/// <summary>
	/// Mode 1 makes the resume tween near-instant with no countdown, and mode 2 uses a 0.25 s tween
	/// with the countdown; any other value changes nothing.
	/// </summary>
	public static void d_setPauseMode(int mode )
	{
		switch(mode)
		{
		case 1:
			_Instance.d_resumeTween.duration = 0.001f;
			_Instance.hasResumeCountdown = false;
			break;
		
		case 2:
			_Instance.d_resumeTween.duration = 0.25f;
			_Instance.hasResumeCountdown = true;
			break;
		}
	}
	
	/// <summary>
	/// Emits coin smoke at rate 40 for one second, then stops it.
	/// </summary>
	private IEnumerator CoinSmokeRoutine()
	{
		coinSmoke.emissionRate = 40;
		yield return new WaitForSeconds(1);
		coinSmoke.emissionRate = 0;
	}
	
	/// <summary>
	/// Explicit values keep each state's integer fixed even if members are reordered; the two
	/// not-enough states are never pushed onto the purchase return list.
	/// </summary>
	public enum gameState
	{
		startMenu		= 0,
		resumeCountDown	= 1,
		pauseMenu		= 2,
		playing			= 3,
		options			= 4,
		missions		= 5,
		store			= 6,
		missionReport	= 7,
		gameOver		= 8,
		stats			= 9,
		IAP				= 10,
		characterStore	= 11,
		leaderboard		= 12,
		facebookList	= 13,
		opening			= 14,
		dailyBonus		= 15,
		notEnoughCoins	= 16,
		askForContinue	= 17,
		notEnoughGems	= 18,
		none			= -1,
	}
}
