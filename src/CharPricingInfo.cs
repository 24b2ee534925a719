/*
 * The price of one character in an app entry: the currency, the coin or gem price, the store
 * package index, price text and product id for in-app characters, and its upgrade prices.
 */
[System.Serializable]
public class CharPricingInfo {
	public string charType;
	public CurrencyType currencyType;
	public int price;
	public string iapIndex;
	public string iapPricing;
	public string productId;
	public UpgradeMapping[] upgradeMappings = new UpgradeMapping[0];
}
