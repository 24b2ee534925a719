/*
 * What a Play Games button asks for: sign-in, the leaderboard or the achievements.
 */
public enum GoogleGameBtnType {
	Login,
	LeaderBoard,
	Achievement
}
