/*
 * Character-shop button for characters that are won by inviting friends: it is shown only while
 * such a character is locked, and a click opens the referral view.
 */
using UnityEngine;

public class StoreInviteBtn : MonoBehaviour {
	
	public void updatePriceBtn(string character)
	{
		gameObject.SetActive(!PlayerData.getCharacterUnlocked(character) && GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(character) == CurrencyType.Friends);
	}
	
	void OnClick()
	{
		GameController.GetInstance().guiEvent(GuiEvents.GuiEventType.Referral);
	}
}
