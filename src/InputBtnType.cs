/*
 * The direction an on-screen game-pad button sends to the input controller.
 */
public enum InputBtnType {
	Up,
	Down,
	Left,
	Right
}
