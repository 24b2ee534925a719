/*
 * The character set an app entry of GameCharSceneSetting belongs to; PlayerData's per-character
 * keys name puppies, other animals and robot characters.
 */
public enum GameSeries {
	Puppies,
	Animals,
	Robots
}
