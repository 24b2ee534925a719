/*
 * The menu views MenuController stacks over the game screens. None means no view is open.
 */
public enum UIViewType {
	None,
	Title,
	Pause,
	Update,
	AddEnergy,
	IAP,
	NotEnoughCoins,
	NotEnoughGems,
	MissionClear,
	DailyBonus,
	Referral,
	Referral_success,
	HardcodeAdBlackOut
}
