/*
 * What a price is paid in: coins, gems, a store (in-app) purchase, or invited friends.
 */
public enum CurrencyType {
	Coin,
	Gem,
	IAP,
	Friends
}
