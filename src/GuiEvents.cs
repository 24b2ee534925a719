/*
 * Menu button: a click sends its guiEventType to GameController.guiEvent, which switches the
 * screens.
 */
using UnityEngine;

/// <summary>
/// A clickable button that hands its inspector-chosen event type to the GameController singleton on
/// each click and keeps nothing between clicks.
/// </summary>
public class GuiEvents : MonoBehaviour {
	/// <summary>
	/// Unity saves the chosen member as its number, so inserting or reordering members changes what
	/// existing buttons send.
	/// </summary>
	public enum GuiEventType
	{
		TapToStart,
		MainMenu,
		Pause,
		Resume,
		Unpause,
		Restart,
		Continue,
		MissionReport,
		GameOver,
		Options,
		Mission,
		Stats,
		Store,
		IAP,
		IAPPopup,
		IAPPop,
		ToPreviousState,
		CharacterStore,
		CharStoreToStart,
		BackMenuFromCharacterStore,
		BackMenuFromGameOver,
		LeaderBoard,
		Ranking,
		FBRanking,
		GooglePlusScore,
		PostScoreFB,
		LikeFacebook,
		Privacy,
		DailyBonus,
		WinPrize,
		ConfirmWinPrize,
		FreeGift,
		EarnCoins,
		AddEnergy,
		Referral,
		RemoveView,
		ChangeCamera,
		Poke,
		RestorePuppy,
	}
	
	public GuiEventType guiEventType;
	
	void OnClick()
	{
		GameController.GetInstance().guiEvent(guiEventType);
	}
}
