/*
 * A reward paid for referred friends: gems, coins, a character or a costume character.
 */
public enum ReferralReward {
	Gem_1,
	Gem_5,
	Coin_500,
	Coin_1000,
	Coin_1500,
	cha_6,
	cha_7,
	cha_10,
	cha_14,
	cha_cos_1,
	cha_cos_2,
	cha_cos_3,
	cha_cos_4
}
