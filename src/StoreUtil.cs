/*
 * Store button for a utility (head starts and resurrect). A click buys one through
 * PurchaseController with the current app's price for this utility in this button's currency.
 */
using UnityEngine;

public class StoreUtil : MonoBehaviour {
	public enum UtilityType
	{
		Ahead1000,
		Ahead2500,
		Resurrect,
	}
	
	public UtilityType utilityType;
	/// <summary>
	/// A utility may be priced in both coins and gems, so the button names the price it uses.
	/// </summary>
	public CurrencyType currencyType;
	
	void OnClick()
	{
		UtilMapping[] utilMappings = GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().utilMappings;
		
		for(int i = 0; i < utilMappings.Length; i++)
		{
			if(utilMappings[i].type == utilityType && utilMappings[i].currency == currencyType)
			{
				PurchaseController.GetInstance().tryBuyUtil(utilMappings[i]);
				return;
			}
		}
	}
}
