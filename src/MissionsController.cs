/*
 * The missions, to be achieved one after another. MissionList names them in order; the names are
 * their save keys and PlayerData walks every value, so END_MISSIONS and NONE come after them.
 * Each mission's goal is a run figure to reach within one run. While a run is in play, once the
 * next unachieved mission's figure reaches its goal the mission is saved as achieved and
 * OnMissionUnlocked is raised, and the mission after it becomes the next.
 */
using UnityEngine;

/// <summary>
/// Checks the run each frame against one mission at a time. The mission comes from
/// PlayerData.getNextMission when a run is prepared and again after each unlock, and the missions
/// table supplies its figure and goal. getFigure reads that figure from the GameController
/// singleton, and nothing is checked outside the playing state. Only one mission is tested per
/// frame, so a run that already meets several goals unlocks them on successive frames.
/// </summary>
public class MissionsController : MonoBehaviour
{
	/// <summary>
	/// Update treats any value from END_MISSIONS on as nothing to check, which covers NONE, the
	/// value before the first run is prepared.
	/// </summary>
	public enum MissionList
	{
		Run250m,
		Collect50Coins,
		Score2500,
		Collect1Powerup,
		Run500m,
		Collect100Coins,
		Reach1Star,
		Score5000,
		Run750m,
		Collect2Powerups,
		Collect150Coins,
		Score10000,
		Run1000m,
		Reach2Stars,
		Collect200Coins,
		Collect3Powerups,
		Score20000,
		Run1500m,
		Collect300Coins,
		Reach3Stars,
		Score30000,
		Run2000m,
		Collect5Powerups,
		Collect400Coins,
		Score50000,
		Run2500m,
		Collect500Coins,
		Collect8Powerups,
		Score75000,
		Run3000m,
		Collect750Coins,
		Score100000,
		Run4000m,
		Collect1000Coins,
		END_MISSIONS,
		NONE,
	}
	
	/// <summary>
	/// Raised after the achievement is saved and before the next mission is fetched.
	/// </summary>
	public static event System.Action<MissionList> OnMissionUnlocked;
	
	/// <summary>
	/// Entries are found by their mission value, not their index, and the first match wins. A
	/// mission with no entry here is never unlocked. On a placed component, the inspector's saved
	/// copy replaces these values.
	/// </summary>
	public Mission[] missions = new Mission[]
	{
		new Mission(MissionList.Run250m,			Mission.Figure.Distance,	250),
		new Mission(MissionList.Collect50Coins,		Mission.Figure.Coins,		50),
		new Mission(MissionList.Score2500,			Mission.Figure.Score,		2500),
		new Mission(MissionList.Collect1Powerup,	Mission.Figure.Powerups,	1),
		new Mission(MissionList.Run500m,			Mission.Figure.Distance,	500),
		new Mission(MissionList.Collect100Coins,	Mission.Figure.Coins,		100),
		new Mission(MissionList.Reach1Star,			Mission.Figure.StarLevel,	1),
		new Mission(MissionList.Score5000,			Mission.Figure.Score,		5000),
		new Mission(MissionList.Run750m,			Mission.Figure.Distance,	750),
		new Mission(MissionList.Collect2Powerups,	Mission.Figure.Powerups,	2),
		new Mission(MissionList.Collect150Coins,	Mission.Figure.Coins,		150),
		new Mission(MissionList.Score10000,			Mission.Figure.Score,		10000),
		new Mission(MissionList.Run1000m,			Mission.Figure.Distance,	1000),
		new Mission(MissionList.Reach2Stars,		Mission.Figure.StarLevel,	2),
		new Mission(MissionList.Collect200Coins,	Mission.Figure.Coins,		200),
		new Mission(MissionList.Collect3Powerups,	Mission.Figure.Powerups,	3),
		new Mission(MissionList.Score20000,			Mission.Figure.Score,		20000),
		new Mission(MissionList.Run1500m,			Mission.Figure.Distance,	1500),
		new Mission(MissionList.Collect300Coins,	Mission.Figure.Coins,		300),
		new Mission(MissionList.Reach3Stars,		Mission.Figure.StarLevel,	3),
		new Mission(MissionList.Score30000,			Mission.Figure.Score,		30000),
		new Mission(MissionList.Run2000m,			Mission.Figure.Distance,	2000),
		new Mission(MissionList.Collect5Powerups,	Mission.Figure.Powerups,	5),
		new Mission(MissionList.Collect400Coins,	Mission.Figure.Coins,		400),
		new Mission(MissionList.Score50000,			Mission.Figure.Score,		50000),
		new Mission(MissionList.Run2500m,			Mission.Figure.Distance,	2500),
		new Mission(MissionList.Collect500Coins,	Mission.Figure.Coins,		500),
		new Mission(MissionList.Collect8Powerups,	Mission.Figure.Powerups,	8),
		new Mission(MissionList.Score75000,			Mission.Figure.Score,		75000),
		new Mission(MissionList.Run3000m,			Mission.Figure.Distance,	3000),
		new Mission(MissionList.Collect750Coins,	Mission.Figure.Coins,		750),
		new Mission(MissionList.Score100000,		Mission.Figure.Score,		100000),
		new Mission(MissionList.Run4000m,			Mission.Figure.Distance,	4000),
		new Mission(MissionList.Collect1000Coins,	Mission.Figure.Coins,		1000),
	};
	
	private MissionList _nextMission = MissionList.NONE;
	
	void Awake()
	{
		// The event is static, so the handler is removed in OnDestroy to keep a destroyed
		// controller from being called.
		GameController.OnPrepareRun += onPrepareRun;
	}
	
	void OnDestroy()
	{
		GameController.OnPrepareRun -= onPrepareRun;
	}
	
	void onPrepareRun()
	{
		// Fetched once per run here rather than every frame; Update refreshes it only after an
		// unlock.
		_nextMission = PlayerData.getNextMission();
	}
	
	void Update()
	{
		if (GameController.GetCurrentGameState() != GameController.gameState.playing || _nextMission >= MissionList.END_MISSIONS)
		{
			return;
		}
		
		for (int i = 0; i < missions.Length; i++)
		{
			// For example, with Collect50Coins next and currentCoins at 50, 50 >= 50 unlocks it.
			if (missions[i].mission == _nextMission && getFigure(missions[i].figure) >= missions[i].goal)
			{
				PlayerData.setMission(_nextMission, true);
				
				if (OnMissionUnlocked != null)
				{
					OnMissionUnlocked(_nextMission);
				}
				
				// break stops the loop, so the newly fetched mission is first tested on the next
				// frame.
				_nextMission = PlayerData.getNextMission();
				break;
			}
		}
	}
	
	/// <summary>
	/// The figure's value in the run so far.
	/// </summary>
	int getFigure(Mission.Figure figure)
	{
		GameController gameController = GameController.GetInstance();
		
		switch (figure)
		{
		case Mission.Figure.Distance:	return gameController.playerController.distanceTravelled;
		case Mission.Figure.Coins:		return gameController.currentCoins;
		case Mission.Figure.Score:		return gameController.currentScore;
		case Mission.Figure.Powerups:	return gameController.numPowerupsCollected;
		// The default case answers StarLevel, so Reach2Stars unlocks once starSegmentLevel reaches
		// 2.
		default:						return gameController.starSegmentLevel;
		}
	}
}
