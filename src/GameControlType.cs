/*
 * How the player steers a run: by swiping, or by the on-screen direction buttons.
 */
public enum GameControlType {
	Swipe,
	Button
}
