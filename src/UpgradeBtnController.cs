/*
 * One row of the character shop's upgrade panel for the helmet, boots or shield of the current
 * character. initUpgradeBtn shows its level, the price of the next level and whether it is
 * equipped. The buy button buys the next level through PurchaseController, and the equip button
 * switches the piece on or off and raises OnUtilEquiped. Both buttons reach this component
 * through a UIButtonMessage (clickedUpgrade, clickedEquip).
 */
using UnityEngine;
using System;

public class UpgradeBtnController : MonoBehaviour {
	public enum UtilityType
	{
		Helmet,
		Boots,
		Shield,
	}
	
	public static event Action<UpgradeBtnController.UtilityType, bool> OnUtilEquiped;
	
	public UtilityType utilityType;
	
	public UILabel uiLabel_Level;
	public UILabel uiLabel_Price;
	public UISprite uis_coinIcon;
	public UISprite uis_gemIcon;
	/// <summary>
	/// Shown while the piece is equipped.
	/// </summary>
	public GameObject go_Equiped;
	
	/// <summary>
	/// Levels, prices and equip flags are those of PlayerData.currentCharacter, which is the shop's
	/// character whenever the upgrade panel is open.
	/// </summary>
	public void initUpgradeBtn()
	{
		int level = getLevel();
		uiLabel_Level.text = "Lv " + level;
		
		UpgradeMapping next = getUpgradeMapping(level + 1);
		if(next == null)
		{
			uiLabel_Price.text = "Max";
			uis_coinIcon.enabled = false;
			uis_gemIcon.enabled = false;
		}
		else
		{
			uiLabel_Price.text = next.cost.ToString("#,##0");
			uis_coinIcon.enabled = next.currency == CurrencyType.Coin;
			uis_gemIcon.enabled = next.currency == CurrencyType.Gem;
		}
		
		go_Equiped.SetActive(level > 0 && isEquiped());
	}
	
	public void clickedUpgrade()
	{
		UpgradeMapping next = getUpgradeMapping(getLevel() + 1);
		if(next == null)
			return;
		
		if(PurchaseController.GetInstance().tryBuyUpgrade(next))
		{
			initUpgradeBtn();
		}
	}
	
	/// <summary>
	/// Only a piece that has been bought can be put on or taken off.
	/// </summary>
	public void clickedEquip()
	{
		if(getLevel() == 0)
			return;
		
		bool equip = !isEquiped();
		switch(utilityType)
		{
		case UtilityType.Helmet:
			PlayerData.isUtilsHelmetEquipied = equip;
			break;
		case UtilityType.Boots:
			PlayerData.isUtilsBootsEquipied = equip;
			break;
		case UtilityType.Shield:
			PlayerData.isUtilsShieldEquipied = equip;
			break;
		}
		
		if(OnUtilEquiped != null)
			OnUtilEquiped(utilityType, equip);
		
		initUpgradeBtn();
	}
	
	int getLevel()
	{
		switch(utilityType)
		{
		case UtilityType.Helmet:
			return PlayerData.utilsHelmet;
		case UtilityType.Boots:
			return PlayerData.utilsBoots;
		default:
			return PlayerData.utilsShield;
		}
	}
	
	bool isEquiped()
	{
		switch(utilityType)
		{
		case UtilityType.Helmet:
			return PlayerData.isUtilsHelmetEquipied;
		case UtilityType.Boots:
			return PlayerData.isUtilsBootsEquipied;
		default:
			return PlayerData.isUtilsShieldEquipied;
		}
	}
	
	/// <summary>
	/// Null when the current character has no price for that level, i.e. the piece is maxed.
	/// </summary>
	UpgradeMapping getUpgradeMapping(int level)
	{
		UpgradeMapping[] upgradeMappings = GameCharSceneSetting.GetGameCharSceneSetting().PricingMaps[PlayerData.currentCharacter].upgradeMappings;
		
		for(int i = 0; i < upgradeMappings.Length; i++)
		{
			if(upgradeMappings[i].type == utilityType && upgradeMappings[i].level == level)
				return upgradeMappings[i];
		}
		return null;
	}
}
