/*
 * The price of one level of a character upgrade (helmet, boots or shield).
 */
[System.Serializable]
public class UpgradeMapping {
	public UpgradeBtnController.UtilityType type;
	public int level;
	public CurrencyType currency;
	public int cost;

	public UpgradeMapping (UpgradeBtnController.UtilityType type, int level, CurrencyType currency, int cost) {
		this.type = type;
		this.level = level;
		this.currency = currency;
		this.cost = cost;
	}
}
