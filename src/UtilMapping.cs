/*
 * The price of one utility (head start or resurrect) in one currency.
 */
[System.Serializable]
public class UtilMapping {
	public StoreUtil.UtilityType type;
	public CurrencyType currency;
	public int cost;

	public UtilMapping (StoreUtil.UtilityType type, CurrencyType currency, int cost) {
		this.type = type;
		this.currency = currency;
		this.cost = cost;
	}
}
