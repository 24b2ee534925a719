/*
 * The runner, one on each character prefab. GameController creates the current character, links
 * itself in gameController and resets it to the road's start. While the game state is playing the
 * runner moves along its cell at a fixed speed, takes the coins and power-ups it reaches, and lets
 * the cell's CellCollider judge it every frame: an edge touch is a stumble, any other hit kills it
 * unless a power-up, an equipped piece or the wings save it. Swipes jump, slide and lean it. Its
 * changes (actions, each whole metre run) reach GameController through the static PlayerEvent.
 * The animation calls play clips from the clip lists, on the character shop's models as well.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
	public enum playerAction { running, jumping, sliding, dying, dead }
	
	public enum playerCollisionResult
	{
		none,
		noJumpGap,
		noJumpGapAlmost,
		NoJumpGapOnlyJust,
		noJumpObstacle,
		noDuck,
		noLean,
		noLeanStumble,
		noTurn,
		noStamina,
		hitBomb,
	}
	
	public enum playerEventType { stateChange, CellMessage, playerStumbled, Death }
	
	public delegate void PlayerEventHandler(playerEventType eventType, PlayerController player);
	
	public static event PlayerEventHandler PlayerEvent;
	
	/// <summary>
	/// Character name; GameController picks the prefab whose name is PlayerData.currentCharacter.
	/// </summary>
	public string				playerCharacter;
	public PlayerSkill			skill				= PlayerSkill.None;
	/// <summary>
	/// Set by GameController on the character it runs; the shop's models leave it empty and so
	/// never move or take input.
	/// </summary>
	[HideInInspector]
	public GameController		gameController;
	
	public string[]				clipsIdle;
	public string[]				clipsRun;
	public string[]				clipsActivated;
	public bool					autoRandomPlayIdle	= false;
	/// <summary>
	/// Seconds a clip plays before a queued clip follows it, and that an alternate idle lasts.
	/// </summary>
	public float				clipTime			= 1f;
	
	/// <summary>
	/// The pieces shown on the model.
	/// </summary>
	public GameObject			helmet;
	public GameObject			boots;
	public GameObject			shield;
	public GameObject			wings;
	
	/// <summary>
	/// Running speed in world units (metres) a second; a boost multiplies it.
	/// </summary>
	public float				speed				= 10f;
	public float				boostSpeedFactor	= 3f;
	public float				jumpTime			= 0.8f;
	public float				slideTime			= 0.8f;
	/// <summary>
	/// A swipe moves tilt by one step, within -1 (left) and 1 (right); CellCollider's lean zones
	/// are given in the same units.
	/// </summary>
	public float				leanStep			= 0.5f;
	public float				dyingTime			= 1f;
	/// <summary>
	/// After a piece or the wings take a hit, further hits are ignored this long so the runner can
	/// clear the obstacle.
	/// </summary>
	public float				saveTime			= 1f;
	
	/// <summary>
	/// Power-up durations at upgrade level 1, and the seconds each further level adds.
	/// </summary>
	public float				magnetTime			= 10f;
	public float				invisibleTime		= 8f;
	public float				shortInvisibleTime	= 3f;
	public float				boostTime			= 5f;
	public float				timePerLevel		= 2f;
	/// <summary>
	/// Seconds before a power-up's end at which GameController's icon starts to count down.
	/// </summary>
	public float				countDownTime		= 2f;
	
	[HideInInspector]
	public playerAction			currentAction		= playerAction.running;
	[HideInInspector]
	public RoadCell				currentCell;
	/// <summary>
	/// Place on currentCell from 0 to 1, its value before this frame's move, and whether this
	/// frame's move entered a new cell (then cellProgressLastFrame is still the old cell's).
	/// </summary>
	[HideInInspector]
	public float				cellProgress;
	[HideInInspector]
	public float				cellProgressLastFrame;
	[HideInInspector]
	public bool					cellProgressAdvancedThisFrame;
	[HideInInspector]
	public float				tilt;
	/// <summary>
	/// Metres run since the road's start; distanceTravelled is its whole part.
	/// </summary>
	[HideInInspector]
	public float				roadDistance;
	[HideInInspector]
	public int					distanceTravelled;
	[HideInInspector]
	public playerCollisionResult deathReason		= playerCollisionResult.none;
	
	[HideInInspector]
	public bool					magnetActive;
	[HideInInspector]
	public bool					isInvisible;
	[HideInInspector]
	public bool					isBoosting;
	
	private int					_roadIndex;
	private Vector3				_cellStart;
	private float				_actionTime;
	private float				_safeTime;
	private float				_magnetTime;
	private float				_invisibleTime;
	private float				_boostTime;
	private bool				_hasWings;
	
	private string[]			_queuedClips;
	private float				_clipTime;
	private bool				_alternateIdle;
	
	void Awake()
	{
		InputController.InputEvent += onInput;
	}
	
	void OnDestroy()
	{
		UnHook();
	}
	
	/// <summary>
	/// Detaches the character before GameController destroys it or replaces it.
	/// </summary>
	public void UnHook()
	{
		InputController.InputEvent -= onInput;
		
		gameController = null;
	}
	
	/// <summary>
	/// Back to the road's start, running, with no power-up but a Magnet-skill character's magnet.
	/// </summary>
	public void reset()
	{
		_roadIndex = 0;
		_cellStart = RoadController.GetInstance().transform.position;
		enterCell(RoadController.GetInstance().enterCell(0));
		
		cellProgress = 0f;
		cellProgressLastFrame = 0f;
		cellProgressAdvancedThisFrame = false;
		tilt = 0f;
		roadDistance = 0f;
		distanceTravelled = 0;
		deathReason = playerCollisionResult.none;
		currentAction = playerAction.running;
		
		_actionTime = 0f;
		_safeTime = 0f;
		_magnetTime = 0f;
		_invisibleTime = 0f;
		_boostTime = 0f;
		magnetActive = (skill == PlayerSkill.Magnet);
		isInvisible = false;
		isBoosting = false;
		
		updatePosition();
	}
	
	/// <summary>
	/// Runs on from where the runner died.
	/// </summary>
	public void resurrect()
	{
		deathReason = playerCollisionResult.none;
		
		setAction(playerAction.running, 0f);
	}
	
	void Update()
	{
		updateQueuedAnimation();
		
		if (gameController == null || gameController.currentGameState != GameController.gameState.playing || currentAction == playerAction.dead)
		{
			return;
		}
		
		// Dying lasts dyingTime, then the runner is dead and Death is raised, once.
		if (currentAction == playerAction.dying)
		{
			_actionTime -= Time.deltaTime;
			
			if (_actionTime <= 0f)
			{
				setAction(playerAction.dead, 0f);
				
				raiseEvent(playerEventType.Death);
			}
			return;
		}
		
		if (_actionTime > 0f)
		{
			_actionTime -= Time.deltaTime;
			
			if (_actionTime <= 0f)
			{
				setAction(playerAction.running, 0f);
			}
		}
		
		if (_safeTime > 0f)
		{
			_safeTime -= Time.deltaTime;
		}
		
		updatePowerups();
		
		move(speed * (isBoosting ? boostSpeedFactor : 1f) * Time.deltaTime);
		
		for (int i = 0; i < currentCell.coins.Length; i++)
		{
			currentCell.coins[i].checkPickup(this);
		}
		
		for (int i = 0; i < currentCell.powerups.Length; i++)
		{
			currentCell.powerups[i].checkPickup(this);
		}
		
		if (currentCell.cellCollider != null)
		{
			playerCollisionResult result = currentCell.cellCollider.getCollisionResult(this);
			
			if (result == playerCollisionResult.noLeanStumble)
			{
				raiseEvent(playerEventType.playerStumbled);
			}
			else if (result != playerCollisionResult.none)
			{
				hit(result);
			}
		}
	}
	
	/// <summary>
	/// Moves step metres along the road, onto the next cells when the current one ends; each cell
	/// entered with a message raises CellMessage.
	/// </summary>
	void move(float step)
	{
		cellProgressLastFrame = cellProgress;
		cellProgressAdvancedThisFrame = false;
		
		roadDistance += step;
		
		// Each whole metre is a change GameController samples the run's distance at.
		if ((int)roadDistance != distanceTravelled)
		{
			distanceTravelled = (int)roadDistance;
			
			raiseEvent(playerEventType.stateChange);
		}
		
		cellProgress += step / currentCell.length;
		
		while (cellProgress >= 1f)
		{
			float over = (cellProgress - 1f) * currentCell.length;
			
			_cellStart = _cellStart + currentCell.getCellProgressPosition(1f, currentCell.direction, currentCell.direction);
			_roadIndex++;
			enterCell(RoadController.GetInstance().enterCell(_roadIndex));
			
			cellProgress = over / currentCell.length;
			cellProgressAdvancedThisFrame = true;
			
			if (!string.IsNullOrEmpty(currentCell.cellMessage))
			{
				raiseEvent(playerEventType.CellMessage);
			}
		}
		
		updatePosition();
	}
	
	/// <summary>
	/// A new pass over a cell re-arms its coins, power-ups and one-time stumbles.
	/// </summary>
	void enterCell(RoadCell cell)
	{
		currentCell = cell;
		
		for (int i = 0; i < cell.coins.Length; i++)
		{
			cell.coins[i].reset();
		}
		
		for (int i = 0; i < cell.powerups.Length; i++)
		{
			cell.powerups[i].reset();
		}
		
		if (cell.cellCollider != null)
		{
			cell.cellCollider.hasStumbled1 = false;
			cell.cellCollider.hasStumbled2 = false;
		}
	}
	
	void updatePosition()
	{
		transform.position = _cellStart + currentCell.getCellProgressPosition(cellProgress, currentCell.direction, currentCell.direction) + new Vector3(tilt, 0f, 0f);
	}
	
	/// <summary>
	/// Invisibility and boosting pass through anything. Otherwise the piece that guards against the
	/// hit loses one health (helmet: a low bar, boots: a gap, shield: a barrier or a lean zone),
	/// or else the wings are used up; either gives saveTime to clear the obstacle. With neither,
	/// the runner dies of it.
	/// </summary>
	void hit(playerCollisionResult result)
	{
		if (isInvisible || isBoosting || _safeTime > 0f)
		{
			return;
		}
		
		if (result == playerCollisionResult.noDuck && gameController.HealthHelm > 0f)
		{
			gameController.HealthHelm -= 1f;
			enableHelmet(gameController.HealthHelm > 0f);
		}
		else if ((result == playerCollisionResult.noJumpGap || result == playerCollisionResult.noJumpGapAlmost || result == playerCollisionResult.NoJumpGapOnlyJust) && gameController.HealthBoots > 0f)
		{
			gameController.HealthBoots -= 1f;
			enableBoots(gameController.HealthBoots > 0f);
		}
		else if ((result == playerCollisionResult.noJumpObstacle || result == playerCollisionResult.noLean) && gameController.HealthShield > 0f)
		{
			gameController.HealthShield -= 1f;
			enableShield(gameController.HealthShield > 0f);
		}
		else if (_hasWings)
		{
			enableWings(false);
		}
		else
		{
			killPlayer(result);
			return;
		}
		
		_safeTime = saveTime;
	}
	
	/// <summary>
	/// Starts dying of reason, unless already dying or dead, and counts the death by its kind in
	/// the saved statistics.
	/// </summary>
	public void killPlayer(playerCollisionResult reason)
	{
		if (currentAction == playerAction.dying || currentAction == playerAction.dead)
		{
			return;
		}
		
		deathReason = reason;
		
		if (reason == playerCollisionResult.noDuck)
			PlayerData.numKillsBySlideFail++;
		if (reason == playerCollisionResult.noJumpGap || reason == playerCollisionResult.noJumpGapAlmost || reason == playerCollisionResult.NoJumpGapOnlyJust)
			PlayerData.numKillsByGap++;
		if (reason == playerCollisionResult.noJumpObstacle)
			PlayerData.numOfKillsByCrash++;
		
		setAction(playerAction.dying, dyingTime);
	}
	
	void setAction(playerAction action, float time)
	{
		currentAction = action;
		_actionTime = time;
		
		raiseEvent(playerEventType.stateChange);
	}
	
	void raiseEvent(playerEventType eventType)
	{
		if (PlayerEvent != null)
		{
			PlayerEvent(eventType, this);
		}
	}
	
	/// <summary>
	/// Up jumps and down slides for a while, each cutting the other short; left and right lean one
	/// step. Only the running character of a run in play listens.
	/// </summary>
	void onInput(InputController.inputAction action)
	{
		if (gameController == null || gameController.currentGameState != GameController.gameState.playing || currentAction == playerAction.dying || currentAction == playerAction.dead)
		{
			return;
		}
		
		switch (action)
		{
		case InputController.inputAction.swipeUp:
			if (currentAction != playerAction.jumping)
				setAction(playerAction.jumping, jumpTime);
			break;
		case InputController.inputAction.swipeDown:
			if (currentAction != playerAction.sliding)
				setAction(playerAction.sliding, slideTime);
			break;
		case InputController.inputAction.swipeLeft:
			tilt = Mathf.Clamp(tilt - leanStep, -1f, 1f);
			break;
		case InputController.inputAction.swipeRight:
			tilt = Mathf.Clamp(tilt + leanStep, -1f, 1f);
			break;
		}
	}
	
	/// <summary>
	/// Plays the pickup clips, then runs on.
	/// </summary>
	public void pickPowerup(PowerupsController.PowerupType type)
	{
		playRandomAnimation(clipsActivated, -1f);
		playRandomAnimationQueued(clipsRun);
	}
	
	/// <summary>
	/// Duration at the level GameController snapshotted for the run; level 1 gets the base time.
	/// </summary>
	float levelTime(float baseTime, int level)
	{
		return baseTime + Mathf.Clamp(level - 1, 0, 4) * timePerLevel;
	}
	
	public void startMagnet()
	{
		magnetActive = true;
		_magnetTime = levelTime(magnetTime, GameController.PowerupMagnet);
	}
	
	/// <summary>
	/// A boost power-up lasts by its level; a head start (GameController's ahead flags, cleared
	/// here) lasts until 1000 or 2500 metres more have been run; a boost power-up taken meanwhile
	/// does not cut it short.
	/// </summary>
	public void startBoost()
	{
		isBoosting = true;
		_boostTime = Mathf.Max(_boostTime, levelTime(boostTime, GameController.PowerupBoost));
		
		if (gameController.ahead2500Active)
		{
			_boostTime = 2500f / (speed * boostSpeedFactor);
			gameController.ahead2500Active = false;
		}
		else if (gameController.ahead1000Active)
		{
			_boostTime = 1000f / (speed * boostSpeedFactor);
			gameController.ahead1000Active = false;
		}
	}
	
	/// <summary>
	/// true is the Invisible power-up, which lasts by its level; false is the short invisibility of
	/// the ShortInvisible power-up and of a continue.
	/// </summary>
	public void makeInvisible(bool full)
	{
		isInvisible = true;
		_invisibleTime = full ? levelTime(invisibleTime, GameController.PowerupInvisibility) : shortInvisibleTime;
	}
	
	/// <summary>
	/// Counts the power-ups down: GameController's icon counts down for the last countDownTime
	/// seconds, and at the end the icon is reset and hidden. A Magnet-skill character keeps its
	/// magnet.
	/// </summary>
	void updatePowerups()
	{
		if (_magnetTime > 0f)
		{
			_magnetTime -= Time.deltaTime;
			
			if (_magnetTime <= 0f)
			{
				magnetActive = (skill == PlayerSkill.Magnet);
				gameController.resetMagnet();
				gameController.puMagnet.gameObject.SetActive(magnetActive);
			}
			else if (_magnetTime <= countDownTime)
			{
				gameController.countDownMagnet();
			}
		}
		
		if (_invisibleTime > 0f)
		{
			_invisibleTime -= Time.deltaTime;
			
			if (_invisibleTime <= 0f)
			{
				isInvisible = false;
				gameController.resetInvi();
				gameController.puInvis.gameObject.SetActive(false);
			}
			else if (_invisibleTime <= countDownTime)
			{
				gameController.countDownInvi();
			}
		}
		
		if (_boostTime > 0f)
		{
			_boostTime -= Time.deltaTime;
			
			if (_boostTime <= 0f)
			{
				isBoosting = false;
				gameController.resetBoost();
				gameController.puBoost.gameObject.SetActive(false);
			}
			else if (_boostTime <= countDownTime)
			{
				gameController.countDownBoost();
			}
		}
	}
	
	/// <summary>
	/// Shows the pieces PlayerData holds as owned and equipped for the current character.
	/// </summary>
	public void checkAndEnableUpgrades()
	{
		enableHelmet(PlayerData.utilsHelmet > 0 && PlayerData.isUtilsHelmetEquipied);
		enableBoots(PlayerData.utilsBoots > 0 && PlayerData.isUtilsBootsEquipied);
		enableShield(PlayerData.utilsShield > 0 && PlayerData.isUtilsShieldEquipied);
	}
	
	public void enableHelmet(bool enable)
	{
		helmet.SetActive(enable);
	}
	
	public void enableBoots(bool enable)
	{
		boots.SetActive(enable);
	}
	
	public void enableShield(bool enable)
	{
		shield.SetActive(enable);
	}
	
	/// <summary>
	/// The resurrect item: while worn, the wings save the runner from one hit.
	/// </summary>
	public void enableWings(bool enable)
	{
		_hasWings = enable;
		wings.SetActive(enable);
	}
	
	public void playAnimation(string clip)
	{
		_queuedClips = null;
		_alternateIdle = false;
		_clipTime = clipTime;
		
		animation.Play(clip);
	}
	
	/// <summary>
	/// Plays one of clips at random: at once for a negative fadeLength, else cross-faded.
	/// </summary>
	public void playRandomAnimation(string[] clips, float fadeLength)
	{
		_queuedClips = null;
		_alternateIdle = false;
		_clipTime = clipTime;
		
		string clip = clips[Random.Range(0, clips.Length)];
		
		if (fadeLength < 0f)
			animation.Play(clip);
		else
			animation.CrossFade(clip);
	}
	
	/// <summary>
	/// Plays one of clips at random once the clip playing has had clipTime.
	/// </summary>
	public void playRandomAnimationQueued(string[] clips)
	{
		_queuedClips = clips;
	}
	
	public void playRandomIdleAnimation()
	{
		playRandomAnimation(clipsIdle, 0f);
		
		_alternateIdle = true;
	}
	
	public bool isNotPlayingAlternateIdleAnimations()
	{
		return !_alternateIdle || _clipTime <= 0f;
	}
	
	/// <summary>
	/// When the clip playing has had clipTime, a queued clip follows; a model outside the run
	/// (the shop's) with autoRandomPlayIdle plays random idles.
	/// </summary>
	void updateQueuedAnimation()
	{
		if (_clipTime > 0f)
		{
			_clipTime -= Time.deltaTime;
		}
		else if (_queuedClips != null)
		{
			playRandomAnimation(_queuedClips, 0f);
		}
		else if (autoRandomPlayIdle && gameController == null)
		{
			playRandomIdleAnimation();
		}
	}
}
