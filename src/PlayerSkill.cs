/*
 * A character's built-in skill. The *Max and *2 skills set utility levels when the character is
 * bought; Magnet shows the magnet icon from the start of a run.
 */
public enum PlayerSkill {
	None,
	AllMax,
	BootsMax,
	HelmMax,
	ShieldMax,
	Boots2,
	Helm2,
	Shield2,
	Magnet
}
