/*
 * The road tutorials, each a panel in tutorials shown for showTime seconds during a run. A
 * tutorial is shown only while it is past both the progress saved in
 * PlayerData.currentRoadTutorialProgress and the latest one triggered since the app started;
 * SaveTutorialsDone saves the latest triggered as the progress, so a tutorial seen in one run is
 * not shown in the next.
 */
using UnityEngine;

public class RoadTutorialController : MonoBehaviour
{
	/// <summary>
	/// Index of the latest tutorial shown, -1 for none; the debug button clears it.
	/// </summary>
	public static int		LatestTutorialTriggered		= -1;
	
	public GameObject[]		tutorials;
	public float			showTime					= 3f;
	
	private static RoadTutorialController	_instance;
	private int				_shownTutorial;
	
	void Awake()
	{
		_instance = this;
	}
	
	/// <summary>
	/// Shows tutorial tutorialIndex, for a road heading in direction, unless it was shown already.
	/// </summary>
	public static void TriggerTutorialIfNotShownYet(int tutorialIndex, RoadCell.cellDirection direction)
	{
		if (tutorialIndex <= PlayerData.currentRoadTutorialProgress || tutorialIndex <= LatestTutorialTriggered)
		{
			return;
		}
		
		LatestTutorialTriggered = tutorialIndex;
		
		Debug.Log("Road tutorial " + tutorialIndex + " heading " + direction);
		
		_instance.show(tutorialIndex);
	}
	
	public static void SaveTutorialsDone()
	{
		if (LatestTutorialTriggered > PlayerData.currentRoadTutorialProgress)
		{
			PlayerData.currentRoadTutorialProgress = LatestTutorialTriggered;
		}
	}
	
	void show(int tutorialIndex)
	{
		_shownTutorial = tutorialIndex;
		tutorials[tutorialIndex].SetActive(true);
		
		Invoke("hide", showTime);
	}
	
	void hide()
	{
		tutorials[_shownTutorial].SetActive(false);
	}
}
