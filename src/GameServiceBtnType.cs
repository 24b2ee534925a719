/*
 * What a game-service button asks for: sign-in, the leaderboard or the achievements.
 */
public enum GameServiceBtnType {
	Login,
	LeaderBoard,
	Achievement
}
