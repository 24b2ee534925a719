/*
 * A store package: its name (package id), what it gives, how many, and its price text with the
 * currency sign.
 */
[System.Serializable]
public class ConsumablePackageMapping {
	public string packageName;
	public CurrencyType type;
	public int quantity;
	public string priceWithCurrency;

	public ConsumablePackageMapping (string packageName, CurrencyType type, int quantity, string priceWithCurrency) {
		this.packageName = packageName;
		this.type = type;
		this.quantity = quantity;
		this.priceWithCurrency = priceWithCurrency;
	}
}
