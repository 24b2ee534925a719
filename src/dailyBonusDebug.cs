/*
 * Debug button whose NGUI click runs the action picked in ddb: addDay moves the stamp time into
 * the past and checks stamps, resetDay clears stamps and moves the time ahead, addCoin grants
 * 10000 coins, tutorRest restarts the tutorials.
 */
using UnityEngine;

public class dailyBonusDebug : MonoBehaviour {


	public DailyBonusController dbc;
	
	public GameController	gameController;
	public debugdb		ddb;
	
	public enum debugdb{
		addDay     = 0,
		resetDay   =1,
		addCoin    =2,
	    tutorRest = 3,
	}

	void OnClick(){
		
		if(ddb == debugdb.addDay){
			PlayerData.nextCollectStampTime = TimeManager.GetTargetDateTime(-88640).ToString();			
			dbc.d_checkGetStamp();
		}
		else if(ddb == debugdb.resetDay){
			PlayerData.numCollectedStamp = 0;
			PlayerData.nextCollectStampTime = TimeManager.GetTargetDateTime(88640).ToString();			
		}
		else if(ddb == debugdb.addCoin){
			GameController.d_OnVenderPointsReceived(10000);
		}
	    else if (ddb == debugdb.tutorRest)
	    {
            PlayerData.isFirstTimeInCharStore = true;
            PlayerData.currentRoadTutorialProgress = -1;
            RoadTutorialController.LatestTutorialTriggered = -1;

	    }
	}
}
